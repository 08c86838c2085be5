/*
 * Tests the Dressup game: previewing and confirming a season, dragging palette items by name onto
 * the Doll, replacing an item within a slot, resetting, the Done check for core items, the
 * season-judged result, the manual carousel and restart. Dress starts a game in a season and drags
 * each named item onto Doll in order. Parent reads an item's parent name, which tells whether the
 * item is worn (a slot such as TopSlot) or back on the Palette.
 */
using Dressup;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class DressupTests
    {
        static Game Dress(string season, params string[] items)
        {
            // A season is chosen by clicking it to preview and then clicking its matching Confirm
            // button.
            var g = new Game("Dressup").Do("click StartButton", "click " + season, "click " + season + "Confirm");
            // Item names contain spaces, so they are quoted in the command.
            foreach (string item in items) g.Do($"drag \"{item}\" Doll");
            return g;
        }

        static string Parent(Game g, string item) => g.Obj(item).transform.parent.name;

        [Fact]
        public void ASeasonIsPreviewedThenChosenAndItsIconShown()
        {
            var g = new Game("Dressup").Do("click StartButton");
            Assert.True(g.Active("SeasonMenu"));
            g.Do("click Winter");
            // Clicking a season marks only that one as selected; the next click moves the mark
            // from Winter to Spring.
            Assert.True(g.Active("Winter/selected"));
            Assert.False(g.Obj("Spring/selected").activeSelf);
            g.Do("click Spring");
            Assert.True(g.Active("Spring/selected"));
            Assert.False(g.Obj("Winter/selected").activeSelf);
            g.Do("click SpringConfirm");
            Assert.False(g.Active("SeasonMenu"));
            Assert.True(g.Active("SpringIcon"));
            Assert.False(g.Active("WinterIcon"));
            Assert.Equal(DressupSeason.Spring, g.Get<DressupGameManager>("DressupGameManager").SelectedSeason);
        }

        [Fact]
        public void DraggingOntoTheDollWearsReplacesAndResetClears()
        {
            var g = Dress("Spring", "노란 저고리");
            Assert.Equal("TopSlot", Parent(g, "노란 저고리"));
            Assert.True(g.Obj("노란 저고리/Worn").GetComponent<Image>().enabled);

            // Wearing the red top while the yellow one is on puts red into TopSlot. Yellow goes
            // back to Palette, and its Worn image is turned off.
            g.Do("drag \"빨간 저고리\" Doll");
            Assert.Equal("TopSlot", Parent(g, "빨간 저고리"));
            Assert.Equal("Palette", Parent(g, "노란 저고리"));
            Assert.False(g.Obj("노란 저고리/Worn").GetComponent<Image>().enabled);

            Vector2 home = g.Pos("쪽머리");
            // Dropping away from the doll leaves the item on the Palette at its original position.
            g.Do("drag 쪽머리 100 900");
            Assert.Equal("Palette", Parent(g, "쪽머리"));
            Assert.Equal(home, g.Pos("쪽머리"));

            // Reset sends every worn item back to the Palette, leaving no category occupied on the
            // doll.
            g.Do("drag 쪽머리 Doll", "click ResetButton");
            Assert.Equal("Palette", Parent(g, "쪽머리"));
            Assert.Equal("Palette", Parent(g, "빨간 저고리"));
            Assert.Equal(0, g.Get<DressupDollDropZone>("Doll").CountOccupiedCategories());
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void DoneAlertsOnAMissingCoreItemAndTheResultJudgesTheSeason()
        {
            // Hair and a top without a bottom raise the core-item alert, and Play stays on.
            var g = Dress("Spring", "쪽머리", "노란 저고리").Do("click DoneButton");
            Assert.True(g.Active("AlertBox"));
            Assert.Equal("머리, 상의, 하의는 무조건 선택해야 해요", g.Text("AlertText"));
            Assert.True(g.Active("Play"));

            g.Do("click AlertCloseButton", "drag \"초록 치마\" Doll", "click DoneButton");
            Assert.True(g.Active("Result"));
            Assert.Equal("result_spring", g.Get<Image>("ResultBackground").sprite.name);
            // The result shows a clone of the doll under ResultDoll that keeps the worn items,
            // such as the yellow top under TopSlot.
            Transform clone = g.Obj("Doll_ResultClone").transform;
            Assert.Equal("ResultDoll", clone.parent.name);
            Assert.Equal("노란 저고리", clone.Find("TopSlot").GetChild(0).name);
            Assert.True(g.Active("MessageBox"));
            Assert.Equal("상황에 잘 맞는\n너무 예쁜 코디예요!", g.Text("ResultMessage"));

            // A fur jacket is no spring wear.
            g = Dress("Spring", "쪽머리", "털 저고리", "초록 치마").Do("click DoneButton");
            // An off-season item still shows the result and the clone but hides the message box.
            Assert.True(g.Active("Result"));
            Assert.True(g.Active("Doll_ResultClone"));
            Assert.False(g.Active("MessageBox"));
        }

        [Fact]
        public void TheManualCarouselPagesAndRestartReturnsToTheIntro()
        {
            var g = new Game("Dressup").Do("click ManualButton");
            var carousel = g.Get<DressupManualCarousel>("Manual");
            // The carousel starts on page 0 with PrevButton disabled and its inactive overlay
            // shown.
            Assert.Equal(0, carousel.CurrentPageIndex);
            Assert.False(g.Get<Button>("PrevButton").interactable);
            Assert.True(g.Active("PrevButton/inactive"));
            g.Do("click NextButton", "wait 0.3");
            Assert.Equal(1, carousel.CurrentPageIndex);
            // After 0.3 seconds, Content has slid to x = -1200 for page 1. Page 1 is the last
            // page, so Next is disabled, and another Next click keeps the index at 1.
            Assert.Equal(-1200f, g.Pos("Content").x);
            Assert.False(g.Get<Button>("NextButton").interactable);
            g.Do("click NextButton", "wait 0.3");
            Assert.Equal(1, carousel.CurrentPageIndex);
            g.Do("click PrevButton", "wait 0.3");
            Assert.Equal(0, carousel.CurrentPageIndex);
            Assert.Equal(0f, g.Pos("Content").x);
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));

            // A complete autumn outfit reaches the result, and Restart goes back to Intro.
            g = Dress("Autumn", "쪽머리", "초록 당의", "초록 치마").Do("click DoneButton", "click RestartButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }
    }
}
