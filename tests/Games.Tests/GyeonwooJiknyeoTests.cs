using System.Linq;
using PelveTia.GyeonwooJiknyeo;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    public class GyeonwooJiknyeoTests
    {
        static readonly string[] KeyNames = { "LeftArrow", "RightArrow", "UpArrow", "DownArrow", "Space" };

        static GyeonwooStageGroup Group(Game g) =>
            g.Obj("StageContainer").transform.Cast<Transform>().Last().GetComponent<GyeonwooStageGroup>();

        static string Key(Game g, int index) => KeyNames[(int)Group(g).GetKeyItemAt(index).KeyType];

        static string Wrong(Game g, int index) => KeyNames[((int)Group(g).GetKeyItemAt(index).KeyType + 1) % 5];

        static void ClearStage(Game g)
        {
            for (int k = 0; k < 5; k++) g.Do("key " + Key(g, k), "wait 0.1");
        }

        [Fact]
        public void ShownKeysInOrderClearAStageAndAWrongKeyCostsALife()
        {
            var g = new Game("GyeonwooJiknyeo").Do("click StartButton");
            Assert.Equal("남은시간 0분 30초", g.Text("TimeText"));
            Assert.Contains(g.Text("BgmText"), new[] { "BGM: 아리랑", "BGM: 도라지 타령" });
            Assert.Matches(@"^스테이지 1-[12] \n 1배속$", g.Text("StageText"));
            Vector3 start = g.Obj("Character").transform.position;

            g.Do("key " + Key(g, 0), "wait 0.5");
            Assert.False(g.Active("Key1"));
            Assert.True(g.Obj("Character").transform.position.x > start.x + 100);

            g.Do("key " + Wrong(g, 1));
            Assert.False(g.Active("Life2"));
            Assert.True(g.Active("Life1") && g.Active("Wrong"));
            Assert.Equal(new Color(142 / 255f, 142 / 255f, 142 / 255f, 1f), Group(g).GetKeyItemAt(1).keyImage.color);
            g.Do("wait 0.6");
            Assert.False(g.Active("Key2"));

            for (int k = 2; k < 5; k++) g.Do("key " + Key(g, k), "wait 0.1");
            Assert.True(g.Active("ClearStage1"));
            Assert.False(g.Active("Key5"));
            g.Do("key Space");
            Assert.False(g.Active("StageClearView"));
            Assert.Matches(@"^스테이지 2-[12] \n 1\.2배속$", g.Text("StageText"));
            Assert.Equal("남은시간 0분 25초", g.Text("TimeText"));
            Assert.True(g.Active("Key1"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void TheLastStageWinsAndLivesOrTimeRunningOutLose()
        {
            var g = new Game("GyeonwooJiknyeo").Do("click StartButton");
            ClearStage(g);
            g.Do("click NextStageButton1");
            ClearStage(g);
            g.Do("key Space");
            Assert.StartsWith("스테이지 3", g.Text("StageText"));
            ClearStage(g);
            Assert.True(g.Active("Result"));
            Assert.True(g.Active("ClearedSign"));
            Assert.Equal(new Vector2(731, -294), ((RectTransform)g.Obj("ShareUI").transform).anchoredPosition);

            g.Do("click RetryButton", "key " + Wrong(g, 0), "key " + Wrong(g, 1));
            Assert.True(g.Active("Result"));
            Assert.False(g.Active("ClearedSign"));
            Assert.Equal(new Vector2(-45, -123), ((RectTransform)g.Obj("ShareUI").transform).anchoredPosition);

            g.Do("click RetryButton", "wait 29.5");
            Assert.False(g.Active("Result"));
            g.Do("wait 0.6");
            Assert.True(g.Active("Result"));
            Assert.False(g.Active("ClearedSign"));
        }

        [Fact]
        public void TheManualPausesTheTimerRestartAndTheSettingsFile()
        {
            var g = new Game("GyeonwooJiknyeo").Do("click StartButton", "wait 2.2", "click PlayManualButton");
            float remaining = Game.Field<float>(g.Get<GamePlay>("Play"), "_remainingTime");
            g.Do("wait 3", "key " + Key(g, 0));
            Assert.Equal(remaining, Game.Field<float>(g.Get<GamePlay>("Play"), "_remainingTime"));
            Assert.True(g.Active("Key1"));
            g.Do("click ManualCloseButton", "wait 1");
            Assert.True(Game.Field<float>(g.Get<GamePlay>("Play"), "_remainingTime") < remaining - 0.9f);
            g.Do("key " + Key(g, 0), "click RestartButton");
            Assert.True(g.Active("Key1"));
            Assert.Equal("남은시간 0분 30초", g.Text("TimeText"));

            using (Game.Data("StreamingAssets/GyeonwooJiknyeo/setting.txt",
                "# 1 스테이지\n# bgm=새타령 | timelimit=1분 5초 | playbackspeed=2\n⊙ ⊙ ↓ ↓ ←\n# bgm=새타령 | timelimit=1분 5초 | playbackspeed=2\n⊙ ⊙ ↓ ↓ ←\n"))
            {
                g = new Game("GyeonwooJiknyeo").Do("click StartButton");
                Assert.Equal("남은시간 1분 5초", g.Text("TimeText"));
                Assert.Equal("BGM: 새타령", g.Text("BgmText"));
                Assert.EndsWith("2배속", g.Text("StageText"));
                Assert.Equal(new[] { "Space", "Space", "DownArrow", "DownArrow", "LeftArrow" }, Enumerable.Range(0, 5).Select(k => Key(g, k)));
            }
        }
    }
}
