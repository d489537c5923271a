/*
 * Draws an angle marker in world space: two rays from a center point, an arc between them, and a
 * TextMeshPro label just outside the middle of the arc. InitSetting must run first, because it
 * builds the three LineRenderer child objects and the label that every other method uses.
 * DrawAngle fills the rays and samples the arc, which also stores Midpos. SetAngleText then places
 * the label at Midpos, so it should be called after DrawAngle.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;

namespace VLabGeneralAbility {
    public class AngleAssistCtrl : MonoBehaviour {

        /// <summary>
        /// Set to this component's own transform by InitSetting; until then SetUIStatus reports an
        /// error.
        /// </summary>
        private Transform _obj;

        private GameObject _lr_start;
        private GameObject _lr_end;
        private GameObject _lr_cricle;

        private LineRenderer _LRStart;
        private LineRenderer _LREnd;
        private LineRenderer _LRCircle;

        private Material LineMat;
        private Material DottMat;

        private static string FONTASSET_PATH = "Font/MicrosoftYaHeiSDF";

        private TMP_FontAsset fontAsset;
        private TextMeshPro m_text;

        private List<Vector3> _list = new List<Vector3>();

        /// <summary>
        /// Written by DrawCircle as the middle arc sample pushed out to 2.2 arc radii from the
        /// center.
        /// </summary>
        private Vector3 _midpos = Vector3.zero;
        public Vector3 Midpos {
            get { return _midpos; }
            set { _midpos = value; }
        }

        /// <summary>
        /// The path argument is not read; linetype 0 gives solid rays and any other value dotted
        /// ones.
        /// </summary>
        public void InitSetting(string path, int linetype) {
            _obj = transform;
            if (_obj != null) {
                SetLineRenderer(_obj, linetype);
                CreateTextMeshPro(_obj);
            } else {
                Debug.LogError(string.Format("InitSetting ERROR : 错误的路径设置，未能找到目标节点"));
            }
        }

        /// <summary>
        /// The label uses a copy of the font asset loaded from Resources and starts on layer 8 at
        /// the parent's origin.
        /// </summary>
        private void CreateTextMeshPro(Transform _obj) {
            Object _fontAsset = Resources.Load(FONTASSET_PATH);
            fontAsset = Instantiate(_fontAsset) as TMP_FontAsset;
            GameObject go = new GameObject();
            go.transform.SetParent(_obj);
            go.name = "GameObject";
            go.layer = 8;
            m_text = go.AddComponent<TextMeshPro>();
            m_text.font = fontAsset;
            m_text.alignment = TextAlignmentOptions.Center;
            m_text.transform.localPosition = Vector3.zero;
        }

        /// <summary>
        /// A null text clears the label; otherwise a degree sign is appended, so "45" shows as
        /// "45°".
        /// </summary>
        public void SetAngleText(string text, float fontSize, Color _color) {
            if (m_text != null) {
                m_text.transform.position = Midpos;
                m_text.fontSize = fontSize;
                m_text.color = _color;
                if (text == null) {
                    m_text.text = "";
                } else
                    m_text.text = text + "°";
            } else {
                Debug.LogError(string.Format("SetAngleText ERROR : TextMeshPro对象为空"));
            }
        }

        /// <summary>
        /// All three renderers start empty in world space with width 0.01 on layer "LabObject"; the
        /// arc always uses the solid material.
        /// </summary>
        private void SetLineRenderer(Transform _obj, int linetype) {
            _lr_start = new GameObject("LineRender_Start");
            _lr_end = new GameObject("LineRender_End");
            _lr_cricle = new GameObject("LineRender_Circle");

            _lr_start.layer = LayerMask.NameToLayer("LabObject");
            _lr_end.layer = LayerMask.NameToLayer("LabObject");
            _lr_cricle.layer = LayerMask.NameToLayer("LabObject");

            _lr_start.transform.SetParent(_obj);
            _lr_start.transform.localPosition = Vector3.zero;
            _lr_start.transform.localScale = new Vector3(1, 1, 1);
            _LRStart = _lr_start.AddComponent<LineRenderer>();
            _LRStart.positionCount = 0;
            _LRStart.useWorldSpace = true;
            _LRStart.startWidth = _LRStart.endWidth = 0.01f;

            _lr_end.transform.SetParent(_obj);
            _lr_end.transform.localPosition = Vector3.zero;
            _lr_end.transform.localScale = new Vector3(1, 1, 1);
            _LREnd = _lr_end.AddComponent<LineRenderer>();
            _LREnd.positionCount = 0;
            _LREnd.useWorldSpace = true;
            _LREnd.startWidth = _LREnd.endWidth = 0.01f;


            _lr_cricle.transform.SetParent(_obj);
            _lr_cricle.transform.localPosition = Vector3.zero;
            _lr_cricle.transform.localScale = new Vector3(1, 1, 1);
            _LRCircle = _lr_cricle.AddComponent<LineRenderer>();
            _LRCircle.positionCount = 0;
            _LRCircle.useWorldSpace = true;
            _LRCircle.startWidth = _LRCircle.endWidth = 0.01f;


            LineMat = ResourceHelper.Load<Material>("Material/AngleFullLine");
            DottMat= ResourceHelper.Load<Material>("Material/AngleDottedLine");
            if (linetype == 0) {
                _LRStart.material = LineMat;
                _LREnd.material = LineMat;
            } else {
                _LRStart.material = DottMat;
                _LREnd.material = DottMat;
            }
            _LRCircle.material = LineMat;
        }

        /// <summary>
        /// Only 0 and 1 are accepted; any other value logs an error and keeps the current ray
        /// materials.
        /// </summary>
        public void SetLineType(int linetype) {
            switch (linetype) {
                case 0:
                    _LRStart.material = LineMat;
                    _LREnd.material = LineMat;
                    break;
                case 1:
                    _LRStart.material = DottMat;
                    _LREnd.material = DottMat;
                    break;
                default:
                    Debug.LogError(string.Format("SetLineType ERROR :材质类型参数输入错误：0:实线 1：虚线"));
                    break;
            }
        }

        public void DrawAngle(Vector3 center, Vector3 startpoint, Vector3 endpoint, bool angle) {
            _LRStart.positionCount = 2;
            _LREnd.positionCount = 2;
            _LRStart.SetPosition(0, center);
            _LRStart.SetPosition(1, startpoint);
            _LREnd.SetPosition(0, center);
            _LREnd.SetPosition(1, endpoint);
            DrawCircle(center, startpoint, endpoint, angle);
        }

        /// <summary>
        /// The arc lies in the plane of the two rays: axis is that plane's normal and yaxis lies in
        /// the plane at right angles to the start ray, so cos and sin of a step angle trace a
        /// circle that begins on the start ray. The radius is 0.2 of the center-to-endpoint
        /// distance.
        /// </summary>
        private void DrawCircle(Vector3 center, Vector3 startpoint, Vector3 endpoint, bool angle) {
            _list.Clear();
            int segments = 360;
            float angleOffest = -360 / segments;
            float radius;
            radius = Vector3.Distance(endpoint, center) * 0.2f;

            Vector3 vectorStart = startpoint - center;
            Vector3 vectorEnd = endpoint - center;
            float vectorAngle = Vector3.Angle(vectorStart, vectorEnd);
            vectorStart = startpoint - center;
            vectorEnd = endpoint - center;
            Vector3 axis = Vector3.Cross(vectorStart, vectorEnd);
            vectorStart = vectorStart.normalized;
            axis = axis.normalized;
            Vector3 yaxis = Vector3.Cross(vectorStart, axis);
            yaxis = yaxis.normalized;
            // Samples are 3 degrees apart. With angle false the step is -3, which turns toward the
            // end ray and covers the angle between the rays; with angle true it turns the other
            // way and covers 360 minus that angle. For rays 90 degrees apart and angle false, i
            // runs from 0 to 30, giving 31 points.
            for (int i = 0; i <= segments; i++) {
                if (angle) {
                    angleOffest = 3;
                    if (Mathf.Abs(angleOffest * i) > 360 - vectorAngle) {
                        break;
                    }
                }
                else {
                    angleOffest = -3;
                    if (Mathf.Abs(angleOffest * i) > vectorAngle) {
                        break;
                    }
                }

                float x = vectorStart.x * Mathf.Cos(angleOffest * i * Mathf.Deg2Rad) + yaxis.x * Mathf.Sin(angleOffest * i * Mathf.Deg2Rad);
                float y = vectorStart.y * Mathf.Cos(angleOffest * i * Mathf.Deg2Rad) + yaxis.y * Mathf.Sin(angleOffest * i * Mathf.Deg2Rad);
                float z = vectorStart.z * Mathf.Cos(angleOffest * i * Mathf.Deg2Rad) + yaxis.z * Mathf.Sin(angleOffest * i * Mathf.Deg2Rad);
                Vector3 vector3 = new Vector3(x, y, z);
                vector3 = (vector3 * radius) + center;
                _list.Add(vector3);
            }

            _LRCircle.positionCount = _list.Count;
            _LRCircle.SetPositions(_list.ToArray());
            // Integer division picks the middle sample; with 31 points index 15 is the point 45
            // degrees along the arc.
            int index = _list.Count / 2;
            Midpos = (_list[index] - center) * 2.2f + center;
        }

        /// <summary>
        /// Only toggles the objects and keeps their points, so re-enabling shows the last drawn
        /// angle.
        /// </summary>
        public void SetLineStatus(bool startLine, bool endLine, bool angle) {
            _lr_start.SetActive(startLine);
            _lr_end.SetActive(endLine);
            _lr_cricle.SetActive(angle);
        }

        public void SetLineWidth(float value) {
            _LRStart.startWidth = _LRStart.endWidth = value;
            _LREnd.startWidth = _LREnd.endWidth = value;
            _LRCircle.startWidth = _LRCircle.endWidth = value;
        }

        /// <summary>
        /// Both branches clear every point and the label text, and only the line objects are
        /// toggled. After showing, nothing is visible until DrawAngle and SetAngleText run again.
        /// </summary>
        public void SetUIStatus(bool value) {
            if (_obj == null) {
                Debug.LogError(string.Format("SetUIStatus ERROR : UI挂载节点不存在"));
            } else if (_LRStart == null || _LREnd == null || _LRCircle == null) {
                Debug.LogError(string.Format("SetUIStatus ERROR : LineRenderer组件不存在"));
            } else {
                if (value) {
                    _lr_start.SetActive(true);
                    _lr_end.SetActive(true);
                    _lr_cricle.SetActive(true);
                    _LRStart.positionCount = 0;
                    _LREnd.positionCount = 0;
                    _LRCircle.positionCount = 0;
                    m_text.text = "";
                } else {
                    _LRStart.positionCount = 0;
                    _LREnd.positionCount = 0;
                    _LRCircle.positionCount = 0;
                    _lr_start.SetActive(false);
                    _lr_end.SetActive(false);
                    _lr_cricle.SetActive(false);
                    m_text.text = "";
                }
            }
        }
    }
}
