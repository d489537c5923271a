/*
 * Checks the rules of the gear controls beyond the main path: which InitPath arguments they
 * refuse, how cell widths follow key length, when a press closes the open list, how reopening
 * scrolls to the chosen gear, how cells mark hover and choice, and what is built on PSVR. It
 * reuses the UiJobTests helpers to build labs and pick gears and reads errors with LogCapture. It
 * also reaches into the list's PlayerScrollerController and cell views for sizes and sprites. Some
 * tests press mouse buttons and step frames, because closing and scrolling happen in the player
 * loop.
 */
using System.Collections.Generic;
using EnhancedUI.EnhancedScroller;
using SRInputInteractiveLib;
using SRInputPerformanceLib;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static VLabGeneralAbility.Tests.UiJobTests;

namespace VLabGeneralAbility.Tests
{
    public partial class UiRuleTests
    {
        [Fact]
        public void GearListsRefuseAnEmptyPathABadAxisAndAReversedRange()
        {
            GameObject lab = UiJobTests.GearPart("gear-refused", 940);
            var dial = lab.AddComponent<UIGearSelectCtrl>();
            var slider = lab.AddComponent<UIGearSliderCtrl>();
            using (var log = new LogCapture())
            {
                // An empty list path, an axis of 4, a minimum above the maximum, a slider type of
                // 3 and a reversed slider range are each refused with an error.
                dial.InitPath("UI", "", "Part", 0, -90, 90, TwoGears);
                Assert.True(log.Has(LogType.Error, "InitPath ERROR :无法找到目标路径对象,path = "));
                dial.InitPath("UI", "Scroller", "Part", 4, -90, 90, TwoGears);
                Assert.True(log.Has(LogType.Error, "rotateType 参数输入错误"));
                dial.InitPath("UI", "Scroller", "Part", 0, 90, -90, TwoGears);
                Assert.True(log.Has(LogType.Error, "最小移动坐标90大于最大移动坐标-90"));
                slider.InitPath("UI", "Scroller", "Part", 3, 0, 1, TwoGears);
                Assert.True(log.Has(LogType.Error, "sliderType 参数输入错误"));
                slider.InitPath("UI", "Scroller", "Part", 0, 1, 0, TwoGears);
                Assert.True(log.Has(LogType.Error, "最小移动坐标1大于最大移动坐标0"));
            }
            Transform part = lab.transform.Find("Part");
            // None of the refused calls built anything: there is no label or list under UI or
            // Scroller and no rotate or slide input on the part, so each check returns before
            // construction.
            Assert.Equal(0, lab.transform.Find("UI").childCount + lab.transform.Find("Scroller").childCount);
            Assert.Null(part.GetComponent<SRRotatePerformance>());
            Assert.Null(part.GetComponent<SRPartSliderPerformance>());

            using (var log = new LogCapture())
            {
                // An unknown list path is logged, yet the rest is still built. The label exists
                // but is hidden, and a click followed by a turn of 30 still moves the dial to z
                // 30.
                dial.InitPath("UI", "NoList", "Part", 0, -90, 90, TwoGears);
                Assert.True(log.Has(LogType.Error, "InitPath ERROR : 无法找到设定路径NoList的对象"));
            }
            Assert.False(lab.transform.Find("UI/GearSelectShow(Clone)").gameObject.activeSelf);
            UiJobTests.OpenGears(lab);
            part.GetComponent<SRRotatePerformance>().Rotate("mastercontrol0", 30);
            Assert.Equal(30f, part.localEulerAngles.z, 3);
            ChargeJobTests.Remove(dial);
        }

        [Fact]
        public void CellsAreAsWideAsTheLongestKeyHeldToThreeToTwentyCharacters()
        {
            GameObject lab = UiJobTests.GearPart("gear-widths", 920);
            // The keys have 1 and 5 characters. The widths fit 40 per character held to between 3
            // and 20: "a" counts as 3 and gives 120, "abcde" gives 200, and every cell takes the
            // widest width, 200.
            lab.AddComponent<UIGearSelectCtrl>().InitPath("UI", "Scroller", "Part", 0, -90, 90, UiJobTests.Gears(("a", Vector3.zero), ("abcde", Vector3.zero)));
            Transform view = UiJobTests.GearList(lab).Find("Canvas/ScrollView");
            var list = UiJobTests.GearList(lab).GetComponent<PlayerScrollerController>();
            Assert.Equal(2, list.GetNumberOfCells(list.scroller));
            Assert.Equal(200f, list.GetCellViewSize(list.scroller, 1));
            Assert.Equal(new Vector2(200, 80), lab.transform.Find("UI/GearSelectShow(Clone)/GearSelectCanvas/GearSelectIconBg").GetComponent<RectTransform>().sizeDelta);
            // The view is the container's 400, two cells of 200, plus 10; the label background
            // takes one cell width, 200.
            Assert.Equal(new Vector2(410, 80), ((RectTransform)view).sizeDelta);
            var container = (RectTransform)view.Find("Container");
            Assert.Equal(400f, container.sizeDelta.x);
            Assert.Equal("abcde", UiJobTests.GearCell(lab, 1).GetComponent<PlayerCellView>().nameText.text);

            // StartInit rebuilds the list from a new dictionary. One key of one character gives
            // 120, and the second cell view is hidden rather than removed.
            list.StartInit(UiJobTests.Gears(("a", Vector3.zero)));
            Assert.Equal(120f, list._cellWidth);
            Assert.Equal(120f, container.sizeDelta.x);
            Assert.Equal("a", UiJobTests.GearCell(lab, 0).GetComponent<PlayerCellView>().nameText.text);
            Assert.False(UiJobTests.GearCell(lab, 1).activeSelf);
            // 25 characters are held to 20, which gives 800.
            list.StartInit(UiJobTests.Gears((new string('x', 25), Vector3.zero)));
            Assert.Equal(800f, list._cellWidth);
            ChargeJobTests.Remove(lab.transform);
        }

        [Fact]
        public void APressOutsideTheOpenGearListClosesIt()
        {
            GameObject lab = UiJobTests.GearPart("gear-press", 930);
            lab.AddComponent<UIGearSelectCtrl>().InitPath("UI", "Scroller", "Part", 0, -90, 90, TwoGears);
            UiJobTests.OpenGears(lab);
            // The list's clone stands at the world origin, 250 x 80 (two cells of 120 and 10 more), on a screen space canvas.
            Input.mousePosition = new Vector3(120, 35, 0);
            Input.PressMouseButton(1);
            Lab.Step();
            Assert.True(UiJobTests.GearList(lab).gameObject.activeSelf);
            Input.mousePosition = new Vector3(130, 35, 0);
            // A press of button 1 inside left the list open after a frame; a press of button 0
            // outside closes it.
            Input.PressMouseButton(0);
            Lab.Step();
            Assert.False(UiJobTests.GearList(lab).gameObject.activeSelf);
            ChargeJobTests.Remove(lab.transform);
        }

        [Fact]
        public void ReopeningALongGearListScrollsTheChosenGearIntoView()
        {
            GameObject lab = UiJobTests.GearPart("gear-long", 940);
            var gears = new List<(string, Vector3)>();
            for (int i = 0; i < 8; i++)
                gears.Add(("g" + i, new Vector3(0, 0, i * 10)));
            lab.AddComponent<UIGearSelectCtrl>().InitPath("UI", "Scroller", "Part", 0, -90, 90, UiJobTests.Gears(gears.ToArray()));
            var container = (RectTransform)UiJobTests.GearList(lab).Find("Canvas/ScrollView/Container");
            // Eight cells of 120 make 960; four fit the 500 wide view.
            foreach (var (cell, x) in new[] { (3, -240f), (7, -460f), (1, 0f) })
            {
                UiJobTests.PickGear(lab, cell);
                // The container is pushed to -100 before each reopen, so the position read after
                // six frames is the one reopening set.
                container.anchoredPosition3D = new Vector3(-100, 0, 0);
                UiJobTests.OpenGears(lab);
                Lab.Step(6);
                // The results fit a scroll that puts the cell before the chosen one at the left
                // edge, held between 0 and -460. Cell 3 gives -240, cell 7 would give -720 and is
                // held to -460, and cell 1 gives 0.
                Assert.Equal(x, container.anchoredPosition3D.x);
            }
            ChargeJobTests.Remove(lab.transform);
        }

        [Fact]
        public void TheChosenGearStaysMarkedWhenThePointerLeavesUntilAnotherIsChosen()
        {
            GameObject lab = UiJobTests.GearPart("gear-marks", 920);
            lab.AddComponent<UIGearSelectCtrl>().InitPath("UI", "Scroller", "Part", 0, -90, 90, TwoGears);
            GameObject first = UiJobTests.GearCell(lab, 0), second = UiJobTests.GearCell(lab, 1);
            var item = second.GetComponent<GearSelectListItem>();
            Image image(GameObject cell) => cell.transform.Find("ElementIcon").GetComponent<Image>();
            // Before any choice, both cells show the second item's normal sprite.
            Assert.Same(item.normalBg, image(first).sprite);
            Assert.Same(item.normalBg, image(second).sprite);

            UiJobTests.OpenGears(lab);
            ExecuteEvents.Execute(second, new PointerEventData(), ExecuteEvents.pointerEnterHandler);
            // Entering a cell shows its hover sprite.
            Assert.Same(item.hoverBg, image(second).sprite);
            UiJobTests.PickGear(lab, 1);
            UiJobTests.OpenGears(lab);
            ExecuteEvents.Execute(second, new PointerEventData(), ExecuteEvents.pointerExitHandler);
            // Once chosen, a cell keeps the pressed sprite after the pointer leaves, while an
            // unchosen cell returns to normal on exit.
            Assert.Same(item.pressBg, image(second).sprite);
            ExecuteEvents.Execute(first, new PointerEventData(), ExecuteEvents.pointerEnterHandler);
            ExecuteEvents.Execute(first, new PointerEventData(), ExecuteEvents.pointerExitHandler);
            Assert.Same(item.normalBg, image(first).sprite);

            // Choosing the first cell moves the pressed mark to it and sets the second cell back
            // to normal.
            UiJobTests.PickGear(lab, 0);
            Assert.Same(item.pressBg, image(first).sprite);
            Assert.Same(item.normalBg, image(second).sprite);
            ChargeJobTests.Remove(lab.transform);
        }

        [Fact]
        public void OnPsvrAGearPartGetsNoListAndTheDialTurnsOnlyInItsRange()
        {
            GameObject lab = UiJobTests.GearPart("gear-psvr", 930);
            // Under Lab.OnPsvr, both controls build no label or list, and the part gets no click
            // input, so the list can't be opened.
            Lab.OnPsvr(() =>
            {
                lab.AddComponent<UIGearSelectCtrl>().InitPath("UI", "Scroller", "Part", 0, -90, 90, TwoGears);
                lab.AddComponent<UIGearSliderCtrl>().InitPath("UI", "Scroller", "Part", 0, 0, 1, TwoGears);
            });
            Transform part = lab.transform.Find("Part");
            Assert.Equal(0, lab.transform.Find("UI").childCount + lab.transform.Find("Scroller").childCount);
            Assert.Null(part.GetComponent<SRClickPerformance>());
            // The dial's rotate input runs in Limit mode, and the slider control still adds its
            // slide input.
            Assert.Equal(RotateMode.Limit, part.GetComponent<SRRotatePerformance>().Mode);
            Assert.NotNull(part.GetComponent<SRPartSliderPerformance>());
            ChargeJobTests.Remove(lab.transform);
        }
    }
}
