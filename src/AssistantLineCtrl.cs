/*
 * Builds a distance label from the "LineUI/AssistantLine" prefab, parents it under this object or
 * a named child, and writes the rounded distance between two points into its text. CreateAssLine
 * must run first: it instantiates the label, sets the unit and caches the Text component, leaving
 * the label hidden. After that, SetUIActive shows or hides the label and ChangeMeterType switches
 * the unit. Each CaculateDistance call moves the label and rewrites its text with the unit name
 * appended.
 */
using UnityEngine;
using UnityEngine.UI;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 辅助线计算，适用于计算点到点之间的距离
    /// </summary>
    public class AssistantLineCtrl : MonoBehaviour
    {
        /// <summary>
        /// 辅助线UI
        /// </summary>
        GameObject _lineUI = null;
        /// <summary>
        /// _lineUI父节点
        /// </summary>
        Transform _parent = null;
        /// <summary>
        /// 辅助线上的文字
        /// </summary>
        Text txt_Word;
        /// <summary>
        /// 两点距离
        /// </summary>
        float dist;
        /// <summary>
        /// The member names are written straight into the label as the unit suffix, and their order
        /// fixes the integer codes taken by CreateAssLine and ChangeMeterType: 0 is m, 1 is dm, 2
        /// is cm.
        /// </summary>
        public enum MeterType
        {
            m,
            dm,
            cm
        }


        /// <summary>
        /// 实例化辅助线UI，放到物体的子节点上
        /// path：指定UI挂载点的路径; 默认挂载到用此脚本的物体的子节点上
        /// _type：测量类型
        /// 旋转值
        /// </summary>
        public void CreateAssLine(string path,int _type, Vector3 _rot)
        {
            GameObject i_refObj = ResourceHelper.Load<GameObject>("LineUI/AssistantLine");
            if (i_refObj != null)
            {
                //计算出放置位置的Transform， 并赋值到_parent，用于实例化UI时指定父节点
                if (!string.IsNullOrEmpty(path))
                {
                    var refTrans = this.transform.Find(path);
                    if (refTrans)
                    {
                        _parent = refTrans;
                    }
                    else
                    {
                        // A wrong path is logged but does not stop creation; the label falls back
                        // to this object.
                        Debug.LogError($"CreateAssLine ERROR : 无法找到path路径对象 path = {path}，使用默认挂载点");
                        _parent = this.transform;
                    }
                }
                else
                {
                    _parent = this.transform;
                }
                // The label starts at the parent's world position with identity rotation, then
                // takes _rot as Euler angles relative to the parent.
                _lineUI = GameObject.Instantiate(i_refObj, _parent.position, Quaternion.identity, _parent);
                _lineUI.transform.localRotation = Quaternion.Euler(_rot);
            }
            else
            {
                Debug.LogError($"CreateAssLine ERROR : 无法找到UI资源");
            }
            ParseType(_type);
            InitUI();
        }
        /// <summary>
        /// 初始化UI
        /// </summary>
        void InitUI()
        {
            // The text component must sit at img_LBorder/txt_Word inside the prefab; the label
            // stays hidden until SetUIActive(true).
            txt_Word = _lineUI.transform.Find("img_LBorder/txt_Word").GetComponent<Text>();
            _lineUI.SetActive(false);
        }

        /// <summary>
        /// 解析测量类型
        /// </summary>
        /// <param name="_input"></param>
        void ParseType(int _input)
        {
            try
            {
                _type = (MeterType)_input;
            }
            catch (System.Exception)
            {
                _type = MeterType.cm;
            }
        }

        /// <summary>
        /// 设置UI可见性状态
        /// </summary>
        /// <param name="_value"></param>
        public void SetUIActive(bool _value)
        {
            if (_value)
            {
                _lineUI?.gameObject.SetActive(true);
            }
            else
            {
                _lineUI?.gameObject.SetActive(false);
            }
        }

        MeterType _type = MeterType.cm;
        /// <summary>
        /// 修改测量类型
        /// </summary>
        /// <param name="_type"></param>
        public void ChangeMeterType(int _type)
        {
            ParseType(_type);
        }
        /// <summary>
        /// 计算相对距离 （按当前测量类型显示）
        /// </summary>
        /// <param name="_startpos">开始位置</param>
        /// <param name="_endpos">结束位置</param>
        /// <param name="offset">偏移量</param>
        /// <param name="islocal">是否用物体的相对坐标系</param>
        public void CaculateDistance(Vector3 _startpos,Vector3 _endpos, Vector3 offset,bool islocal)
        {
            if (islocal)
            {
                // With islocal the start point is read in the parent's local space, otherwise in
                // world space; only the start point places the label, while the end point only
                // feeds the distance.
                _lineUI.transform.localPosition = _startpos + offset;
            }
            else
            {
                _lineUI.transform.position = _startpos + offset;
            }

            dist = Vector3.Distance(_startpos, _endpos);
            // The raw distance is scaled to centimetres here, treating one unit as one metre, and
            // the cases below divide back down: 1.234 units gives dist 123.4, shown as 1.23m,
            // 12.34dm or 123.4cm.
            dist *= 100;
            string _input = "";
            switch (_type)
            {
                case MeterType.m:
                    _input = ChinaRound((dist * 0.01f),2).ToString();
                    break;

                case MeterType.dm:
                    _input = ChinaRound(dist * 0.1f, 2).ToString();
                    break;

                case MeterType.cm:
                    _input = ChinaRound(dist, 2).ToString();                    
                    break;
                default:
                    _input = ChinaRound(dist, 2).ToString();
                    break;
            }

            // The enum value's name is appended, giving text such as "12.34dm".
            txt_Word.text = new System.Text.StringBuilder().Append(_input).Append(_type).ToString();
        }

        /// <summary>
        /// 四舍五入
        /// </summary>
        /// <param name="value">四舍五入的数值</param>
        /// <param name="decimals">保留小数位数</param>
        /// <returns></returns>
        float ChinaRound(float value, int decimals)
        {
            // Distances from CaculateDistance are never negative, so they take the plain
            // away-from-zero branch; a negative input is first raised by 5 in the digit after the
            // last kept one (0.005 for two decimals), so -1.235 becomes -1.23.
            if (value < 0)
            {
                return (float)(System.Math.Round((value + 5 / (System.Math.Pow(10, decimals + 1))), decimals, System.MidpointRounding.AwayFromZero));
            }
            return (float)(System.Math.Round(value, decimals, System.MidpointRounding.AwayFromZero));
        }
    }
}
