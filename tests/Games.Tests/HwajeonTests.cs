using System.Linq;
using HwajeonGame;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    /// <summary>
    /// Tests of the Hwajeon game. The helpers below each finish one step, so a test can start at
    /// any later step.
    /// </summary>
    public class HwajeonTests
    {
        static Game Step1(Game g, params string[] flowers)
        {
            foreach (string f in flowers) g.Do("click " + f);
            return g.Do("click Step1NextButton");
        }

        static Game Step2(Game g)
        {
            // Step 2 needs exactly 30 mortar hits; 1.1 s lets the game move to Step 3.
            for (int i = 0; i < 30; i++) g.Do("click MortarButton");
            return g.Do("wait 1.1");
        }

        /// <summary>
        /// Seasoning goes in before water. 2.1 s covers showing the dough and moving to Step 4.
        /// </summary>
        static Game Step3(Game g, string seasoning) => g.Do($"click {seasoning}Button", "click WaterButton", "wait 2.1");

        static Game Step4(Game g) => g.Do("drag Flower1 Place1", "drag Flower2 Place2", "drag Flower3 Place3", "wait 1.1");

        /// <summary>
        /// Plays Steps 1–4 with the given seasoning and flowers and leaves the game on Step 5,
        /// frying.
        /// </summary>
        static Game Upto5(string seasoning, params string[] flowers) =>
            Step4(Step3(Step2(Step1(new Game("Hwajeon").Do("click StartButton"), flowers)), seasoning));

        [Fact]
        public void ThreeFlowersArePicked()
        {
            // With only one flower picked, Next shows the alert instead of moving on.
            var g = new Game("Hwajeon").Do("click StartButton", "click Gukhwa_1", "click Step1NextButton");
            Assert.Equal("꽃을 세 개 따주세요.", g.Text("AlertText"));
            Assert.Equal("flower_gukhwa_1", g.Get<Image>("Picked1/Selected").sprite.name);
            Assert.False(g.Get<Button>("Gukhwa_1").interactable);
            // After three picks a fourth click is not taken: Jindallae_1 stays clickable. Slots
            // fill in click order, so the withered flower is in slot 2.
            g.Do("click AlertCloseButton", "click Jindallae_Withered", "click Gukhwa_3", "click Jindallae_1");
            Assert.True(g.Get<Button>("Jindallae_1").interactable);
            Assert.Equal("flower_gukhwa_3", g.Get<Image>("Picked3/Selected").sprite.name);
            g.Do("click Step1NextButton");
            Assert.True(g.Active("Step2"));
        }

        [Fact]
        public void ThirtyHitsOfTheMortar()
        {
            var g = Step1(new Game("Hwajeon").Do("click StartButton"), "Gukhwa_1", "Gukhwa_2", "Gukhwa_3");
            for (int i = 0; i < 29; i++) g.Do("click MortarButton");
            Assert.Equal("29", g.Text("HitCountText"));
            g.Do("click MortarButton", "wait 1.1");
            Assert.True(g.Active("Step3"));
        }

        [Fact]
        public void SeasoningsThenWaterOrMilkMakeTheDough()
        {
            var g = Step2(Step1(new Game("Hwajeon").Do("click StartButton"), "Gukhwa_1", "Gukhwa_2", "Gukhwa_3"));
            // Water is clicked before any seasoning, and Milk after Water. The asserts below fix
            // the outcome: all three seasonings, water but not milk, and a cinnamon dough.
            g.Do("click WaterButton", "click CinnamonButton", "click SugarButton", "click SaltButton", "click WaterButton",
                "click MilkButton", "wait 1.6");
            Assert.Equal("dough_cinnamon", g.Get<Image>("DoughResult").sprite.name);
            var step3 = g.Get<GameStep_3>("Step3");
            Assert.True(step3.HasSelectedCinnamon && step3.HasSelectedSugar && step3.HasSelectedSalt);
            Assert.True(step3.HasSelectedWater && !step3.HasSelectedMilk);
            Assert.Equal(30, step3.GetScore());
            // The dough shows at 1.6 s and Step 4 follows by 2.1 s, matching the wait in Step3.
            g.Do("wait 0.5");
            Assert.True(g.Active("Step4"));
        }

        [Fact]
        public void ThePickedFlowersGoOntoTheCake()
        {
            // Flower1–3 on the tray show the picked flowers in pick order.
            var g = Step3(Step2(Step1(new Game("Hwajeon").Do("click StartButton"), "Gukhwa_2", "Jindallae_3", "Gukhwa_Withered")), "Salt");
            Assert.Equal("flower_jindallae_3", g.Get<Image>("Flower2").sprite.name);
            // A drop away from any place sends the flower back to the tray.
            g.Do("drag Flower1 300 900");
            Assert.Equal("FlowerTray", g.Obj("Flower1").transform.parent.name);
            // Place2 already holds Flower1, so Flower2 dropped there goes back to the tray.
            g.Do("drag Flower1 Place2", "drag Flower2 Place2");
            Assert.Equal("Place2", g.Obj("Flower1").transform.parent.name);
            Assert.Equal("FlowerTray", g.Obj("Flower2").transform.parent.name);
            g.Do("drag Flower2 Place1", "drag Flower3 Place3", "wait 1.1");
            Assert.True(g.Active("Step5"));
            // Pan flowers follow the places, not the pick order: Flower2 sits on Place1.
            Assert.Equal("flower_jindallae_3", g.Get<Image>("PanFlower1").sprite.name);
        }

        [Fact]
        public void FryingAndTheResultOfTheComboTable()
        {
            var g = Upto5("Sugar", "Gukhwa_1", "Gukhwa_2", "Jindallae_1");
            g.Do("wait 3");
            float gauge = g.Get<Slider>("CookingSlider").value;
            // After 3 s the gauge is 0.4–0.5, about 0.15 per second. Stopping at 6.2 s gives the
            // best result.
            Assert.InRange(gauge, 0.4f, 0.5f);
            g.Do("wait 3.2", "click StopButton");
            Assert.True(g.Active("Result"));
            Assert.Equal("100", g.Text("FinalScore"));
            Assert.Equal("꽃이 예쁘고,\n맛이 달콤한\n최고의 전이에요!", g.Text("FinalMessage"));
            Assert.Equal("hwajeon_good", g.Get<Image>("FinalImage").sprite.name);
            Assert.Equal("flower_jindallae_1", g.Get<Image>("CakeFlower3").sprite.name);

            // Withered flowers and 11 s of frying. The result does not appear on its own; it waits
            // for Stop.
            g = Upto5("Salt", "Gukhwa_Withered", "Jindallae_Withered", "Jindallae_1").Do("wait 11");
            Assert.False(g.Active("Result"));
            g.Do("click StopButton");
            Assert.Equal("50", g.Text("FinalScore"));
            Assert.Equal("꽃이 너무 시들시들하고,\n전을 너무 오래 익혔어요.", g.Text("FinalMessage"));
            Assert.Equal("hwajeon_burnt", g.Get<Image>("FinalImage").sprite.name);
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void ManualAndRestart()
        {
            var g = new Game("Hwajeon").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));
            g = Upto5("Sugar", "Gukhwa_1", "Gukhwa_2", "Gukhwa_3").Do("click StopButton", "click RestartButton");
            Assert.True(g.Active("Intro"));
            g.Do("click StartButton");
            Assert.True(g.Active("Step1"));
            // Restart clears the picks, so flowers are clickable again.
            Assert.True(g.Get<Button>("Gukhwa_1").interactable);
        }
    }
}
