/*
 * Builds phone screens laid out as a lab scene has them and checks a call between two of them,
 * then checks the cursor styles asked for by hovered and dragged objects. Handset creates the four
 * switch objects and the screen's pages. NewPhone puts the phone component on the screen and
 * initialises it with the switch names, after which the phone appears in PhoneManager.phoneDict
 * under a key that PhoneKey reads back. Clicks are sent through ExecuteEvents to children found by
 * path, so each path must match what Handset built.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using VLabGeneralAbility.PhoneScreenComp;
using Xunit;
using Phone = VLabGeneralAbility.PhoneScreenComp.PhoneScreenComp;

namespace VLabGeneralAbility.Tests
{
    public partial class UiJobTests
    {
        /// <summary>The child at the path, made where missing, with these components added.</summary>
        static GameObject PhoneUi(GameObject root, string path, params System.Type[] components)
        {
            // Walks the path one name at a time, reusing a child that already exists, so several
            // calls share StandingBy, Viewport and Content. The components go only on the last
            // object.
            foreach (string name in path.Split('/'))
            {
                Transform child = root.transform.Find(name);
                root = child ? child.gameObject : ChargeJobTests.Child(root, name);
            }
            foreach (System.Type type in components) root.AddComponent(type);
            return root;
        }

        /// <summary>A phone as a lab scene lays it out: four switches, and a screen with its pages and a number row to copy.</summary>
        internal static GameObject Handset(GameObject desk, string name)
        {
            GameObject handset = ChargeJobTests.Child(desk, name);
            foreach (string key in new[] { "Answer", "Reject", "HangUp", "Cancel" }) ChargeJobTests.Child(handset, key);
            GameObject screen = ChargeJobTests.Child(handset, "Screen");
            PhoneUi(screen, "StandingBy/Viewport/Content", typeof(RectTransform));
            PhoneUi(screen, "StandingBy/Viewport/Content/Btn_Image", typeof(RectTransform), typeof(Button), typeof(BoxCollider));
            PhoneUi(screen, "StandingBy/Viewport/Content/Btn_Image/Label", typeof(Text));
            foreach (string text in new[] { "Dialing/txt_Name", "WaitAnswer/txt_Name", "ChattingOn/txt_Time", "ChattingOn/txt_Name" })
                PhoneUi(screen, text, typeof(Text));
            // The screen, not the handset, is returned, so the phone component sits on it and
            // every later path is relative to the screen.
            return screen;
        }

        internal static Phone NewPhone(GameObject desk, string name, float busyPageTime = 10)
        {
            var phone = Handset(desk, name).AddComponent<Phone>();
            // Init is given the switch names Handset created and must report success.
            Assert.True(phone.Init("Answer", "Reject", "HangUp", "Cancel", 20, 2, busyPageTime));
            return phone;
        }

        /// <summary>
        /// Single throws unless exactly one entry holds this phone.
        /// </summary>
        internal static string PhoneKey(Phone phone) => PhoneManager.phoneDict.Single(p => p.Value == phone).Key;

        internal static string PhoneText(Phone phone, string path) => phone.transform.Find(path).GetComponent<Text>().text;

        /// <summary>The user clicks the child at the path with the pointer button.</summary>
        internal static void ClickChild(Component target, string path, PointerEventData.InputButton button = PointerEventData.InputButton.Left) =>
            ExecuteEvents.Execute(target.transform.Find(path).gameObject, new PointerEventData { button = button }, ExecuteEvents.pointerClickHandler);

        [Fact]
        public void OnePhoneRingsAnotherWhichAnswersAndTheCallIsTimedUntilHungUp()
        {
            var desk = new GameObject("desk");
            desk.transform.position = new Vector3(950, 0, 0);
            Phone a = NewPhone(desk, "A"), b = NewPhone(desk, "B");

            // Clicking the entry in a's standby list that is named with b's key dials b. a then
            // shows Dialing with b's key, and b rings with a's key on its WaitAnswer page.
            ClickChild(a, "StandingBy/Viewport/Content/" + PhoneKey(b));
            Assert.Equal(Phone.State.Dialing, a.CurState);
            Assert.Equal(PhoneKey(b), PhoneText(a, "Dialing/txt_Name"));
            Assert.Equal(Phone.State.WaitAnwser, b.CurState);
            Assert.Equal(PhoneKey(a), PhoneText(b, "WaitAnswer/txt_Name"));
            Assert.True(b.transform.Find("WaitAnswer").gameObject.activeSelf);
            Assert.False(b.transform.Find("StandingBy").gameObject.activeSelf);

            ClickChild(b, "WaitAnswer/Answer");
            // One frame is stepped before both phones are checked in ChattingOn.
            Lab.Step();
            Assert.Equal(new[] { Phone.State.ChattingOn, Phone.State.ChattingOn }, new[] { a.CurState, b.CurState });
            Assert.Equal(PhoneKey(b), PhoneText(a, "ChattingOn/txt_Name"));
            Assert.Equal(PhoneKey(a), PhoneText(b, "ChattingOn/txt_Name"));
            // The clock counts whole seconds of the wall clock since the answer.
            Assert.Matches("^00:0[01]$", PhoneText(a, "ChattingOn/txt_Time"));
            Assert.Matches("^00:0[01]$", PhoneText(b, "ChattingOn/txt_Time"));

            // Hanging up on one side returns both phones to StandingBy.
            ClickChild(a, "ChattingOn/HangUp");
            Assert.Equal(new[] { Phone.State.StandingBy, Phone.State.StandingBy }, new[] { a.CurState, b.CurState });
            Assert.True(b.transform.Find("StandingBy").gameObject.activeSelf);
            ChargeJobTests.Remove(desk.transform);
        }

        [Fact]
        public void TheCursorShowsTheStrongestStyleAskedForByWhatThePointerIsOverOrDragging()
        {
            CursorStyleManager saved = CursorStyleManager.Instance;
            // Clearing the singleton makes the next Instance read yield a fresh manager for this
            // test; the saved one is put back in finally.
            CursorStyleManager.Instance = null;
            var lamp = new GameObject("lamp");
            var knob = new GameObject("knob");
            lamp.transform.position = new Vector3(955, 0, 0);
            knob.transform.position = new Vector3(957, 0, 0);
            try
            {
                CursorStyleManager cursors = CursorStyleManager.Instance;
                var shown = new List<string>();
                cursors.AddCursorChangeAction((last, now) => shown.Add(now));
                cursors.SetCursorInObj(lamp.transform, "hand");
                // The knob is given hand for hover and drag for dragging; only those two are
                // checked here.
                cursors.SetCursorInOperateObj(knob.transform, "hand", "drag", "hand");
                var left = new PointerEventData();

                ExecuteEvents.Execute(lamp, left, ExecuteEvents.pointerEnterHandler);
                Assert.Same(Resources.Load("Cursor/hand"), Cursor.texture);
                // The hand cursor is set with a hotspot of (8, 8).
                Assert.Equal(new Vector2(8, 8), Cursor.hotspot);
                ExecuteEvents.Execute(lamp, left, ExecuteEvents.pointerExitHandler);
                ExecuteEvents.Execute(knob, left, ExecuteEvents.pointerEnterHandler);
                // Leaving the knob while dragging keeps the drag cursor and raises no change, so
                // the list below has no entry for this exit.
                ExecuteEvents.Execute(knob, left, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(knob, left, ExecuteEvents.pointerExitHandler);
                Assert.Same(Resources.Load("Cursor/drag"), Cursor.texture);
                // Ending the drag with the pointer already off the knob falls back to the normal
                // cursor.
                ExecuteEvents.Execute(knob, left, ExecuteEvents.endDragHandler);
                Assert.Same(Resources.Load("Cursor/normal"), Cursor.texture);
                // Each change reports the new style in order: hover lamp, leave lamp, hover knob,
                // begin drag, end drag.
                Assert.Equal(new[] { "hand", "normal", "hand", "drag", "normal" }, shown);
            }
            finally
            {
                ChargeJobTests.Remove(lamp.transform, knob.transform);
                CursorStyleManager.Instance = saved;
            }
        }
    }
}
