/*
 * Plays the SongpyeonMaking game through its steps (three fillings, a main and a sub dough
 * ingredient, a shape, then steaming) and checks the alerts, selection marks and results at each
 * one. Filled and Shaped are chainable helpers that finish the early steps, so a test can start on
 * the step it checks. They must be called in that order on a game, because Shaped begins on the
 * dough step that Filled leaves open. The last test keeps one game through the manual, a full play
 * and a restart.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class SongpyeonMakingTests
    {
        /// <summary>
        /// Clicks StartButton, then each given filling index, then the step-one Next. Unless three
        /// distinct fillings are given, the game stays on step one with an alert, as the first test
        /// shows.
        /// </summary>
        static Game Filled(Game g, params int[] fillings)
        {
            g.Do("click StartButton");
            foreach (int i in fillings) g.Do($"click Filling{i}");
            return g.Do("click Step1NextButton");
        }

        /// <summary>
        /// Picks the main and sub dough ingredients by object name and moves to step three. It then
        /// picks a shape by its child index under Shapes and moves on to steaming.
        /// </summary>
        static Game Shaped(Game g, string main, string sub, int shape) =>
            g.Do($"click {main}", $"click {sub}", "click Step2NextButton", $"click Shapes/{shape}", "click Step3NextButton");

        [Fact]
        public void ThreeFillingsAreChosenOnceEach()
        {
            // Clicking Filling1 a second time raises the duplicate alert rather than unselecting
            // it.
            var g = new Game("SongpyeonMaking").Do("click StartButton", "click Filling1", "click Filling1");
            Assert.Equal("이미 선택한 재료예요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Step1NextButton");
            // With only one filling chosen, Next raises the three-ingredient alert instead of
            // advancing.
            Assert.Equal("재료를 3개 선택해 주세요.", g.Text("AlertText"));
            // After 3 and 8 the picks are 1, 3, 8. Choosing 2 drops the earliest pick, so the
            // picks become 3, 8, 2 and the third slot shows Filling2's selected texture.
            g.Do("click AlertCloseButton", "click Filling3", "click Filling8", "click Filling2");
            Assert.True(g.Active("Filling8/Selected"));
            Assert.False(g.Active("Filling1/Selected"));
            Assert.Equal("볶은 깨_selected", g.Get<RawImage>("Picked3").texture.name);
            g.Do("click Step1NextButton");
            Assert.True(g.Active("Step2"));
        }

        [Fact]
        public void TheDoughTakesOneMainAndOneSubIngredient()
        {
            // Two main-ingredient clicks leave the sub slot empty, so Next raises the
            // two-ingredient alert, and the bowl keeps the first main, 밀가루.
            var g = Filled(new Game("SongpyeonMaking"), 1, 2, 3).Do("click 밀가루", "click 멥쌀가루", "click Step2NextButton");
            Assert.Equal("재료를 2개 선택해 주세요.", g.Text("AlertText"));
            Assert.Equal("밀가루", g.Get<RawImage>("DoughBowl/main").texture.name);
            g.Do("click AlertCloseButton", "click 우유");
            Assert.True(g.Active("DoughBowl/sub"));
            g.Do("click Step2NextButton");
            Assert.True(g.Active("Step3"));
        }

        [Fact]
        public void ClearEmptiesTheBowlAndTheMarks()
        {
            // Clear must empty the sub image's texture and hide its mark without logging errors,
            // and the bowl must then accept a different sub ingredient.
            var g = Filled(new Game("SongpyeonMaking"), 1, 2, 3).Do("click 우유", "click Step2ClearButton");
            Assert.Empty(g.Player.Errors);
            Assert.False(g.Active("DoughBowl/sub"));
            Assert.Null(g.Get<RawImage>("DoughBowl/sub").texture);
            Assert.False(g.Active("우유/Selected"));
            g.Do("click 식초");
            Assert.Equal("식초", g.Get<RawImage>("DoughBowl/sub").texture.name);
            Assert.True(g.Active("식초/Selected"));
        }

        [Fact]
        public void AShapeMustBeChosen()
        {
            var g = Filled(new Game("SongpyeonMaking"), 1, 2, 3).Do("click 멥쌀가루", "click 물", "click Step2NextButton", "click Step3NextButton");
            Assert.Equal("송편 모양을 선택해 주세요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Shapes/2");
            // The chosen shape's animator gets the Selected trigger while the others get Idle, and
            // shape 2 shows 꽃 in the step-three pot and again in step four.
            Assert.Contains("Selected", g.Get<Animator>("Shapes/2").triggers);
            Assert.Contains("Idle", g.Get<Animator>("Shapes/0").triggers);
            Assert.True(g.Active("Step3/Pot/꽃"));
            Assert.False(g.Active("Step3/Pot/반달"));
            g.Do("click Step3NextButton");
            Assert.True(g.Active("Step4/Pot/꽃"));
            Assert.False(g.Active("Step4/Pot/조개"));
        }

        [Fact]
        public void TheBestSongpyeonIsSteamedJustRight()
        {
            // Five seconds of steaming should bring the slider to 0.75, checked to one decimal
            // place. Stopping there scores 100, and shape 1 gives the 조개 image.
            var g = Shaped(Filled(new Game("SongpyeonMaking"), 1, 3, 8), "멥쌀가루", "물", 1).Do("wait 5");
            Assert.Equal(0.75f, g.Get<Slider>("SteamSlider").value, 1);
            g.Do("click StopButton");
            Assert.Equal("100", g.Text("Text_FinalScore"));
            Assert.Equal("최고의 송편이에요!", g.Text("Text_FinalMessage"));
            Assert.Equal("songpyeon_조개", g.Get<Image>("FinalImage").sprite.name);
        }

        [Fact]
        public void ManualAndRestart()
        {
            var g = new Game("SongpyeonMaking").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));
            // Reuses the game that opened and closed the manual, so restart is checked after both.
            Shaped(Filled(g, 1, 2, 3), "멥쌀가루", "물", 0).Do("click StopButton", "click RestartButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }
    }
}
