/*
 * Plays the Samgyetang cooking game. The chicken is prepared in four sub-steps (Wash, CutWing,
 * CutNeck, Stuff), each taking 0.4 seconds. Then three ingredients are picked, the pot boils on a
 * CookingSlider until stopped, and a bowl is chosen. The result scores the ingredients and the
 * boiling time and shows them in the chosen bowl. Prepared and Cooked chain these steps so later
 * tests start from a known stage.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class SamgyetangTests
    {
        /// <summary>
        /// Each 0.4-second wait lets the sub-step's animation finish before the next button is
        /// clicked, so each click is accepted.
        /// </summary>
        static Game Prepared(Game g) =>
            g.Do("click StartButton", "click Wash", "wait 0.4", "click CutWing", "wait 0.4", "click CutNeck", "wait 0.4", "click Stuff", "wait 0.4",
                "click Step1NextButton");

        /// <summary>
        /// Clicks the ingredient numbers, starts the boil, waits the given seconds and stops it.
        /// </summary>
        static Game Cooked(Game g, float seconds, params int[] ingredients)
        {
            foreach (int i in ingredients) g.Do($"click Ingredient{i}");
            return g.Do("click Step2NextButton", $"wait {seconds}", "click StopButton");
        }

        [Fact]
        public void TheChickenIsPreparedSubStepBySubStep()
        {
            // Clicking CutWing before Wash fires no trigger, so the sub-steps must follow their
            // order.
            var g = new Game("Samgyetang").Do("click StartButton", "click CutWing");
            Assert.Empty(g.Get<Animator>("Chicken").triggers);
            g.Do("click Wash");
            // The button turns non-interactable during its 0.4-second animation, then hides, and
            // the next sub-step's group appears.
            Assert.False(g.Get<Button>("Wash").interactable);
            g.Do("wait 0.4");
            Assert.False(g.Active("Wash"));
            Assert.True(g.Active("Pre2"));
            // The second CutWing click adds no trigger, leaving just Wash and CutWing.
            g.Do("click CutWing", "wait 0.4", "click CutWing", "wait 0.4");
            Assert.Equal(new[] { "Wash", "CutWing" }, g.Get<Animator>("Chicken").triggers);
            Assert.True(g.Active("CutNeck"));
            Assert.False(g.Active("Step1NextButton"));
            // The next button appears only after all four sub-steps. The Stuff button stays active
            // after its step.
            g.Do("click CutNeck", "wait 0.4", "click Stuff", "wait 0.4");
            Assert.True(g.Active("Step1NextButton"));
            Assert.True(g.Active("Stuff"));
            g.Do("click Step1NextButton");
            Assert.True(g.Active("Step2"));
        }

        [Fact]
        public void ThreeIngredientsGoIntoThePot()
        {
            // Two picks make the next button ask for three, and the pot shows only the picked
            // ingredients.
            var g = Prepared(new Game("Samgyetang")).Do("click Ingredient1", "click Ingredient2", "click Step2NextButton");
            Assert.Equal("재료를 3개 선택해 주세요.", g.Text("AlertText"));
            Assert.True(g.Active("PotIngredients/마늘"));
            Assert.False(g.Active("PotIngredients/대추"));
            g.Do("click AlertCloseButton", "click Step2ClearButton");
            Assert.False(g.Active("PotIngredients/인삼"));
            // After clearing, four picks keep three, and Picked3 shows the third pick's
            // "_selected" texture.
            g.Do("click Ingredient4", "click Ingredient5", "click Ingredient6", "click Ingredient7");
            Assert.Equal("밤_selected", g.Get<RawImage>("Picked3").texture.name);
            g.Do("click Step2NextButton");
            Assert.True(g.Active("Step3"));
        }

        [Fact]
        public void TheSettingSetsHowFastTheSoupBoils()
        {
            // cooking_duration=4 makes 2 seconds of boiling reach about 0.75.
            using (Game.Data("StreamingAssets/Samgyetang/setting.txt", "cooking_duration=4\n"))
            {
                var g = Prepared(new Game("Samgyetang")).Do("click Ingredient1", "click Ingredient2", "click Ingredient3", "click Step2NextButton", "wait 2");
                Assert.Equal(0.75f, g.Get<Slider>("CookingSlider").value, 1);
                Assert.True(g.Active("Step3/Pot"));
                Assert.False(g.Active("ChocolatePot"));
                g.Do("click StopButton");
                Assert.True(g.Active("Step4"));
            }
        }

        [Fact]
        public void AWellMadeSamgyetangInTheChosenBowl()
        {
            // Ingredients 1, 2 and 3 boiled 6 seconds score 100. Without a bowl the next button
            // raises the alert. Bowls/3 is 0-based and shows FinalBowl4, and the ingredient group
            // moves to (0, 113).
            var g = Cooked(Prepared(new Game("Samgyetang")), 6, 1, 2, 3).Do("click Step4NextButton");
            Assert.Equal("삼계탕 담을 그릇을 선택해주세요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Bowls/3", "click Step4NextButton");
            Assert.Equal("100", g.Text("Text_FinalScore"));
            Assert.Equal("최고의 삼계탕이에요!", g.Text("Text_FinalMessage"));
            Assert.True(g.Active("FinalBowl4"));
            Assert.False(g.Active("FinalBowl1"));
            Assert.False(g.Active("FinalBowl4/ChocolateSoup"));
            Assert.Equal(new Vector2(0, 113), g.Pos("BowlIngredients"));
            Assert.True(g.Active("BowlIngredients/찹쌀"));
        }

        [Fact]
        public void AChocolateSoupBoiledTooLong()
        {
            // Ingredient 8 switches to the chocolate pot. Boiling 9 seconds counts as too long,
            // giving 50, and the message combines both faults.
            var g = Prepared(new Game("Samgyetang")).Do("click Ingredient8", "click Ingredient6", "click Ingredient7", "click Step2NextButton", "wait 9");
            Assert.True(g.Active("ChocolatePot"));
            Assert.False(g.Active("Step3/Pot"));
            g.Do("click StopButton", "click Bowls/0", "click Step4NextButton");
            Assert.Equal("50", g.Text("Text_FinalScore"));
            Assert.Equal("재료가 이상하고, \n너무 오래 익힌 것 같아요.", g.Text("Text_FinalMessage"));
            Assert.True(g.Active("FinalBowl1/ChocolateSoup"));
            // With Bowls/0 the ingredient group stays at the origin.
            Assert.Equal(Vector2.zero, g.Pos("BowlIngredients"));
        }

        [Fact]
        public void ManualAndRestart()
        {
            var g = new Game("Samgyetang").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));
            // Boiling for 1 second still reaches the result, and Restart returns to Intro.
            g = Cooked(Prepared(g), 1, 1, 2, 3).Do("click Bowls/1", "click Step4NextButton", "click RestartButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }
    }
}
