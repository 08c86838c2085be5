using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    /// <summary>
    /// Each test builds a fresh HomeComing game and drives it through scripted clicks, waits,
    /// steering and joystick input.
    /// </summary>
    public class HomeComingTests
    {
        // Walks until done (or for at most the given seconds), pressing against the tilt as a player does: Right straightens
        // a walker tilted right, Left one tilted left.
        static Game Walk(Game g, float seconds, System.Func<bool> done = null)
        {
            var walker = g.Get<HomeComing.CharacterController>("Walker");
            // The loop steps in 0.1 s waits. It stops early once done returns true. With no done
            // it runs for the full time.
            for (float t = 0; t < seconds && !(done?.Invoke() ?? false); t += 0.1f)
            {
                // Within ±0.02 of upright no key is held, so a nearly straight walker is not
                // pushed over to the other side.
                string key = walker.CurrentTilt > 0.02f ? "RightArrow" : walker.CurrentTilt < -0.02f ? "LeftArrow" : null;
                g.Steer(key);
                g.Do("wait 0.1");
            }
            // The key is released so the caller is not left holding an arrow into its next step.
            return g.Steer(null);
        }

        static float Distance(Game g) => g.Get<Slider>("DistanceSlider").value;

        [Fact]
        public void TheWalkerTiltsAndKeysKeepItUpWhileTheDistanceGrows()
        {
            var g = new Game("HomeComing").Do("click StartButton", "wait 0.9");
            Assert.Equal(0f, g.Get<HomeComing.CharacterController>("Walker").CurrentTilt);
            Assert.Contains("Walking", g.Get<Animator>("Walker").triggers);
            Walk(g, 8);
            Assert.True(g.Active("Play") && !g.Active("Result"));
            // The game has run 0.9 s plus 8 s. At 1000 m per 60 s that is 8.9 / 60 × 1000 ≈ 148.3
            // m, taken here as the lower bound.
            Assert.True(Distance(g) > 8.9f / 60 * 1000);
            // The label is the floored slider value with "m" appended, so 148.7 shows as "148m".
            Assert.Equal($"{Mathf.FloorToInt(Distance(g))}m", g.Text("DistanceText"));
            Assert.True(g.Pos("Tile0").x < -800);
        }

        [Fact]
        public void EachMilestoneShowsItsGiftAndStopsTheGameForASecond()
        {
            var g = new Game("HomeComing").Do("click StartButton");
            // Stop as soon as the popup opens, so its texts can be read before it closes again.
            Walk(g, 20, () => g.Active("GiftPopup"));
            Assert.True(g.Active("GiftPopup"));
            Assert.Equal("250m 달성", g.Text("GiftDistanceText"));
            Assert.Equal("약과 세트 획득", g.Text("GiftItemText"));
            Assert.True(g.Active("GiftPopup/Yakgwa") && !g.Active("GiftPopup/Gulbi"));
            // The game stops while the popup shows, so 0.5 s later the distance must not have
            // moved.
            float distance = Distance(g);
            g.Do("wait 0.5");
            Assert.Equal(distance, Distance(g));
            // Requiring more than 400 m skips the first popup, which may still be open at 250 m,
            // and waits for the next milestone.
            Walk(g, 20, () => g.Active("GiftPopup") && Distance(g) > 400);
            Assert.Equal("500m 달성", g.Text("GiftDistanceText"));
            Assert.Equal("조기 세트 획득", g.Text("GiftItemText"));
            Assert.True(g.Active("GulbiEffect"));
        }

        [Fact]
        public void KeepingUpTo1000MetresWinsTheTrophy()
        {
            var g = new Game("HomeComing").Do("click StartButton");
            // At 1000 m per 60 s, 900 m takes about 54 s, so 70 s leaves some margin.
            Walk(g, 70, () => Distance(g) >= 900);
            // Near the end the trophy is on screen, between 1 and 799, and has not yet reached 0.
            Assert.InRange(g.Pos("Trophy").x, 1, 799);
            Walk(g, 10, () => g.Active("Result"));
            Assert.Equal(0, g.Pos("Trophy").x);
            Assert.Equal("성공!", g.Text("ResultTitle"));
            Assert.Equal("총 1000m를\n이동했어요.", g.Text("ResultDistance"));
            Assert.True(g.Active("MissionCleared"));
        }

        [Fact]
        public void AFallEndsInFailureWithTheDistanceReached()
        {
            // Nobody steers here, so after 4 s the walker is already leaning and falls within the
            // next 2 s.
            var g = new Game("HomeComing").Do("click StartButton", "wait 4");
            Assert.NotEqual(0f, g.Get<HomeComing.CharacterController>("Walker").CurrentTilt);
            g.Do("wait 2");
            Assert.Contains(g.Get<Animator>("Walker").triggers, t => t.StartsWith("Fall"));
            Assert.Equal("실패", g.Text("ResultTitle"));
            // Only a two-digit distance from 60 to 79 m is accepted.
            Assert.Matches(@"^총 [67]\dm를\n이동했어요\.$", g.Text("ResultDistance"));
            Assert.False(g.Active("MissionCleared"));
        }

        [Fact]
        public void TheJoystickBalancesTheWalkerOnTheWeb()
        {
            // Only the WebGL player shows the joystick, as the last assertion checks for the
            // default player.
            var g = new Game("HomeComing", "WebGLPlayer").Do("click StartButton", "wait 1.5");
            var walker = g.Get<HomeComing.CharacterController>("Walker");
            float tilt = walker.CurrentTilt;
            // Push fully against the lean, +1 for a right tilt, just as Walk presses Right.
            g.Do($"joy {(tilt > 0 ? 1 : -1)} 0", "wait 0.1");
            // The push counts as working if the tilt flips sign or shrinks.
            Assert.True(System.Math.Sign(walker.CurrentTilt) != System.Math.Sign(tilt) || System.Math.Abs(walker.CurrentTilt) < System.Math.Abs(tilt));
            Assert.False(new Game("HomeComing").Active("Joystick"));
        }

        [Fact]
        public void CaptureShareRestartExitAndReset()
        {
            var g = new Game("HomeComing").Do("click StartButton", "wait 2", "click RestartButton");
            Assert.True(Distance(g) < 1);
            g.Do("wait 1", "click ExitButton");
            Assert.True(g.Active("Intro"));
            // TestGameoverButton jumps to the result screen, and 1.1 s lets it appear before
            // capturing.
            g.Do("click StartButton", "click TestGameoverButton", "wait 1.1", "click CaptureButton");
            // Exactly one save line must be logged; the saved path is the text after its prefix.
            string saved = g.Log.Single(l => l.StartsWith("스크린샷 저장 완료: ")).Substring("스크린샷 저장 완료: ".Length);
            Assert.StartsWith(Path.Combine(Application.persistentDataPath, "귀성_"), saved);
            Assert.True(File.Exists(saved));
            g.Do("click ShareButton");
            Assert.Contains("Warning: [SocialShare] 공유 메뉴는 WebGL 빌드에서만 지원됩니다.", g.Log);
            Assert.Contains(g.Log, l => l.Contains("[ResultManager] 공유 실패"));
            g.Do("click ResetButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }

        [Theory]
        [InlineData(null)]
        [InlineData("WebGLPlayer")]
        public void TheSettingsChangeTheSpeedsAndAMissingSpeedKeepsTheRoadMoving(string platform)
        {
            // The theory runs on both the default and the WebGL player with the same settings
            // file.
            const string file = "StreamingAssets/HomeComing/setting.txt";
            using (Game.Data(file, "background_speed=300\nbalance_recovery_rate=8\nfall_acceleration=2\n"))
            {
                // The 0.1 s wait before Start gives the settings time to load.
                var g = new Game("HomeComing", platform).Do("wait 0.1", "click StartButton", "wait 2");
                // background_speed=300 for 2 s gives about 300 × 2 = 600, so Tile0 is near x -600.
                Assert.InRange(g.Pos("Tile0").x, -620, -600);
                // fall_acceleration is shown with one decimal, so 2 becomes "2.0".
                Assert.Equal("쓰러짐 강도 : 2.0", g.Text("FallAccelerationSlider/Label"));
                // With fall_acceleration 2 and no steering, the walker has fallen by 4.5 s.
                g.Do("wait 2.5");
                Assert.True(g.Active("Result"));

                using (Game.Data(file, "balance_recovery_rate=8\n"))
                {
                    g = new Game("HomeComing", platform).Do("wait 0.1", "click StartButton", "wait 2");
                    // Without background_speed the tiles still move, about 200 in 2 s, instead of
                    // stopping.
                    Assert.InRange(g.Pos("Tile0").x, -210, -200);
                }
            }
        }
    }
}
