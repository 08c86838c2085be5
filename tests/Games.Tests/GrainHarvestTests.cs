using Xunit;

namespace Games.Tests
{
    public class GrainHarvestTests
    {
        [Fact]
        public void OnePlayerThreshesByPhaseUntilTheTimeLimit()
        {
            var g = new Game("GrainHarvest", "WebGLPlayer").Do("click StartButton", "key LeftArrow", "key LeftArrow", "key RightArrow", "key Space", "key LeftArrow");
            Assert.Equal("3", g.Text("GrainCount"));
            Assert.Contains("UpDown", g.Get<UnityEngine.Animator>("Hand").triggers);
            Assert.DoesNotContain("UpDown", g.Get<UnityEngine.Animator>("Sack").triggers);
            Assert.True(g.Active("LeftRightIcon") && !g.Active("SpaceIcon"));
            Assert.StartsWith("털어내기까지 9.", g.Text("Cooltime"));
            g.Do("wait 10");
            Assert.True(g.Active("SpaceIcon") && !g.Active("LeftRightIcon"));
            g.Do("key Space", "key Space", "key RightArrow", "click SpaceButton");
            Assert.Equal("6", g.Text("GrainCount"));
            Assert.StartsWith("털어내기 4.", g.Text("Cooltime"));
            g.Do("wait 5");
            Assert.True(g.Active("LeftRightIcon"));
            Assert.StartsWith("털어내기까지 14.", g.Text("Cooltime"));
            Assert.Equal("남은 시간 01:45", g.Text("RemainingTime"));
            g.Do("wait 105");
            Assert.True(g.Active("Result"));
            Assert.Equal("6개", g.Text("ResultCount"));
            Assert.Equal("02:00 동안\n타작했어요!", g.Text("ResultTime"));
        }

        [Fact]
        public void TwoPlayersDuelUntilTwoRoundWins()
        {
            var g = new Game("GrainHarvest2P").Do("click StartButton", "wait 0.5");
            Assert.Equal("첫번째\n승부", g.Text("StartSignText"));
            g.Do("wait 2.6", "key D", "key G", "key D", "key LeftArrow", "key Q");
            Assert.True(g.Active("GuideSign"));
            Assert.Equal("3", g.Text("GrainCountP1"));
            Assert.Equal("1", g.Text("GrainCountP2"));
            g.Do("wait 10", "key L", "key L", "key Q");
            Assert.Equal("3", g.Text("GrainCountP2"));
            Assert.Equal("4", g.Text("GrainCountP1"));
            g.Do("wait 110");
            Assert.True(g.Active("P1WinSign"));
            g.Do("wait 2");
            Assert.Equal("<size=95>첫번째 승부</size>\n1P 승리", g.Text("RoundResultText"));
            g.Do("wait 2.1");
            Assert.Equal("1승0패", g.Text("P1Record"));
            Assert.Equal("0승1패", g.Text("P2Record"));
            Assert.Equal("두번째\n승부", g.Text("StartSignText"));
            g.Do("wait 3", "key RightArrow", "wait 121");
            Assert.True(g.Active("P2WinSign"));
            g.Do("wait 4.1", "wait 3", "wait 121", "wait 4.1");
            Assert.Equal("1승1패", g.Text("P1Record"));
            g.Do("wait 3", "key G", "wait 121", "wait 4.1");
            Assert.True(g.Active("Result"));
            Assert.Equal("1P 승리", g.Text("ResultWinner"));
            Assert.Equal("1P 2승1패\n2P 1승2패", g.Text("ResultCount"));
        }

        [Fact]
        public void TheManualPausesAndRestartExitAndReset()
        {
            var g = new Game("GrainHarvest").Do("click StartButton", "wait 2", "click PlayManualButton");
            Assert.True(g.Active("Manual"));
            string time = g.Text("RemainingTime");
            g.Do("wait 3", "key LeftArrow");
            Assert.Equal(time, g.Text("RemainingTime"));
            Assert.Equal("0", g.Text("GrainCount"));
            g.Do("click ManualCloseButton", "wait 2", "key LeftArrow");
            Assert.NotEqual(time, g.Text("RemainingTime"));
            Assert.Equal("1", g.Text("GrainCount"));
            g.Do("click RestartButton");
            Assert.Equal("0", g.Text("GrainCount"));
            Assert.Equal("남은 시간 02:00", g.Text("RemainingTime"));
            g.Do("click ExitButton");
            Assert.True(g.Active("Intro"));
            g.Do("click StartButton", "click TestEndButton", "wait 0.1");
            Assert.True(g.Active("Result"));
            g.Do("click ResetButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }
    }
}
