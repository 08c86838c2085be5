using System.IO;
using System.Linq;
using Jangbogi;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class JangbogiTests
    {
        /// <summary>
        /// The order here must match the shop carousel. An index in this array is the shop index
        /// Buy moves to.
        /// </summary>
        static readonly string[][] Shops =
        {
            new[] { "pork_ribs", "beef", "chicken" }, new[] { "radish", "carrot", "green_onion" },
            new[] { "apple", "pear", "persimmon" }, new[] { "mackerel", "squid", "anchovy" },
        };

        static JangbogiMissionConfig Mission(Game g) => g.Get<JangbogiGameManager>("JangbogiGameManager").CurrentMission;
        static int Shop(Game g) => g.Get<JangbogiShopCarousel>("Shops").CurrentShopIndex;

        // Goes to the ingredient's shop with Prev / Next and drags it into the basket.
        static void Buy(Game g, string id)
        {
            // The id must be listed in Shops.
            int shop = System.Array.FindIndex(Shops, s => s.Contains(id));
            while (Shop(g) < shop) g.Do("click NextButton", "wait 0.3");
            while (Shop(g) > shop) g.Do("click PrevButton", "wait 0.3");
            g.Do($"drag {id} Basket");
        }

        /// <summary>
        /// The mission panel closes by 5 s.
        /// </summary>
        static Game Start() => new Game("Jangbogi").Do("click StartButton", "wait 5");

        [Fact]
        public void TheMissionShowsShopsMoveAndTheBasketFillsAndEmpties()
        {
            var g = new Game("Jangbogi").Do("click StartButton");
            Assert.True(g.Active("MissionPanel"));
            Assert.Equal(Mission(g).missionMessage, g.Text("MissionTitle"));
            Assert.Equal("남은 시간 03:00", g.Text("TimeText"));
            g.Do("wait 5");
            Assert.False(g.Active("MissionPanel"));

            g.Do("click NextButton", "wait 0.3");
            Assert.Equal(1, Shop(g));
            // Shops are 1000 units apart, so shop 1 puts Content at x -1000.
            Assert.Equal(-1000f, g.Pos("Content").x);
            g.Do("click PrevButton", "wait 0.3");
            Assert.Equal(0, Shop(g));

            Buy(g, "carrot");
            Assert.Equal("carrot", g.Get<JangbogiPlacedIngredient>("Slot1").ingredientId);
            // A bought item is hidden on its shelf until its slot is emptied.
            Assert.False(g.Obj("carrot").activeSelf);
            Buy(g, "apple");
            Assert.Equal("apple", g.Get<JangbogiPlacedIngredient>("Slot2").ingredientId);
            // Clicking a filled slot empties it and puts the item back on the shelf.
            g.Do("click Slot1");
            Assert.Equal("", g.Get<JangbogiPlacedIngredient>("Slot1").ingredientId);
            Assert.True(g.Obj("carrot").activeSelf);
            // The refill goes into the emptied Slot1, not after Slot2.
            Buy(g, "carrot");
            Assert.Equal("carrot", g.Get<JangbogiPlacedIngredient>("Slot1").ingredientId);
            Assert.True(g.Get<UnityEngine.UI.Image>("Slot1/Filled").enabled);

            foreach (string id in new[] { "squid", "anchovy" }) Buy(g, id);
            Assert.False(g.Active("Result"));
            // This fifth item fills the basket, which ends the round by itself.
            Buy(g, "beef");
            Assert.True(g.Active("Result"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void AnIngredientOffTheScreenCannotBeBought()
        {
            // Start leaves shop 0 showing. Radish is in shop 1, off screen, so the drag finds
            // nothing to pick up.
            var g = Start().Do("drag radish Basket");
            Assert.Contains("Nothing under the pointer at radish.", g.Log);
            Assert.False(g.Get<JangbogiPlacedIngredient>("Slot1").IsOccupied);
            Assert.True(g.Obj("radish").activeSelf);
        }

        [Fact]
        public void TheResultReviewsTheBasketAgainstTheMission()
        {
            var g = Start();
            string[] wanted = Mission(g).requiredIngredientIds;
            foreach (string id in wanted) Buy(g, id);
            g.Do("click DoneButton");
            Assert.Equal("다녀왔습니다!", g.Text("Bubble1Text"));
            g.Do("wait 4.1");
            Assert.True(g.Active("Bubble3"));
            Assert.True(g.Active("MarkCorrect") && !g.Active("MarkWrong"));
            g.Do("wait 6");
            Assert.True(g.Active("CharacterSuccess") && !g.Active("CharacterFail"));
            Assert.Equal("정말 잘했어! 앞으로 장보기는\n다롱이한테 맡겨도 되겠구나", g.Text("Bubble2Text"));

            g = Start();
            wanted = Mission(g).requiredIngredientIds;
            // The first ingredient in Shops order that the mission does not ask for.
            string wrong = Shops.SelectMany(s => s).First(id => !wanted.Contains(id));
            Buy(g, wrong);
            Buy(g, wanted[0]);
            // Start's 5 s plus 176 s is 181 s, past the 3:00 timer, so the time-out result
            // appears.
            g.Do("wait 176");
            Assert.True(g.Active("Result"));
            g.Do("wait 4.1");
            // Items are reviewed in basket order: the wrong one first, the wanted one 2 s later.
            Assert.Equal(JangbogiPlacedIngredient.FormatIdForDisplay(wrong), g.Text("ReviewName"));
            Assert.True(g.Active("MarkWrong"));
            g.Do("wait 2");
            Assert.True(g.Active("MarkCorrect"));
            g.Do("wait 2.1");
            Assert.True(g.Active("CharacterFail") && !g.Active("CharacterSuccess"));
            Assert.Equal("아직 다롱이한테 심부름을\n맡기기엔 일렀나 보구나…", g.Text("Bubble2Text"));
        }

        [Fact]
        public void CaptureShareResetAndTheManualPause()
        {
            var g = Start().Do("wait 2", "click PlayManualButton");
            string time = g.Text("TimeText");
            g.Do("wait 5");
            // The timer stays paused while the manual is open.
            Assert.Equal(time, g.Text("TimeText"));
            g.Do("click ManualCloseButton", "wait 2");
            Assert.NotEqual(time, g.Text("TimeText"));

            g.Do("click DoneButton", "wait 5", "click CaptureButton");
            string saved = g.Log.Single(l => l.StartsWith("스크린샷 저장 완료: ")).Substring("스크린샷 저장 완료: ".Length);
            Assert.StartsWith(Path.Combine(Application.persistentDataPath, "Jangbogi_"), saved);
            Assert.True(File.Exists(saved));
            g.Do("click ShareButton");
            Assert.Contains("Warning: [SocialShare] 공유 메뉴는 WebGL 빌드에서만 지원됩니다.", g.Log);
            g.Do("click ResetButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }
    }
}
