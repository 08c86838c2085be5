/*
 * Scripts the Naengmyeon cooking game through clicks and waits on one Game instance, then checks
 * alerts, gauge values, animator triggers, sprite names and the final score. Soup and Boiled chain
 * the early steps: picking three soup ingredients, stopping the soup boil, then choosing a noodle
 * and stopping the noodle boil. Each later test builds on those helpers, so the order of clicks
 * matters: a step's controls are only reached after the previous step's next button is accepted
 * and its transition wait has passed.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class NaengmyeonTests
    {
        /// <summary>
        /// Starts the game, clicks the given ingredient numbers in order, then presses Step1's next
        /// button. The step keeps three picks, so a fourth pick is not added, and fewer than three
        /// raises the alert instead of moving on.
        /// </summary>
        static Game Soup(Game g, params int[] ingredients)
        {
            g.Do("click StartButton");
            foreach (int i in ingredients) g.Do($"click Ingredient{i}");
            return g.Do("click Step1NextButton");
        }

        /// <summary>
        /// The 1.6-second wait after stopping the soup covers the transition to Step3:
        /// TheSoupBoilsUntilStopped sees SoupDone at 1 second and Step3 at 1.6. The noodle argument
        /// is the 0-based child index under NoodleButtons.
        /// </summary>
        static Game Boiled(Game g, float soupSeconds, int noodle, float noodleSeconds) =>
            g.Do($"wait {soupSeconds}", "click Step2StopButton", "wait 1.6", $"click NoodleButtons/{noodle}", "click Step3NextButton",
                $"wait {noodleSeconds}", "click Step3_2StopButton");

        /// <summary>
        /// The slider value is the cooking progress the tests compare. The comparisons are rounded
        /// to one decimal place.
        /// </summary>
        static float Gauge(Game g, string slider) => g.Get<Slider>(slider).value;

        [Fact]
        public void SoupIngredientsFillTheSlotsOnceEach()
        {
            // Clicking Ingredient1 a second time raises the duplicate alert instead of filling
            // another slot.
            var g = new Game("Naengmyeon").Do("click StartButton", "click Ingredient1", "click Ingredient1");
            Assert.Equal("이미 선택한 재료예요.", g.Text("AlertText"));
            // Only two distinct ingredients are picked at this point, so the next button raises
            // the alert asking for three.
            g.Do("click AlertCloseButton", "click Ingredient8", "click Step1NextButton");
            Assert.Equal("재료를 3개 선택해 주세요.", g.Text("AlertText"));
            Assert.True(g.Active("Ingredient8/Mask/Selected"));
            Assert.False(g.Active("Ingredient1/Mask/Selected"));
            // The clear button empties the picked slots, so the four clicks below start from none.
            g.Do("click AlertCloseButton", "click Step1ClearButton");
            Assert.False(g.Active("Picked1"));
            // After four picks only three are kept: Picked3 shows the third pick's texture, and
            // cookedIngredients holds 3.
            g.Do("click Ingredient2", "click Ingredient3", "click Ingredient4", "click Ingredient5");
            Assert.Equal("다시마", g.Get<RawImage>("Picked3").texture.name);
            Assert.Equal(3, g.Get<NaengmyeonGame.GameStep_1>("Step1").cookedIngredients.Count);
            g.Do("click Step1NextButton");
            Assert.True(g.Active("Step2"));
        }

        [Fact]
        public void TheSoupBoilsUntilStopped()
        {
            // With the default setting the gauge rises about 0.15 per second, giving 0.3 at 2
            // seconds. Ingredient 8 among the picks fires the pot's chocolate trigger.
            var g = Soup(new Game("Naengmyeon"), 8, 1, 2).Do("wait 2");
            Assert.Equal(0.3f, Gauge(g, "SoupSlider"), 1);
            Assert.Contains("chocolate", g.Get<Animator>("Step2/Pot").triggers);
            g.Do("click Step2StopButton", "wait 1");
            Assert.True(g.Active("SoupDone"));
            // The gauge is read after the stop so the test can check that it stays frozen through
            // the move to Step3.
            float stopped = Gauge(g, "SoupSlider");
            g.Do("wait 0.6");
            Assert.True(g.Active("Step3"));
            Assert.Equal(stopped, Gauge(g, "SoupSlider"));
        }

        [Fact]
        public void ANoodleIsChosenAndBoiled()
        {
            // Pressing Step3's next button before choosing a noodle raises the alert instead of
            // starting the noodle boil.
            var g = Soup(new Game("Naengmyeon"), 1, 2, 3).Do("wait 1", "click Step2StopButton", "wait 1.6", "click Step3NextButton");
            Assert.Equal("냉면 면 종류를 선택해 주세요.", g.Text("AlertText"));
            // The trigger name carries the chosen index (noodle2 for NoodleButtons/2). Four
            // seconds reach about 0.6, the same 0.15 per second as the soup.
            g.Do("click AlertCloseButton", "click NoodleButtons/2", "click Step3NextButton", "wait 4");
            Assert.True(g.Active("Step3_2"));
            Assert.Contains("noodle2", g.Get<Animator>("Step3_2/Pot").triggers);
            Assert.Equal(0.6f, Gauge(g, "NoodleSlider"), 1);
            g.Do("click Step3_2StopButton");
            Assert.True(g.Active("Step4"));
        }

        [Fact]
        public void TheClassicNaengmyeonScoresFull()
        {
            // Soup 1, 2, 3 boiled 8 seconds and noodle 1 boiled 6 seconds is the recipe that
            // scores 100 together with toppings 1 and 4. Clicking the same topping twice raises
            // the duplicate alert.
            var g = Boiled(Soup(new Game("Naengmyeon"), 1, 2, 3), 8, 1, 6).Do("click Topping1", "click Topping1");
            Assert.Equal("이미 선택한 고명이예요.", g.Text("AlertText"));
            // With only one topping picked, the finish button asks for two.
            g.Do("click AlertCloseButton", "click FinishButton");
            Assert.Equal("고명을 2개 선택해 주세요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Topping4", "click FinishButton");
            Assert.True(g.Active("Result"));
            Assert.Equal("100", g.Text("ScoreText"));
            Assert.Equal("완벽한 냉면이에요!", g.Text("MessageText"));
            // The pair sprite's name is the two chosen toppings' names joined by an underscore.
            Assert.Equal("삶은 고기_삶은 달걀", g.Get<Image>("ToppingPair").sprite.name);
            Assert.Equal("soup_bottom_plain", g.Get<Image>("SoupBottom").sprite.name);
            Assert.Equal("전분면_bg", g.Get<Image>("NoodleBg").sprite.name);
            Assert.False(g.Active("SoupBottom/Icecream"));
        }

        [Fact]
        public void ASweetSoupAndOddToppingsScoreLow()
        {
            // Ingredients 9, 10 and 6, a 1-second soup, noodle 0 and a 9-second noodle boil, plus
            // toppings 6 and 5, score 30. The message then strings together a clause for the soup
            // ingredients, the boiling and the toppings.
            var g = Boiled(Soup(new Game("Naengmyeon"), 9, 10, 6), 1, 0, 9).Do("click Topping6", "click Topping5", "click FinishButton");
            Assert.Equal("30", g.Text("ScoreText"));
            Assert.Equal("국물 재료가 이상하고,\n면과 국물을 잘못\n끓인 것 같아요.\n고명도 이상해요.", g.Text("MessageText"));
            Assert.Equal("사탕_오이", g.Get<Image>("ToppingPair").sprite.name);
            Assert.Equal("soup_upper_strawberry", g.Get<Image>("SoupUpper").sprite.name);
            Assert.True(g.Active("SoupBottom/Icecream"));
            Assert.Equal("메밀면_bg", g.Get<Image>("NoodleBg").sprite.name);
        }

        [Fact]
        public void TheSettingSetsTheBoilingSpeedAndRestartReturnsToTheIntro()
        {
            // The setting text opens with a '#' line, so the test also expects the keys after such
            // a line to be read. cooking_duration=2 speeds the gauge from about 0.15 to about 0.75
            // per second.
            using (Game.Data("Resources/Naengmyeon/setting.txt", "# fast\ncooking_duration=2\ncook_shake_count=30\n"))
            {
                var g = new Game("Naengmyeon").Do("click ManualButton");
                Assert.True(g.Active("Manual"));
                g.Do("click ManualCloseButton");
                Assert.False(g.Active("Manual"));
                Soup(g, 1, 2, 3).Do("wait 1");
                Assert.Equal(0.75f, Gauge(g, "SoupSlider"), 1);
                // The noodle gauge follows the same setting: 1 second gives about 0.75.
                g.Do("wait 1.2", "click Step2StopButton", "wait 1.6", "click NoodleButtons/0", "click Step3NextButton", "wait 1");
                Assert.Equal(0.75f, Gauge(g, "NoodleSlider"), 1);
                g.Do("click Step3_2StopButton", "click Topping1", "click Topping2", "click FinishButton");
                // Restart from the result screen returns to Intro and hides Result.
                g.Do("click RestartButton");
                Assert.True(g.Active("Intro"));
                Assert.False(g.Active("Result"));
            }
        }
    }
}
