/*
 * Simulates Brownian motion of 100 circular points drawn by a shader, plus trails for three of
 * them. InitBrownianMotion swaps the two renderers' materials for new shader materials, seeds
 * point positions and radii, and primes three 50-slot trail buffers. Each Update gives a point a
 * new random target once it has reached its old one, moves its displayed position 0.001 toward
 * that target, and uploads the positions. The first three points stay within 0.5 of the center,
 * and their positions feed the trails in one of two modes. Update and the setters do nothing until
 * Init has created both materials; RemoveBrownMotion restores the old materials and destroys the
 * component.
 */
using RalvoRo.LabFramework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace VLabGeneralAbility {
    public class BrownianMotion : MonoBehaviour, IMicroscopeEffect
    {
        /// <summary>
        /// Each point's current target in UV space, 0..MaxValue; index i refers to the same point
        /// in uvList, tmpPosition and radius.
        /// </summary>
        private List<Vector4> uvList = new List<Vector4>();
        /// <summary>
        /// The displayed position of each point, which creeps toward its target in uvList and is
        /// what the shader and the trails receive.
        /// </summary>
        private List<Vector4> tmpPosition = new List<Vector4>();
        private List<float> radius = new List<float>();
        /// <summary>
        /// Number of points seeded; it is also what Init and OnApplicationFocus send as
        /// _Points_Num.
        /// </summary>
        private int Count = 100;
        private float MaxValue = 1f;

        private Material mat;
        private Material line;

        /// <summary>
        /// Materials the renderers had before Init, kept so RemoveBrownMotion can put them back.
        /// </summary>
        private Material oldMat;
        private Material oldLine;

        /// <summary>
        /// When false, trail positions are still recorded but not uploaded to the line material.
        /// </summary>
        private bool isLocusShow = true;

        private GameObject brownObj;
        private GameObject lineObj;

        public void InitBrownianMotion(GameObject brownianObj, GameObject lineObj)
        {
            Shader BrowniaShader = ResourceHelper.LoadShader("Brownian/Motion");
            Shader LineShder = ResourceHelper.LoadShader("Brownian/Line");

            // Returning here leaves mat and line null, so Update, OnApplicationFocus and most
            // setters return early.
            if (BrowniaShader == null || LineShder == null)
            {
                Debug.LogError("InterferenceCtrl error ： Shader is null");
                return;
            }
            oldMat = brownianObj.GetComponent<MeshRenderer>().material;
            oldLine = lineObj.GetComponent<MeshRenderer>().material;

            brownObj = brownianObj;
            this.lineObj = lineObj;

            brownianObj.GetComponent<MeshRenderer>().material = mat = new Material(BrowniaShader);
            lineObj.GetComponent<MeshRenderer>().material = line = new Material(LineShder);

            var texture = ResourceHelper.Load<Texture>("Textures/BrownianMotion/Cell");

            mat.SetTexture("_CellTexture", texture);

            //这是为了让后期的着色器设置能一直存在，一直起作用，所以修改了其渲染层级
            mat.renderQueue = 3001;

            for (int i = 0; i < Count; i++)
            {
                Vector4 v = new Vector4(Random.Range(0, MaxValue), Random.Range(0, MaxValue), 0, 0);

                // Points 0 to 2 are the traced ones: insideUnitCircle lies within radius 1, and
                // (c+1)*0.5 maps it into a circle of radius 0.5 around (0.5, 0.5); for example
                // (-1, 0) becomes (0, 0.5).
                if (i == 0 || i == 1 || i == 2)
                {
                   Vector2 center = Random.insideUnitCircle;
                    v = new Vector4((center.x + 1) * 0.5f, (center.y + 1) * 0.5f, 0, 0);
                }
                uvList.Add(v);
                tmpPosition.Add(v);
                // Each point gets its own radius between 0.015 and 0.025, uploaded as _Radius.
                radius.Add(Random.Range(0.015f, 0.025f));
            }

            mat.SetInt("_Points_Num", uvList.Count);
            mat.SetVectorArray("_Points", uvList.ToArray());
            mat.SetFloatArray("_Radius", radius.ToArray());

            //拖尾
            postionList.Add(new List<Vector4>());
            // One trail buffer for each traced point. Slot 0 gets the start position and index
            // moves to 1; the other 49 slots get (-1, -1), the same value later written to empty a
            // slot.
            postionList.Add(new List<Vector4>());
            postionList.Add(new List<Vector4>());
            for (int i = 0; i < 50; i++)
            {
                if (i == 0)
                {
                    postionList[0].Add(tmpPosition[0]);
                    postionList[1].Add(tmpPosition[1]);
                    postionList[2].Add(tmpPosition[2]);
                    index++;
                }
                else
                {
                    postionList[0].Add(new Vector4(-1, -1, 0, 0));
                    postionList[1].Add(new Vector4(-1, -1, 0, 0));
                    postionList[2].Add(new Vector4(-1, -1, 0, 0));
                }
            }
            // The count of 50 must match the length of each trail buffer.
            line.SetInt("_Points_Num", 50);
            line.SetVectorArray("_Points", postionList[0]);
            line.SetVectorArray("_Points2", postionList[1]);
            line.SetVectorArray("_Points3", postionList[2]);
        }

        public void RemoveBrownMotion() {

            brownObj.GetComponent<MeshRenderer>().material = oldMat;
            lineObj.GetComponent<MeshRenderer>().material = oldLine;
            DestroyImmediate(this);
        }

        #region 布朗运动和拖尾实现
        private void Update()
        {
            //这里写了简单的一个布朗实现算法
            if (line == null || mat == null)
                return;
          
            for (int i = 0; i < uvList.Count; i++)
            {
                // A new target is drawn only after the displayed position has reached the old one.
                // Each axis moves by up to ±0.01 × 2 = ±0.02 and is clamped to 0..MaxValue.
                if (Vector4.Distance(uvList[i], tmpPosition[i]) <= 0.001f)
                {
                    Vector4 v = new Vector4(Mathf.Clamp(uvList[i].x + Random.Range(-0.01f, 0.01f) * Random.Range(1f, 2f), 0, MaxValue),
                             Mathf.Clamp(uvList[i].y + Random.Range(-0.01f, 0.01f) * Random.Range(1f, 2f), 0, MaxValue), 0, 0);

                    if (i == 0 || i == 1 || i == 2)
                    {
                        // A traced point's target farther than 0.5 from center is rejected. The
                        // point keeps its old target and is still within 0.001 of it, so it draws
                        // again next frame.
                        if (Vector4.Distance(v, center) <= 0.5)
                            uvList[i] = v;
                        else
                            uvList[i] = uvList[i];
                    }
                    else
                        uvList[i] = v;
                }
                // Moves 0.001 per frame toward the target; a gap of 0.01 takes about ten frames.
                // Overshoot stays within the 0.001 threshold, and a zero difference normalizes to
                // zero, so the point stays put.
                Vector4 tmp = (uvList[i] - tmpPosition[i]).normalized;
                tmpPosition[i] += tmp * 0.001f;
            }

            if (mat != null)
                mat.SetVectorArray("_Points", tmpPosition);

            // Mode 0 samples the trail continuously and mode 1 samples at intervals; any other
            // value updates no trail.
            switch (Mode)
            {
                case 0:
                    Continue();
                    break;
                case 1:
                    DisConnected();
                    break;
            }
        }

        /// <summary>
        /// Writes the traced positions into slot index only once every recordTime seconds, so the
        /// trail is a row of samples spaced apart in time. Index climbs to 49. After that, each
        /// sample drops slot 0 and appends (-1, -1), keeping 50 slots, and the next sample
        /// overwrites that last slot.
        /// </summary>
        void DisConnected()
        {
            //这里是做了拖尾效果，由于之前开始没有使用缓存，动态创建存储的话会造成GC，这里用空间换时间，直接缓存固定列表
            currnetTime += Time.deltaTime;
            if (currnetTime >= recordTime)
            {
                postionList[0][index] = tmpPosition[0];
                postionList[1][index] = tmpPosition[1];
                postionList[2][index] = tmpPosition[2];

                if (line != null && isLocusShow == true)
                {
                    line.SetVectorArray("_Points", postionList[0]);
                    line.SetVectorArray("_Points2", postionList[1]);
                    line.SetVectorArray("_Points3", postionList[2]);
                }

                currnetTime = 0;
                if (index < 49)
                {
                    index += 1;
                }
                else
                {
                    index = 49;
                    postionList[0].RemoveAt(0);
                    postionList[0].Add(new Vector4(-1, -1, 0, 0));
                    postionList[1].RemoveAt(0);
                    postionList[1].Add(new Vector4(-1, -1, 0, 0));
                    postionList[2].RemoveAt(0);
                    postionList[2].Add(new Vector4(-1, -1, 0, 0));
                }
            }
        }

        /// <summary>
        /// Unlike DisConnected, it shifts the slot every recordTime seconds first and then
        /// overwrites the current slot every frame, so the trail's newest point follows the
        /// particle continuously. All three buffers are uploaded each frame while trails are shown.
        /// </summary>
        void Continue()
        {
            currnetTime += Time.deltaTime;
            if (currnetTime >= recordTime)
            {
                currnetTime = 0;
                if (index < 49)
                {
                    index += 1;
                }
                else
                {
                    index = 49;
                    postionList[0].RemoveAt(0);
                    postionList[0].Add(new Vector4(-1, -1, 0, 0));
                    postionList[1].RemoveAt(0);
                    postionList[1].Add(new Vector4(-1, -1, 0, 0));
                    postionList[2].RemoveAt(0);
                    postionList[2].Add(new Vector4(-1, -1, 0, 0));
                }

            }
            postionList[0][index] = tmpPosition[0];
            postionList[1][index] = tmpPosition[1];
            postionList[2][index] = tmpPosition[2];
            if (line != null && isLocusShow == true)
            {
                line.SetVectorArray("_Points", postionList[0]);
                line.SetVectorArray("_Points2", postionList[1]);
                line.SetVectorArray("_Points3", postionList[2]);
            }
        } 
        #endregion

        //获取焦点的时候，修改过后的Shader就会被切换成默认的Shader
        private void OnApplicationFocus(bool focus)
        {
            // Re-sends every count and array. It uses tmpPosition, the current displayed
            // positions, rather than the initial ones.
            if (mat == null)
                return;
            mat.SetInt("_Points_Num", uvList.Count);
            mat.SetVectorArray("_Points", tmpPosition.ToArray());
            mat.SetFloatArray("_Radius", radius.ToArray());

            if (line == null)
                return;
            if (isLocusShow == true)
            {
                line.SetInt("_Points_Num",50);
                line.SetVectorArray("_Points", postionList[0]);
                line.SetVectorArray("_Points2", postionList[1]);
                line.SetVectorArray("_Points3", postionList[2]);
            }

        }

        #region 布朗运动设置
        /// <summary>
        /// 调整模糊
        /// </summary>
        public void AdjustBlurSize(int valus) {
            if (mat == null)
                return;
            // Blur is limited to 0..5 before it reaches the shader.
            valus = Mathf.Clamp(valus,0,5);
            mat.SetInt("_BlurSize",valus);
        }

        /// <summary>
        /// 调整亮度
        /// </summary>
        public void AdjustBrightness(Color BGColor,Color CellColor)
        {
            if (mat == null)
                return;
            mat.SetColor("_Color", BGColor);
            mat.SetColor("_CellColor", CellColor);
        }

        /// <summary>
        /// 调整拖尾模式
        /// </summary>
        public void AdjustLocusMode(int mode) {
            switch (mode)
            {
                case 0:
                    Mode = mode;
                    break;
                case 1:
                    Mode = mode;
                    break;
                default:
                    Debug.LogError("BrownianMotion Mode is error");
                    break;
            }
        }

        /// <summary>
        /// 调整拖尾时长
        /// </summary>
        public void AdjustLocusTime(float time) {
            // The value is stored even after the error is logged. Trail slots advance when the
            // accumulated time reaches it.
            if (time <= 0)
                Debug.LogError("time is error");
            recordTime = time;
        }

        /// <summary>
        /// 显微镜放大
        /// </summary>
        public void AdjustMicroscopeMultiple(float multiple) {
            // The zoom is clamped to 0..1 before the null check, so the clamp has no effect when
            // there is no material.
            float f = Mathf.Clamp(multiple,0,1);

            if (mat == null)
                return;
            mat.SetFloat("_Zoom", f);
        }

        /// <summary>
        /// 调整视点偏移
        /// </summary>
        public void AdjustViewOffect(Vector4 offect) {
            if(mat!=null)
            mat.SetVector("_ZoomCenter",offect);
        }

        /// <summary>
        /// 开关拖尾显示
        /// </summary>
        public void AdjustLocusSwitch(bool open)
        {
            // Turning off uploads 50 empty (-1, -1) slots per trail but leaves postionList
            // untouched. After turning on again, the next upload shows the recorded trail again.
            if (open == false)
            {
                List<Vector4> tempUV1 = new List<Vector4>();
                List<Vector4> tempUV2 = new List<Vector4>();
                List<Vector4> tempUV3 = new List<Vector4>();
                for (int i = 0; i < 50; i++)
                {
                    tempUV1.Add(new Vector4(-1, -1, 0, 0));
                    tempUV2.Add(new Vector4(-1, -1, 0, 0));
                    tempUV3.Add(new Vector4(-1, -1, 0, 0));
                }
                line.SetVectorArray("_Points", tempUV1);
                line.SetVectorArray("_Points2", tempUV2);
                line.SetVectorArray("_Points3", tempUV3);
            }
            isLocusShow = open;
        } 
        #endregion

        //拖尾
        List<List<Vector4>> postionList = new List<List<Vector4>>();
        /// <summary>
        /// Slot currently being written, 0..49. It stops at 49 once the buffers are full.
        /// </summary>
        int index = 0;
        /// <summary>
        /// Seconds between trail slot advances, set by AdjustLocusTime.
        /// </summary>
        private float recordTime = 15;
        private float currnetTime = 0;
        public int Mode = 0;

        /// <summary>
        /// 中心点
        /// </summary>
        private Vector4 center = new Vector4(0.5f,0.5f,0,0);
    }
}
