/*
 * Changes a model's colour through UGUIUtil.ChangeColor, either for the whole object or for one
 * material index, after turning an integer code into the NamedValueColor property to set.
 */
using UnityEngine;
using NDVLab.LabFramework;


/*
 * 更改颜色脚本，为了确保窗口参数10的值不变，特别在此引用别的方法调用颜色更改
 * */
namespace VLabGeneralAbility
{
    public class ChangeMateria
    {
        //改变模型颜色
        public static void ChangeColor(GameObject go, Color color, int _valueType)
        {
            UGUIUtil.ChangeColor(go, color, SetType(_valueType));
        }

        //改变模型颜色
        public static void ChangeColor(GameObject go, int matIndex, Color color, int _valueType)
        {
            UGUIUtil.ChangeColor(go, matIndex, color, SetType(_valueType));
        }
        private static NamedValueColor SetType(int _valueType)
        {
            NamedValueColor _type = new NamedValueColor();
            // Codes 0 to 4 map in order to _Color, _SpecColor, _EmissionColor, _ReflectColor and
            // _TintColor. Any other code returns the default-constructed value unchanged.
            switch (_valueType)
            {
                case 0:
                    _type = NamedValueColor._Color;
                    break;
                case 1:
                    _type = NamedValueColor._SpecColor;
                    break;
                case 2:
                    _type = NamedValueColor._EmissionColor;
                    break;
                case 3:
                    _type = NamedValueColor._ReflectColor;
                    break;
                case 4:
                    _type = NamedValueColor._TintColor;
                    break;
            }
            return _type;
        }
    }
}
