/*
 * Tests of the phone screens, click and hold switches and the cursor style manager. Phone tests
 * build handsets on a desk at a distinct x through NewPhone. They drive calls with
 * DialingBtnOnClick and ClickChild, advance time with Lab.Step, and watch CurState and numbered
 * action listeners. Cursor tests save CursorStyleManager.Instance and restore it in finally, build
 * fresh managers, and send pointer events through ExecuteEvents to see which style texture ends up
 * on Cursor.texture. Some of them run inside Lab.InAnEmptyBuild and write their own config and
 * images under the streaming assets path.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using VLabGeneralAbility.PhoneScreenComp;
using Xunit;
using static VLabGeneralAbility.Tests.UiJobTests;
using Phone = VLabGeneralAbility.PhoneScreenComp.PhoneScreenComp;

namespace VLabGeneralAbility.Tests
{
    public partial class UiRuleTests
    {
        /// <summary>
        /// Makes an empty parent at the given x; each test here passes a different x.
        /// </summary>
        static GameObject PhoneDesk(float x)
        {
            var desk = new GameObject("desk");
            desk.transform.position = new Vector3(x, 0, 0);
            return desk;
        }

        [Fact]
        public void DialingAnUnknownPhoneGivesMinusOneAndABusyOneMinusTwoThenTheBusyPageCloses()
        {
            GameObject desk = PhoneDesk(941);
            Phone a = NewPhone(desk, "A"), b = NewPhone(desk, "B"), c = NewPhone(desk, "C", 0.1f);
            // An unknown number gives −1 whichever side of the call it is on.
            Assert.Equal(-1, PhoneManager.Dial2Phone(PhoneKey(a), "ND-0"));
            Assert.Equal(-1, PhoneManager.Dial2Phone("ND-0", PhoneKey(b)));
            a.DialingBtnOnClick(PhoneKey(b));
            // b is ringing from a's call, so a third caller gets −2.
            Assert.Equal(-2, PhoneManager.Dial2Phone(PhoneKey(c), PhoneKey(b)));

            int busy = 0, closed = 0;
            // Listeners 6 and 2 each fire once per busy dial, as the later counts show.
            c.AddActionListner(6, () => busy++);
            c.AddActionListner(2, () => closed++);
            c.DialingBtnOnClick(PhoneKey(b));
            // c still enters Dialing, while b keeps showing a's number as its waiting caller.
            Assert.Equal(Phone.State.Dialing, c.CurState);
            Assert.Equal(PhoneKey(a), PhoneText(b, "WaitAnswer/txt_Name"));
            // Within ten frames c returns to standby, and each listener has run once.
            Lab.Step(10);
            Assert.Equal(Phone.State.StandingBy, c.CurState);
            Assert.Equal((1, 1), (busy, closed));
            // Dialing an unknown number takes the same busy path, so both counts rise to 2 and c
            // ends in standby again.
            c.DialingBtnOnClick("ND-0");
            Lab.Step(10);
            Assert.Equal((Phone.State.StandingBy, 2, 2), (c.CurState, busy, closed));
            ChargeJobTests.Remove(desk.transform);
        }

        [Fact]
        public void APhoneWithAnEmptyButtonPathLogsAndIsNotRegistered()
        {
            GameObject desk = PhoneDesk(942);
            var phone = Handset(desk, "A").AddComponent<Phone>();
            using (var log = new LogCapture())
            {
                // The empty second path makes Init return false and log the error.
                Assert.False(phone.Init("Answer", "", "HangUp", "Cancel"));
                Assert.True(log.Has(LogType.Error, "存在为空的按钮路径"));
            }
            // A failed Init leaves the phone out of PhoneManager.phoneDict.
            Assert.DoesNotContain(phone, PhoneManager.phoneDict.Values);
            ChargeJobTests.Remove(desk.transform);
        }

        [Fact]
        public void ARejectedOrCancelledCallReturnsBothPhonesToStandby()
        {
            GameObject desk = PhoneDesk(943);
            Phone a = NewPhone(desk, "A"), b = NewPhone(desk, "B");
            int rejected = 0, cancelled = 0;
            // Listener 9 is on the caller and listener 10 on the callee; each fires once across
            // the reject and the cancel below.
            a.AddActionListner(9, () => rejected++);
            b.AddActionListner(10, () => cancelled++);

            a.DialingBtnOnClick(PhoneKey(b));
            // The callee's reject returns both phones to standby, and the caller cancelling its
            // own dial then does the same.
            ClickChild(b, "WaitAnswer/Reject");
            Assert.Equal(new[] { Phone.State.StandingBy, Phone.State.StandingBy }, new[] { a.CurState, b.CurState });
            a.DialingBtnOnClick(PhoneKey(b));
            ClickChild(a, "Dialing/Cancel");
            Assert.Equal(new[] { Phone.State.StandingBy, Phone.State.StandingBy }, new[] { a.CurState, b.CurState });
            Assert.Equal((1, 1), (rejected, cancelled));
            ChargeJobTests.Remove(desk.transform);
        }

        [Fact]
        public void AnUnansweredCallTimesOutAndTheCallerHangsUpAfterItsPause()
        {
            GameObject desk = PhoneDesk(945);
            Phone a = NewPhone(desk, "A"), b = NewPhone(desk, "B");
            int unanswered = 0;
            a.AddActionListner(4, () => unanswered++);
            a.DialingBtnOnClick(PhoneKey(b));
            // After 19 one-second steps b is still ringing; the 20th step ends the wait.
            Lab.Step(19, 1f);
            Assert.Equal(Phone.State.WaitAnwser, b.CurState);
            Lab.Step(1, 1f);
            // On timeout b drops to standby while a moves to ChattingOn and fires listener 4 once;
            // two more seconds bring a back to standby.
            Assert.Equal((Phone.State.ChattingOn, Phone.State.StandingBy, 1), (a.CurState, b.CurState, unanswered));
            Lab.Step(2, 1f);
            Assert.Equal(Phone.State.StandingBy, a.CurState);
            ChargeJobTests.Remove(desk.transform);
        }

        [Fact]
        public void ARemovedPhoneEndsItsCallAndItsRowIsReusedForTheNextPhone()
        {
            GameObject desk = PhoneDesk(944);
            Phone a = NewPhone(desk, "A"), b = NewPhone(desk, "B");
            string gone = PhoneKey(b);
            a.DialingBtnOnClick(gone);
            // b answers, then the parent of b's handset is removed mid-call.
            ClickChild(b, "WaitAnswer/Answer");
            ChargeJobTests.Remove(b.transform.parent);
            // Removing b ends a's call at once, and b's row in a's list is hidden rather than
            // deleted.
            Assert.Equal(Phone.State.StandingBy, a.CurState);
            Transform list = a.transform.Find("StandingBy/Viewport/Content");
            Assert.False(list.Find(gone).gameObject.activeSelf);

            // c's number takes over the hidden row: the old name is gone and the list still holds
            // two rows.
            Phone c = NewPhone(desk, "C");
            Assert.True(list.Find(PhoneKey(c)).gameObject.activeSelf);
            Assert.Null(list.Find(gone));
            Assert.Equal(2, list.childCount);

            // With two rows hidden ahead of them, a new number still shows after the ones listed.
            Phone d = NewPhone(desk, "D"), e = NewPhone(desk, "E"), f = NewPhone(desk, "F");
            string[] kept = { PhoneKey(e), PhoneKey(f) };
            ChargeJobTests.Remove(c.transform.parent, d.transform.parent);
            Phone g = NewPhone(desk, "G");
            // Only active rows whose names start with ND- are counted, in list order.
            var shown = list.Cast<Transform>().Where(row => row.gameObject.activeSelf && row.name.StartsWith("ND-")).Select(row => row.name);
            Assert.Equal(new[] { kept[0], kept[1], PhoneKey(g) }, shown);
            ChargeJobTests.Remove(desk.transform);
        }

        [Fact]
        public void ASwitchIgnoresOtherButtonsAndAHoldSwitchOnlyPressesWhenItIsHit()
        {
            GameObject desk = PhoneDesk(946);
            GameObject cap = ChargeJobTests.Child(ChargeJobTests.Child(desk, "key"), "cap");
            var key = cap.transform.parent.gameObject.AddComponent<ClickSwitch>();
            // The key moves its cap, not itself, when it is pressed.
            key.SetSwitchInfo(ClickSwitchType.ClickSwitch, cap.transform);
            key.SetPressOffsetInfo(new Vector3(0, 1, 0), Vector3.zero);
            int clicks = 0;
            key.OnSwitchClicked.AddListener(() => clicks++);
            // A right click fires nothing; a left click fires once and moves the cap to the press
            // offset.
            ClickChild(desk.transform, "key", PointerEventData.InputButton.Right);
            Assert.Equal(0, clicks);
            ClickChild(desk.transform, "key");
            Assert.Equal((1, new Vector3(0, 1, 0)), (clicks, cap.transform.localPosition));

            GameObject button = ChargeJobTests.Child(desk, "button");
            var hold = button.AddComponent<ClickSwitch>();
            // With no target, the hold switch moves its own transform.
            hold.SetSwitchInfo(ClickSwitchType.HoldSwitch, null);
            hold.SetPressOffsetInfo(new Vector3(0, 0, 0.1f), Vector3.zero);
            int held = 0, released = 0;
            hold.OnSwitchHolded.AddListener(() => held++);
            hold.OnSwitchReleased.AddListener(() => released++);
            // A press whose raycast hits another object and a right press on the button both leave
            // the hold count at 0; only a left press over the button itself holds it and moves it
            // 0.1 on z, and the release moves it back.
            ExecuteEvents.Execute(button, PressOver(cap, PointerEventData.InputButton.Left), ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(button, PressOver(button, PointerEventData.InputButton.Right), ExecuteEvents.pointerDownHandler);
            Assert.Equal(0, held);
            ExecuteEvents.Execute(button, PressOver(button, PointerEventData.InputButton.Left), ExecuteEvents.pointerDownHandler);
            Assert.Equal((1, 0.1f), (held, button.transform.localPosition.z));
            ExecuteEvents.Execute(button, PressOver(button, PointerEventData.InputButton.Left), ExecuteEvents.pointerUpHandler);
            Assert.Equal((1, 0f), (released, button.transform.localPosition.z));
            ChargeJobTests.Remove(desk.transform);
        }

        /// <summary>A press of the button with the pointer over the object.</summary>
        static PointerEventData PressOver(GameObject hit, PointerEventData.InputButton button) =>
            new PointerEventData { button = button, pointerCurrentRaycast = new RaycastResult { gameObject = hit } };

        [Fact]
        public void RegisteringADuplicateNameAnEmptyPathOrANegativePriorityGivesMinusOne()
        {
            CursorStyleManager saved = CursorStyleManager.Instance;
            try
            {
                var cursors = new CursorStyleManager();
                // A style named hand already exists, so registering it again fails; an empty path
                // or a priority below 0 also gives −1.
                Assert.Equal(-1, cursors.RigisterCursor("hand", "Cursor/hand", 1));
                Assert.Equal(-1, cursors.RigisterCursor("grip", "", 1));
                Assert.Equal(-1, cursors.RigisterCursor("grip", "Cursor/drag", -1));
                // A valid style gets id 3; after it is deleted, the same style comes back as 4, so
                // ids are not reused.
                Assert.Equal(3, cursors.RigisterCursor("grip", "Cursor/drag", 0));
                cursors.SetCursor("grip");
                // SetCursor puts that style's texture on Cursor.texture.
                Assert.Same(cursors.GetCursorTexture2D("grip"), Cursor.texture);
                Assert.True(cursors.DeleteCursor("grip"));
                Assert.Equal(4, cursors.RigisterCursor("grip", "Cursor/drag", 0));
            }
            finally
            {
                // The shared instance is put back whatever the body did to it.
                CursorStyleManager.Instance = saved;
            }
        }

        [Fact]
        public void AMissingCursorConfigGivesNoStylesAndADuplicateNameLogsAndKeepsTheFirst()
        {
            CursorStyleManager saved = CursorStyleManager.Instance;
            try
            {
                Lab.InAnEmptyBuild(() =>
                {
                    // With no config file, the manager has no cursor types.
                    Assert.Empty(new CursorStyleManager().CursorTypeDic);
                    string config = Path.Combine(Application.streamingAssetsPath, "Config", "Common", "CursorStyleConfig.xml");
                    Directory.CreateDirectory(Path.GetDirectoryName(config));
                    // Each entry is a name attribute with text in the form path|number; both
                    // entries here use the name hand.
                    File.WriteAllText(config, "<CursorStylesConfig><CursorStyles><CursorStyle name=\"hand\">Cursor/hand|1</CursorStyle>"
                        + "<CursorStyle name=\"hand\">Cursor/grip|5</CursorStyle></CursorStyles></CursorStylesConfig>");
                    using (var log = new LogCapture())
                    {
                        var cursors = new CursorStyleManager();
                        // The duplicate is logged, and the first entry, Cursor/hand, is the only
                        // one kept.
                        Assert.True(log.Has(LogType.Error, "Name = hand 重复"));
                        Assert.Equal("Cursor/hand", Assert.Single(cursors.CursorStyleDic).Value.xPath);
                    }
                });
            }
            finally
            {
                CursorStyleManager.Instance = saved;
            }
        }

        [Fact]
        public void ACursorImageInStreamingAssetsIsReadFromThereAFrameLater()
        {
            CursorStyleManager saved = CursorStyleManager.Instance;
            try
            {
                Lab.InAnEmptyBuild(() =>
                {
                    string image = Path.Combine(Application.streamingAssetsPath, "Cursor", "hand.png");
                    Directory.CreateDirectory(Path.GetDirectoryName(image));
                    // Even an empty file counts as present: hand has no texture at construction
                    // and has one a frame later, while lost, which has no file, stays null.
                    File.WriteAllBytes(image, new byte[0]);
                    var hand = new CursorStyle(0, "hand", "Cursor/hand", 1);
                    var lost = new CursorStyle(1, "lost", "Cursor/lost", 1);
                    Assert.Null(hand.cursorTex);
                    Lab.Step();
                    Assert.NotNull(hand.cursorTex);
                    Assert.Null(lost.cursorTex);

                    // A style shown while its image is still loading gets the image once it is read.
                    string config = Path.Combine(Application.streamingAssetsPath, "Config", "Common", "CursorStyleConfig.xml");
                    Directory.CreateDirectory(Path.GetDirectoryName(config));
                    File.WriteAllText(config, "<CursorStylesConfig><CursorStyles><CursorStyle name=\"hand\">Cursor/hand|1</CursorStyle></CursorStyles></CursorStylesConfig>");
                    var cursors = new CursorStyleManager();
                    cursors.SetCursor("hand");
                    Lab.Step();
                    Assert.NotNull(Cursor.texture);
                    Assert.Same(cursors.GetCursorTexture2D("hand"), Cursor.texture);
                });
            }
            finally
            {
                CursorStyleManager.Instance = saved;
            }
        }

        [Fact]
        public void ARightButtonDragKeepsTheCursorAndADragInTheEnterStyleKeepsItAfterwards()
        {
            CursorStyleManager saved = CursorStyleManager.Instance;
            GameObject desk = PhoneDesk(948);
            try
            {
                var cursors = new CursorStyleManager();
                var right = new PointerEventData { button = PointerEventData.InputButton.Right };
                var left = new PointerEventData();
                GameObject knob = ChargeJobTests.Child(desk, "knob");
                // Sets the styles for pointer enter, drag and end of drag on the knob.
                cursors.SetCursorInOperateObj(knob.transform, "hand", "drag", "hand");
                ExecuteEvents.Execute(knob, left, ExecuteEvents.pointerEnterHandler);
                // Right-button drag events leave the enter style in place.
                ExecuteEvents.Execute(knob, right, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(knob, right, ExecuteEvents.dragHandler);
                Assert.Same(cursors.GetCursorTexture2D("hand"), Cursor.texture);
                // A left drag switches to the drag style, and a right end-drag does not end it.
                ExecuteEvents.Execute(knob, left, ExecuteEvents.beginDragHandler);
                Assert.Same(cursors.GetCursorTexture2D("drag"), Cursor.texture);
                ExecuteEvents.Execute(knob, right, ExecuteEvents.endDragHandler);
                Assert.Same(cursors.GetCursorTexture2D("drag"), Cursor.texture);
                // A left end-drag followed by an exit returns the cursor to the style named
                // normal.
                ExecuteEvents.Execute(knob, left, ExecuteEvents.endDragHandler);
                ExecuteEvents.Execute(knob, left, ExecuteEvents.pointerExitHandler);
                Assert.Same(cursors.GetCursorTexture2D("normal"), Cursor.texture);

                GameObject lid = ChargeJobTests.Child(desk, "lid");
                // All three styles are hand, so the cursor is still hand after the drag.
                cursors.SetCursorInOperateObj(lid.transform, "hand", "hand", "hand");
                ExecuteEvents.Execute(lid, left, ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.Execute(lid, left, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(lid, left, ExecuteEvents.endDragHandler);
                Assert.Same(cursors.GetCursorTexture2D("hand"), Cursor.texture);

                // Its end style was never asked for; switching it off still releases the others.
                GameObject crane = ChargeJobTests.Child(desk, "crane");
                cursors.SetCursorInOperateObj(crane.transform, "hand", "drag", "normal");
                ExecuteEvents.Execute(lid, left, ExecuteEvents.pointerExitHandler);
                ExecuteEvents.Execute(crane, left, ExecuteEvents.pointerEnterHandler);
                ExecuteEvents.Execute(crane, left, ExecuteEvents.beginDragHandler);
                ExecuteEvents.Execute(crane, left, ExecuteEvents.endDragHandler);
                crane.SetActive(false);
                Assert.Same(cursors.GetCursorTexture2D("normal"), Cursor.texture);
            }
            finally
            {
                // The desk and the shared instance are restored even if an assert fails.
                ChargeJobTests.Remove(desk.transform);
                CursorStyleManager.Instance = saved;
            }
        }
    }
}
