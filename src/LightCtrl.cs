/*
 * Wraps one Unity Light, found either on this GameObject or on a child by path, and sets its type,
 * color, on/off state, intensity, spot angle and range. Init must run first, because every setter
 * writes to the Light that Init resolves. After that the setters can be called one by one.
 */
using UnityEngine;

namespace VLabGeneralAbility
{
    /// <summary>
    /// 灯光控制
    /// </summary>
    public class LightCtrl : MonoBehaviour
    {
        private Light _lightObj;


        public void Init(string childPath,int _type, Color _color, bool status, float _power, float _angle, float _range)
        {

            // An empty path uses the Light on this object. Otherwise transform.Find resolves the
            // path relative to this transform; a path that matches nothing makes Find return null,
            // and the GetComponent call then throws.
            if (string.IsNullOrEmpty(childPath))
            {
                _lightObj = gameObject.GetComponent<Light>();
            }
            else
            {
                _lightObj = transform.Find(childPath).gameObject.GetComponent<Light>();
            }

            SetLightType(_type);
            SetLightColor(_color);
            SetLightEnable(status);
            SetLightPower(_power);
            SetLightAngle(_angle);
            SetLightRange(_range);
        }


        /// <summary>
        /// 设置光源的类型
        /// </summary>
        /// <param name="type"></param>
        public void SetLightType(int type)
        {
            // Integer codes map to LightType: 0 Spot, 1 Directional, 2 Point, 3 Area. Any other
            // value logs and leaves the current type unchanged.
            switch (type)
            {
                case 0:
                    _lightObj.type = LightType.Spot;
                    break;
                case 1:
                    _lightObj.type = LightType.Directional;
                    break;
                case 2:
                    _lightObj.type = LightType.Point;
                    break;
                case 3:
                    _lightObj.type = LightType.Area;
                    break;
                default:
                    Debug.LogError("Invalid value:0:Spot 1:Directional 2:Point 3:Area");
                    break;

            }
        }

        /// <summary>
        /// 设置光源的颜色
        /// </summary>
        /// <param name="input">输入的色值</param>
        public void SetLightColor(Color input)
        {
            _lightObj.color = input;
        }



        /// <summary>
        /// 是否启用该光源
        /// </summary>
        /// <param name="value">是否启用该光源</param>
        public void SetLightEnable(bool value)
        {
            _lightObj.enabled = value;
        }

        /// <summary>
        /// 设置光源的作用范围
        /// </summary>
        /// <param name="value">输入的范围值</param>
       public void SetLightRange(float value)
        {
            if (value < 0)
            {
                Debug.LogError("Invalid Range value");
            }

            _lightObj.range = value;
        }



        /// <summary>
        /// 设置光源的强度
        /// </summary>
        /// <param name="value">输入的光源强度值</param>
        public void SetLightPower(float value)
        {
            // The accepted intensity is 0 to 8 inclusive. Values outside it are logged, and the
            // assignment below runs either way.
            if (value < 0 || value > 8f)
            {
                Debug.LogError("Invalid intensity value:the value is between 0 to 8");
            }
            _lightObj.intensity = value;
        }

        /// <summary>
        /// 设置聚光灯的张角半径
        /// </summary>
        /// <param name="value">输入角度</param>
        public void SetLightAngle(float value)
        {
            // Checks the 1 to 179 degree window. Unity uses spotAngle only for spot lights, so on
            // other types the stored value has no visible effect.
            if (value < 1f || value > 179f)
            {
                Debug.LogError("Invalid spotAngle value:the value is between 1 to 179");
            }
            _lightObj.spotAngle = value;
        }
    }
}
