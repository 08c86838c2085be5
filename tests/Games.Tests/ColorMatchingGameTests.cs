/*
 * Exercises ColorMatchingGame: dealing Cylinder columns, dragging a top item to another column,
 * swapping two items by clicking them in turn, clearing five timed stages, failing on time-up,
 * pausing while the manual is open, restart and reset, and a settings file. The stage target comes
 * from GamePlay's private targetItemType through Game.Field, and command paths are quoted because
 * object names may contain spaces. ClearStage wins a stage from any deal and is reused by every
 * later test.
 */
using System.Linq;
using ColorMatchingGame;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class ColorMatchingGameTests
    {
        /// <summary>
        /// The false argument leaves inactive columns out, and the hierarchy order gives the column
        /// indexes the tests use.
        /// </summary>
        static Cylinder[] Columns(Game g) => g.Obj("Cylinders").GetComponentsInChildren<Cylinder>(false);
        static ItemType Target(Game g) => Game.Field<ItemType>(g.Get<GamePlay>("Play"), "targetItemType");
        static string PathOf(ItemSlot slot) => Player.PathOf(slot.gameObject);
        /// <summary>
        /// The last entry of slots is the top item of a column.
        /// </summary>
        static ItemSlot Top(Cylinder c) => c.slots[c.slots.Count - 1];

        // As a player would: the top item of the second column goes onto the first, then swaps gather the target there.
        static void ClearStage(Game g)
        {
            Cylinder[] columns = Columns(g);
            // Column 0 holds four items after the deal (three after one move in the next test), so
            // this move makes five items there, matching the five target items dealt.
            g.Do($"drag \"{PathOf(Top(columns[1]))}\" \"{Player.PathOf(columns[0].gameObject)}\"");
            ItemType target = Target(g);
            // ToList takes a copy up front. Each non-target slot then swaps with the first target
            // item found in another column, and because swaps change item types, First finds a new
            // one each time.
            foreach (ItemSlot slot in columns[0].slots.ToList())
            {
                if (slot.itemType == target) continue;
                ItemSlot other = columns.Skip(1).SelectMany(c => c.slots).First(s => s.itemType == target);
                g.Do($"click \"{PathOf(slot)}\"", $"click \"{PathOf(other)}\"");
            }
            g.Do("wait 1.1");
        }

        [Fact]
        public void StartDealsTheStageAndTopItemsMoveOrSwap()
        {
            var g = new Game("ColorMatchingGame").Do("click StartButton");
            Cylinder[] columns = Columns(g);
            Assert.Equal(5, columns.Length);
            string name = g.Get<GamePlay>("Play").GetItemTypeKoreanName(Target(g));
            Assert.Contains(name + "</color>를 만들어 봐요!", g.Text("GoalMessage1"));
            Assert.Equal(5, columns.SelectMany(c => c.slots).Count(s => s.itemType == Target(g)));
            Assert.Equal("1단계", g.Text("StageText"));
            // The clock shows the limit minus one second right away: 150 seconds gives 149, shown
            // as "02 : 29".
            Assert.Equal("남은 시간: 02 : 29", g.Text("TimeText"));

            ItemSlot top = Top(columns[0]);
            g.Do($"drag \"{PathOf(top)}\" \"{Player.PathOf(columns[1].gameObject)}\"");
            // Dragging moves the same ItemSlot object: column 0 drops to three items, and the item
            // becomes column 1's top and is reparented under its slotContainer.
            Assert.Equal(3, columns[0].slots.Count);
            Assert.Same(top, Top(columns[1]));
            Assert.Equal(columns[1].slotContainer, top.transform.parent);

            ItemSlot next = Top(columns[0]);
            // Neither a drag onto column 1 nor a drag to an empty screen point moves this item, so
            // it stays on top of column 0.
            g.Do($"drag \"{PathOf(next)}\" \"{Player.PathOf(columns[1].gameObject)}\"", $"drag \"{PathOf(next)}\" 960 1000");
            Assert.Same(next, Top(columns[0]));
            Assert.Equal(columns[0].slotContainer, next.transform.parent);

            ItemSlot a = columns[2].slots[0], b = columns[3].slots[1];
            ItemType ta = a.itemType, tb = b.itemType;
            g.Do($"click \"{PathOf(a)}\"");
            // The first click marks the slot with a yellow normal color; the second click swaps
            // the two item types.
            Assert.Equal(Color.yellow, a.slotButton.colors.normalColor);
            g.Do($"click \"{PathOf(b)}\"");
            Assert.Equal(tb, a.itemType);
            Assert.Equal(ta, b.itemType);
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void FiveStagesClearedEndInSuccessWithEveryBottle()
        {
            var g = new Game("ColorMatchingGame").Do("click StartButton");
            // These are the per-stage limits. For example, stage 3 has 90 seconds, shown as 89,
            // which is "01 : 29".
            float[] limits = { 150, 120, 90, 75, 60 };
            for (int stage = 1; stage <= 5; stage++)
            {
                Assert.Equal($"{stage}단계", g.Text("StageText"));
                int left = (int)limits[stage - 1] - 1;
                Assert.Equal($"남은 시간: {left / 60:00} : {left % 60:00}", g.Text("TimeText"));
                ItemType target = Target(g);
                ClearStage(g);
                Assert.True(g.Active("StageResultView"));
                Assert.StartsWith(g.Get<GamePlay>("Play").GetItemTypeKoreanName(target) + "를 완성했어요!", g.Text("StageResultMessage"));
                // The bottle sprite is chosen by the target's integer value, used as an index into
                // this name list.
                Assert.Equal("bottle_" + new[] { "dugeonju", "gukhaju", "changpoju", "aengduhwachae", "dosoju" }[(int)target],
                    g.Get<Image>("StageResultBottle").sprite.name);
                Assert.Equal(stage < 5 ? "다음 단계" : "결과 보기", g.Text("NextLabel"));
                g.Do("click NextButton");
            }
            Assert.True(g.Active("Result"));
            Assert.Equal("성공!", g.Text("ResultMessage"));
            Assert.EndsWith(" 동안\n술 다섯병을 빚었어요!", g.Text("ResultTime"));
            // Clearing all five stages shows every bottle icon.
            Assert.Equal(5, g.Obj("BottleIcons").transform.Cast<Transform>().Count(t => t.gameObject.activeSelf));
        }

        [Fact]
        public void TimeUpFailsTheManualPausesAndRestartAndResetStartAgain()
        {
            var g = new Game("ColorMatchingGame").Do("click StartButton");
            ItemType first = Target(g);
            ClearStage(g);
            // Ten seconds into stage 2, whose limit is 120, the manual is opened.
            g.Do("click NextButton", "wait 10", "click PlayManualButton");
            string time = g.Text("TimeText");
            g.Do("wait 5");
            Assert.Equal(time, g.Text("TimeText"));
            g.Do("click ManualCloseButton", "wait 2");
            Assert.NotEqual(time, g.Text("TimeText"));
            // 10 + 2 + 109 seconds of running play passes the 120-second limit, so the result
            // reports failure.
            g.Do("wait 109");
            Assert.True(g.Active("Result"));
            Assert.Equal("실패!", g.Text("ResultMessage"));
            Assert.Matches(@"^02:0\d 동안\n술 한병을 빚었어요!$", g.Text("ResultTime"));
            // Only the bottle for stage 1's target, Bottle1 through Bottle5 indexed by ItemType,
            // is shown.
            Assert.Equal(new[] { (int)first }, Enumerable.Range(0, 5).Where(i => g.Obj("Bottle" + (i + 1)).activeSelf));

            g.Do("click ResetButton");
            Assert.True(g.Active("Intro"));
            // Restart sets the stage back to 1 and the clock back to its first value.
            g.Do("click StartButton", "wait 3", "click RestartButton");
            Assert.Equal("1단계", g.Text("StageText"));
            Assert.Equal("남은 시간: 02 : 29", g.Text("TimeText"));
        }

        [Fact]
        public void TheSettingsFileSetsTheColumnsAndMessages()
        {
            string[] drinks = { "dugeonju", "gukhaju", "changpoju", "aengduhwachae", "dosoju" };
            // The file uses both "key | value" and "key=value" lines: a column count of 6 and one
            // result message per drink.
            using (Game.Data("StreamingAssets/MatchingGame/setting.txt",
                string.Join("\n", new[] { "cylinder_count | 6" }.Concat(drinks.Select(d => $"stage_result_{d}={d} 완성")))))
            {
                var g = new Game("ColorMatchingGame").Do("click StartButton");
                Assert.Equal(6, Columns(g).Length);
                ItemType target = Target(g);
                ClearStage(g);
                // The stage result message comes from the file, not the built-in text.
                Assert.Equal(drinks[(int)target] + " 완성", g.Text("StageResultMessage"));
            }
        }
    }
}
