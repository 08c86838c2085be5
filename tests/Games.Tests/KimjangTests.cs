/*
 * These tests drive the Kimjang scene through text commands passed to the Game harness and play
 * its five steps in order: thirty cuts, salt cups into the pot, five cabbage pieces into the bowl,
 * four ingredients, then five seasoning drags ending on a result message. Step1 to Step5 each
 * finish one step and hand back the Game for the next, and Round chains them from the start
 * button. The cups count passed through Step2 and Round is the one input the final-message
 * assertions vary. Other tests cover the settings read on the WebGL player, alerts for refused
 * input, and restart.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class KimjangTests
    {
        /// <summary>
        /// Thirty clicks use up the cut counter; the 1.1-second wait is what lets the scene switch
        /// to step 2.
        /// </summary>
        static Game Step1(Game g)
        {
            for (int i = 0; i < 30; i++) g.Do("click CutButton");
            return g.Do("wait 1.1");
        }

        /// <summary>
        /// Drags cups 1 to cups into the pot, so cups must be at least 1 or the next button raises
        /// the "at least one cup" alert instead of advancing.
        /// </summary>
        static Game Step2(Game g, int cups)
        {
            for (int i = 1; i <= cups; i++) g.Do($"drag SaltCup{i} Pot");
            return g.Do("click Step2NextButton");
        }

        /// <summary>
        /// Five pieces fill all five bowl slots; the 1.6-second wait covers the delay before Step4
        /// turns active.
        /// </summary>
        static Game Step3(Game g)
        {
            for (int i = 1; i <= 5; i++) g.Do($"drag Piece{i} Bowl");
            return g.Do("wait 1.6");
        }

        /// <summary>
        /// Picks the same shape of set the ingredient test sees accepted (Ingredient1 plus three
        /// others), so the next button goes on to Step5 rather than raising an alert.
        /// </summary>
        static Game Step4(Game g) => g.Do("click Ingredient1", "click Ingredient2", "click Ingredient6", "click Ingredient7", "click Step4NextButton");

        /// <summary>
        /// Each drag fills one seasoning slot; after the fifth, the 1.1-second wait brings up the
        /// result.
        /// </summary>
        static Game Step5(Game g)
        {
            for (int i = 0; i < 5; i++) g.Do("drag SeasoningTub SaltedCabbage");
            return g.Do("wait 1.1");
        }

        /// <summary>
        /// The order matters: each step's objects only become active after the previous step's wait
        /// or next-button click.
        /// </summary>
        static Game Round(Game g, int cups) => Step5(Step4(Step3(Step2(Step1(g.Do("click StartButton")), cups))));

        [Fact]
        public void TheWebPlayerReadsTheSettingsOverAWebRequest()
        {
            // Game.Data supplies the settings file for the using block, and the WebGLPlayer run
            // gets 0.1 seconds before the manager's fields are read.
            using (Game.Data("StreamingAssets/Kimjang/setting.txt", "cooking_duration=7\ncook_shake_count=5\n"))
            {
                var manager = new Game("Kimjang", "WebGLPlayer").Do("wait 0.1").Get<Kimjang.KimjangGameManager>("KimjangGameManager");
                Assert.Equal(7, manager.cooking_duration);
                Assert.Equal(5, manager.cook_shake_count);
            }
        }

        [Fact]
        public void ThirtyCutsLeadToTheSaltStep()
        {
            var g = new Game("Kimjang").Do("click StartButton", "click CutButton");
            // After one cut the counter shows two digits ("01") and 29 remain.
            Assert.Equal("01", g.Text("CutCountText"));
            Assert.Equal("29회", g.Text("RemainingCutText"));
            for (int i = 1; i < 30; i++) g.Do("click CutButton");
            Assert.Equal("30", g.Text("CutCountText"));
            Assert.Equal("0회", g.Text("RemainingCutText"));
            // At 30 the cut button is disabled, so extra clicks cannot push the count past 30.
            Assert.False(g.Get<Button>("CutButton").interactable);
            g.Do("wait 1.1");
            Assert.True(g.Active("Step2"));
            Assert.False(g.Active("Step1"));
        }

        [Fact]
        public void SaltCupsGoIntoThePotOnceEach()
        {
            var g = Step1(new Game("Kimjang").Do("click StartButton")).Do("click Step2NextButton");
            Assert.True(g.Active("AlertPanel"));
            Assert.Equal("소금을 한 컵 이상 넣어 주세요.", g.Text("AlertText"));
            // SaltCup2 dropped twice still counts once, and SaltCup3 dropped at screen point (900,
            // 100), off the pot, keeps its full sprite, so the count is 1.
            g.Do("click AlertCloseButton", "drag SaltCup2 Pot", "drag SaltCup2 Pot", "drag SaltCup3 900 100");
            Assert.Equal(1, g.Get<KimjangGame.GameStep_2>("Step2").GetSelectedSaltCount());
            Assert.Equal("salt_cup_empty", g.Get<Image>("SaltCup2").sprite.name);
            Assert.Equal("salt_cup", g.Get<Image>("SaltCup3").sprite.name);
            g.Do("click Step2NextButton");
            Assert.True(g.Active("Step3"));
        }

        [Fact]
        public void FiveCabbagePiecesFillTheBowl()
        {
            var g = Step2(Step1(new Game("Kimjang").Do("click StartButton")), 3);
            // A piece dropped away from the bowl goes back under its CabbagePieces parent.
            g.Do("drag Piece1 100 100");
            Assert.Equal("CabbagePieces", g.Obj("Piece1").transform.parent.name);
            for (int i = 1; i <= 5; i++) g.Do($"drag Piece{i} Bowl");
            Assert.All(Enumerable.Range(1, 5), i => Assert.True(g.Active("BowlCabbage" + i)));
            g.Do("wait 1.6");
            Assert.True(g.Active("Step4"));
        }

        [Fact]
        public void FourIngredientsTwoPerRowWithRedPepper()
        {
            var g = Step3(Step2(Step1(new Game("Kimjang").Do("click StartButton")), 3));
            g.Do("click Step4NextButton");
            Assert.Equal("재료를 4개 선택해 주세요.", g.Text("AlertText"));
            // A second click on an already picked ingredient raises the "already selected" alert
            // and leaves it marked.
            g.Do("click AlertCloseButton", "click Ingredient2", "click Ingredient2");
            Assert.Equal("이미 선택한 재료예요.", g.Text("AlertText"));
            Assert.True(g.Active("Ingredient2/Mask/Selected"));
            // Then one top-row pick too many, then one pick past four, each gives its alert; the
            // four kept lack the red pepper, so Next is refused until the clear button resets the
            // picks.
            g.Do("click AlertCloseButton", "click Ingredient3", "click Ingredient4");
            Assert.Equal("윗줄 재료가 모두 선택되었어요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Ingredient6", "click Ingredient7", "click Ingredient8");
            Assert.Equal("재료를 모두 선택했어요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Step4NextButton");
            Assert.Equal("고춧가루는 무조건 선택해야 해요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Step4ClearButton", "click Ingredient1", "click Ingredient2", "click Ingredient6", "click Ingredient9");
            Assert.Equal("고춧가루", g.Get<RawImage>("Picked1").texture.name.Replace("_selected", ""));
            g.Do("click Step4NextButton");
            Assert.True(g.Active("Step5"));
        }

        [Fact]
        public void FiveSeasoningDropsEndInTheResultThatFollowsTheSalt()
        {
            // With 2 cups the result is the "a bit bland" message; the two Rounds below give the
            // perfect message for 3 cups and the "a bit salty" one for 4.
            var g = Step4(Step3(Step2(Step1(new Game("Kimjang").Do("click StartButton")), 2)));
            for (int i = 1; i <= 4; i++) g.Do("drag SeasoningTub SaltedCabbage");
            // Four drags fill slots 1 to 4 only, so the fifth slot is still empty before Step5.
            Assert.True(g.Active("SeasonSlot4/Seasoned") && !g.Active("SeasonSlot5/Seasoned"));
            Step5(g);
            Assert.True(g.Active("Result"));
            Assert.Equal("조금 싱겁지만,\n맛있는 김치예요!", g.Text("FinalMessage"));

            Assert.Equal("완벽하게 맛있는\n김치예요!", Round(new Game("Kimjang"), 3).Text("FinalMessage"));
            Assert.Equal("조금 짜지만,\n맛있는 김치예요", Round(new Game("Kimjang"), 4).Text("FinalMessage"));
        }

        [Fact]
        public void TheManualAndASecondRoundPlayedThrough()
        {
            var g = new Game("Kimjang").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));
            // Round returns the same Game, so the restart click and the second round act on g; 5
            // cups gives the same salty message as 4.
            Round(g, 3).Do("click RestartButton");
            Assert.True(g.Active("Intro"));
            Round(g, 5);
            Assert.True(g.Active("Result"));
            Assert.Equal("조금 짜지만,\n맛있는 김치예요", g.Text("FinalMessage"));
            Assert.Empty(g.Player.Errors);
        }
    }
}
