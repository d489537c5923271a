/*
 * Highlights a game object in one of two ways, chosen by platform. On the Windows player and
 * editor it adds a HighlightingSystem.Highlighter to the target for a steady or flashing glow, and
 * removes it on turn-off. On other platforms it draws a VRTK outline copy built from the combined
 * meshes of the children. Before a Windows highlight, CheckCamera makes sure a camera carries a
 * HighlightingRenderer, held in a static field that every instance shares. SetNonHighlighter marks
 * children whose meshes are left out of the combined outline mesh.
 */
using System.Collections;
using HighlightingSystem;
using UnityEngine;

namespace VLabGeneralAbility
{
    public class Highlighter : MonoBehaviour, IHighlighter
    {

        private GameObject mHighlightObj = null;

        /// <summary>
        /// Set by Highlight on both platforms and by Flash on Windows; the non-Windows Flash path
        /// leaves it unchanged.
        /// </summary>
        private bool mHighLighted = false;

        public bool Highlighted
        {
            get
            {
                return mHighLighted;
            }
        }

        /// <summary>
        /// Falls back to this component's own game object on first read; nothing here assigns a
        /// different target.
        /// </summary>
        public GameObject HighlightObj
        {
            get
            {
                if (mHighlightObj == null)
                {
                    mHighlightObj = gameObject;
                }
                return mHighlightObj;
            }
        }

        /// <summary>
        /// Static, so once any camera is found with a renderer, no instance scans the cameras
        /// again while that renderer still exists.
        /// </summary>
        private static HighlightingRenderer sHighlightingRenderer = null;

        public virtual void Highlight(bool isOn, Color color)
        {
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                mHighLighted = isOn;
                VRTK_Highlight(isOn, color);
                return;
            }

            CheckCamera();

            mHighLighted = isOn;
            if (HighlightObj != null)
            {
                if (isOn)
                {
                    HighlightingSystem.Highlighter h = HighlightObj.GetComponent<HighlightingSystem.Highlighter>();
                    if (h == null)
                    {
                        h = HighlightObj.AddComponent<HighlightingSystem.Highlighter>();
                    }
                    else
                    {
                        h.ReinitMaterials();
                    }

                    if (h != null)
                    {
                        // Off always runs before ConstantOn, so a component left in place, for
                        // example by Flash, is switched off and then given the new color.
                        h.Off();
                        h.ConstantOn(color);
                    }
                    else
                    {
                        Debug.LogError("高亮组件没有找到");
                    }


                }
                else
                {
                    HighlightingSystem.Highlighter h = HighlightObj.GetComponent<HighlightingSystem.Highlighter>();
                    if (h != null)
                    {
                        h.Off();
                        // DestroyImmediate removes the component at once, so a Highlight(true)
                        // later in the same frame finds none and adds a fresh one.
                        DestroyImmediate(h);
                    }
                }
            }
        }

        public virtual void Flash(bool isOn, Color formColor, Color toColor, float time = 2)
        {
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                Debug.LogError("PS4 highlighter is no suppert");
                return;
            }

            CheckCamera();

            mHighLighted = isOn;
            if (HighlightObj != null)
            {
                if (isOn)
                {
                    HighlightingSystem.Highlighter h = HighlightObj.GetComponent<HighlightingSystem.Highlighter>();
                    if (h == null)
                    {
                        h = HighlightObj.AddComponent<HighlightingSystem.Highlighter>();
                    }
                    else
                    {
                        h.ReinitMaterials();
                    }

                    if (h != null)
                    {
                        h.Off();
                        h.FlashingOn(formColor, toColor, time);
                    }
                    else
                    {
                        Debug.LogError("高亮组件没有找到");
                    }
                }
                else
                {
                    HighlightingSystem.Highlighter h = HighlightObj.GetComponent<HighlightingSystem.Highlighter>();
                    if (h != null)
                    {
                        h.Off();
                        DestroyImmediate(h);
                    }
                }
            }
        }

        /// <summary>
        /// 更新VRTK高亮的Mesh
        /// </summary>
        public void UpdateVRTK_Mesh()
        {
            // Nothing happens on Windows, since the outline copy is only used off Windows.
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                VRTK_OutlineObjectCopyHighlighter h1 = HighlightObj.GetComponent<VRTK_OutlineObjectCopyHighlighter>();

                if (h1 != null)
                {
                    SetMeshFilter(h1);
                }
            }
        }

        /// <summary>
        /// 在自身下面添加不需要高亮的模型
        /// 需要传入相对于自身的路径
        /// </summary>
        public void SetNonHighlighter(string childPath)
        {
            // The path is relative to this transform, for example "Body/Lid". An unknown path is
            // ignored, and a child that is already marked is not marked twice. The mark takes
            // effect at the next outline mesh build, such as the one done by UpdateVRTK_Mesh.
            Transform child = transform.Find(childPath);
            if (child != null)
            {
                if (child.GetComponent<NonHighlighter>() == null)
                {
                    child.gameObject.AddComponent<NonHighlighter>();
                }
            }
        }


        /// <summary>
        /// 高亮闪烁几秒后结束
        /// </summary>
        public void FlashTime(Color formColor, Color toColor, float time, float overTime)
        {
            if (Application.platform != RuntimePlatform.WindowsPlayer && Application.platform != RuntimePlatform.WindowsEditor)
            {
                Debug.LogError("PS4 highlighter is no suppert");
                return;
            }
            CheckCamera();
            // Stops every coroutine on this component, so a second FlashTime restarts the timer
            // instead of letting an earlier one switch the flash off early.
            StopAllCoroutines();
            StartCoroutine(flashTime(formColor, toColor, time, overTime));
        }

        /// <summary>
        /// Flash on, wait, then off; for example, overTime 6 leaves the object flashing for six
        /// seconds before the component is removed.
        /// </summary>
        IEnumerator flashTime(Color formColor, Color toColor, float time, float overTime)
        {

            Flash(true, formColor, toColor, time);

            yield return new WaitForSeconds(overTime);

            Flash(false, formColor, toColor, time);
        }

        /// <summary>
        /// 检查自动挂载HighlightingRenderer脚本
        /// </summary>
        private void CheckCamera()
        {
            // Stays null if no camera renders the LabObject layer, so the cameras are scanned
            // again on the next call.
            if (sHighlightingRenderer != null) return;

            // The first pass only looks for an existing renderer, so a camera set up elsewhere is
            // reused before a new one is added.
            Camera[] cams = Camera.allCameras;

            for (int i = 0; i < cams.Length; i++)
            {
                sHighlightingRenderer = cams[i].GetComponent<HighlightingRenderer>();
                if (sHighlightingRenderer != null)
                {
                    return;
                }
            }

            // GetMask returns a bit mask, for example 256 for a layer at index 8. A non-zero AND
            // with cullingMask means the camera draws that layer, and the first such camera gets
            // the renderer.
            int layer = LayerMask.GetMask("LabObject");

            for (int i = 0; i < cams.Length; i++)
            {
                if ((cams[i].cullingMask & layer) > 0)
                {
                    sHighlightingRenderer = cams[i].gameObject.AddComponent<HighlightingRenderer>();
                    return;
                }
            }
        }

        private void VRTK_Highlight(bool isOn, Color color)
        {
            if (HighlightObj != null)
            {
                if (isOn)
                {
                    VRTK_OutlineObjectCopyHighlighter h1 = HighlightObj.GetComponent<VRTK_OutlineObjectCopyHighlighter>();
                    // The outline is initialised and its mesh built only when the component is
                    // added; later changes to the children need UpdateVRTK_Mesh.
                    if (h1 == null)
                    {
                        h1 = HighlightObj.AddComponent<VRTK_OutlineObjectCopyHighlighter>();
                        h1.Initialise(color);
                        SetMeshFilter(h1);
                    }
                    if (h1 != null)
                    {
                        h1.Highlight(color);
                    }
                }
                else
                {
                    VRTK_OutlineObjectCopyHighlighter h1 = HighlightObj.GetComponent<VRTK_OutlineObjectCopyHighlighter>();
                    if (h1 != null)
                    {
                        // Unlike the Windows path, the component stays on the object and is only
                        // unhighlighted, so its built mesh is reused next time.
                        h1.Unhighlight();
                    }
                }
            }
        }

        /// <summary>
        /// Returns each distinct game object at or under obj that has both a MeshRenderer and a
        /// MeshFilter, in GetComponentsInChildren order.
        /// </summary>
        public GameObject[] SetChildGameObject(GameObject obj)
        {
            var objList = new System.Collections.Generic.List<GameObject>();
            //获取所有的MeshRenderer组件
            MeshRenderer[] meshRenderArray = obj.GetComponentsInChildren<MeshRenderer>();
            for (int i = 0; i < meshRenderArray.Length; ++i)
            {
                if ((meshRenderArray[i].GetComponent<MeshFilter>() != null) && !objList.Contains(meshRenderArray[i].gameObject))
                {
                    objList.Add(meshRenderArray[i].gameObject);
                }
            }
            return objList.ToArray();
        }

        private void SetMeshFilter(VRTK_OutlineObjectCopyHighlighter h1)
        {
            // One material slot per MeshRenderer under this object, each given the outline copy's
            // stencilOutline material.
            MeshRenderer[] mr = GetComponentsInChildren<MeshRenderer>();
            Material[] mats = new Material[mr.Length];
            for (int i = 0; i < mr.Length; i++)
            {
                mats[i] = h1.stencilOutline;
                mats[i].renderQueue = 3002;
            }

            MeshFilter[] mfInChildren = GetComponentsInChildren<MeshFilter>();
            CombineInstance[] combine = new CombineInstance[mfInChildren.Length];
            for (int i = 0; i < mfInChildren.Length; i++)
            {
                // GetComponentInParent also checks the filter's own object, so a marked child and
                // everything below it are left out.
                if (mfInChildren[i].GetComponentInParent<NonHighlighter>() == null)
                {
                    combine[i].mesh = mfInChildren[i].sharedMesh;
                    // Maps each mesh from its own space into this object's local space. The
                    // combined mesh then lines up once the highlight model sits at local zero
                    // position, identity rotation and unit scale, as set below.
                    combine[i].transform = this.transform.worldToLocalMatrix * mfInChildren[i].transform.localToWorldMatrix;
                }
            }
            h1.highlightModels[0].transform.localPosition = Vector3.zero;
            h1.highlightModels[0].transform.localRotation = Quaternion.identity;
            h1.highlightModels[0].transform.localScale = Vector3.one;
            h1.highlightModels[0].GetComponent<MeshFilter>().mesh = new Mesh();
            // With mergeSubMeshes false, each source mesh stays its own submesh, so each one takes
            // one slot from the material array assigned next.
            h1.highlightModels[0].GetComponent<MeshFilter>().mesh.CombineMeshes(combine, false);
            h1.highlightModels[0].GetComponent<MeshRenderer>().sharedMaterials = mats;
        }
    }
}
