/*
 * Demo that fills two texture groups for digits and ':', builds two displays from child objects,
 * and lets a Dropdown pick the group while two InputFields supply the text shown.
 */
using UnityEngine;
// 命名空间UnityEngine.UI是Unity用户界面功能编写的一个命名空间，包含与这些功能相关的所有的类、常量和接口；
using UnityEngine.UI;

namespace VLabGeneralAbility
{
    public class TextureDisplayTest : MonoBehaviour
    {
        private string display1 = "display1";
        private string display2 = "display2";
        // 两套字库,0、1
        private string[] groups = new string[] { "group1", "group2" };

        public InputField inputField1;

        public InputField inputField2;

        public Dropdown dropdown;

        TextureDisplay _td;

        public void Awake()
        {
            _td = gameObject.AddComponent<TextureDisplay>();
            _td.TextureGroup = groups[0]; 
            for (int i = 0; i <= 9; ++i)
            {
                // Turning i into a string and taking its first char gives the digit character,
                // e.g. 7 becomes '7'.
                var str = "" + i;
                _td.BindTexture(str[0], "Textures/ShuZi/" + str);
            }
            _td.BindTexture(':', "Textures/ShuZi/dian");

            _td.TextureGroup = groups[1];
            for (int i = 0; i <= 9; ++i)
            {
                var str = "" + i;
                var str2 = "" + (9 - i);
                // The second group maps each digit to the opposite texture, so '2' shows
                // "Textures/ShuZi/7".
                _td.BindTexture(str[0], "Textures/ShuZi/" + str2);
            }
            _td.BindTexture(':', "Textures/ShuZi/dian");

            // 创建两个不同的显示面板
            _td.CreateDisplay(display1, 5);
            _td.BindDisplay(display1, 1, "ShuZi/Zi_A009"); // H
            _td.BindDisplay(display1, 2, "ShuZi/Zi_A008"); // M
            _td.BindDisplay(display1, 3, "ShuZi/Zi_A011"); // :
            // Slot 3 gets two objects, so the character at that position drives both.
            _td.BindDisplay(display1, 3, "ShuZi/Zi_A010"); // :
            _td.BindDisplay(display1, 4, "ShuZi/Zi_A007"); // S
            _td.BindDisplay(display1, 5, "ShuZi/Zi_A4"); // A

            _td.CreateDisplay(display2, 2);
            _td.BindDisplay(display2, 1, "ShuZi/Zi_A5");
            _td.BindDisplay(display2, 2, "ShuZi/Zi_A6");

            // The initial group follows the dropdown's current value; afterwards its listener
            // switches groups, and the next Display call renders with the new textures.
            _td.TextureGroup = groups[dropdown.value];
            dropdown.onValueChanged.AddListener((int index) =>
            {
                _td.TextureGroup = groups[index];
            });
        }

        public void Display1()
        {
            // The input must be exactly 5 characters for display1 (2 for display2), or ShowDisplay
            // logs an error and shows nothing.
            _td.ShowDisplay(display1, inputField1.text);
        }
        public void Display2()
        {
            _td.ShowDisplay(display2, inputField2.text);
        }
    }
}
