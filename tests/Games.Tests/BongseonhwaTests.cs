/*
 * Walks the Bongseonhwa game through its steps with clicks and drags: picking three flowers and
 * three leaves, choosing a powder, painting five nails with the Bowl, wrapping them with
 * OnionSkin, and reaching the result, plus the manual and restart. Picked, Painted and Wrapped
 * each advance one stage and return the same Game, so they chain only in that order.
 */
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class BongseonhwaTests
    {
        /// <summary>
        /// Pink, Cherry and Purple, plus three leaves, fill the exact three-and-three selection
        /// that Step1NextButton accepts.
        /// </summary>
        static Game Picked(Game g) =>
            g.Do("click StartButton", "click Pink", "click Cherry", "click Purple", "click Leaf1", "click Leaf2", "click Leaf3", "click Step1NextButton");

        static Game Painted(Game g, int powder)
        {
            // Powders/{powder} selects a powder by its child index. Each drag onto NailN paints
            // one nail, and the 1.1-second wait after the fifth lets the step advance.
            g.Do($"click Powders/{powder}", "click Step2NextButton");
            for (int i = 1; i <= 5; i++) g.Do($"drag Bowl Nail{i}");
            return g.Do("wait 1.1");
        }

        static Game Wrapped(Game g)
        {
            // The same 1.1-second wait after the fifth wrap lets the game move on to the result.
            for (int i = 1; i <= 5; i++) g.Do($"drag OnionSkin WrapNail{i}");
            return g.Do("wait 1.1");
        }

        [Fact]
        public void ThreeFlowersAndThreeLeavesArePicked()
        {
            // Pink is clicked twice and only one leaf is picked, so the selection is short and
            // Next raises the alert; PickedFlower2 stays empty, so the repeated click adds no
            // second flower.
            var g = new Game("Bongseonhwa").Do("click StartButton", "click Pink", "click Pink", "click Leaf1", "click Step1NextButton");
            Assert.Equal("꽃과 잎을 각각 세 개씩 선택해 주세요.", g.Text("AlertText"));
            Assert.False(g.Active("PickedFlower2/Selected"));
            g.Do("click AlertCloseButton", "click Cherry", "click Purple", "click Pink2", "click Leaf2", "click Leaf3", "click Leaf4");
            // Pink stayed picked, so Cherry and Purple fill slots two and three. The fourth picks,
            // Pink2 and Leaf4, are left out, yet the Pink2 button remains clickable.
            Assert.Equal("Purple_icon", g.Get<Image>("PickedFlower3/Selected").sprite.name);
            Assert.Equal("Leaf3_icon", g.Get<Image>("PickedLeaf3/Selected").sprite.name);
            Assert.True(g.Get<Button>("Pink2").interactable);
            g.Do("click Step1NextButton");
            Assert.True(g.Active("Step2"));
        }

        [Fact]
        public void APowderMustBeChosen()
        {
            // Next without a powder raises the alert. Once a powder is chosen, Next goes straight
            // to Step4.
            var g = Picked(new Game("Bongseonhwa")).Do("click Step2NextButton");
            Assert.Equal("가루를 선택해 주세요.", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Powders/1");
            Assert.True(g.Active("Powders/1/Mask/Selected"));
            g.Do("click Step2NextButton");
            Assert.True(g.Active("Step4"));
        }

        [Fact]
        public void TheBowlPaintsEachNailOnce()
        {
            // Two drags onto Nail2 and one drag to an empty point leave exactly one painted nail,
            // which is read from the private _paintedNailCount field through Game.Field.
            var g = Picked(new Game("Bongseonhwa")).Do("click Powders/0", "click Step2NextButton", "drag Bowl Nail2", "drag Bowl Nail2", "drag Bowl 0 -400");
            Assert.True(g.Active("Nail2/Active"));
            Assert.False(g.Active("Nail1/Active"));
            Assert.Equal(1, Game.Field<int>(g.Get<BongseonhwaGame.GameStep_4>("Step4"), "_paintedNailCount"));
            foreach (int i in new[] { 1, 3, 4 }) g.Do($"drag Bowl Nail{i}");
            g.Do("wait 1.1");
            // Four painted nails keep the game in Step4. The fifth nail moves it to Step5, where
            // no nail is wrapped yet.
            Assert.True(g.Active("Step4"));
            g.Do("drag Bowl Nail5", "wait 1.1");
            Assert.True(g.Active("Step5"));
            Assert.False(g.Active("WrapNail1/Active"));
        }

        [Fact]
        public void WrappedNailsShowTheResultOfTheBongseonhwaPowder()
        {
            // A single wrapped nail shows as active but does not end Step5.
            var g = Painted(Picked(new Game("Bongseonhwa")), 0).Do("drag OnionSkin WrapNail1", "wait 1.1");
            Assert.True(g.Active("WrapNail1/Active"));
            Assert.True(g.Active("Step5"));
            g = Wrapped(g);
            Assert.True(g.Active("Result"));
            Assert.Equal("너무 예뻐요!", g.Text("FinalMessage1"));
            Assert.Equal("저도 손톱에 봉선화를\n물들이고 싶어요!", g.Text("FinalMessage2"));
        }

        [Fact]
        public void ManualAndRestart()
        {
            var g = new Game("Bongseonhwa").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));
            // Wrapped returns the same game object, so the restart can be checked on g.
            Wrapped(Painted(Picked(g), 1)).Do("click RestartButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }
    }
}
