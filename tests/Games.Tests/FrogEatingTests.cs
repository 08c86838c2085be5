/*
 * Plays FrogEating by holding arrow keys through Game.Steer and hold/release commands, then checks
 * the life change for each caught item, the countdown, the drain speeding up, the result text, the
 * manual pause, the settings file, the web platform's joystick, capture, share, restart, exit and
 * reset. Catch is a polling loop: every 0.05 seconds it aims at the lowest qualifying item and
 * stops once the expected number appears among the active texts under Scores.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class FrogEatingTests
    {
        static float Life(Game g) => g.Get<Slider>("LifeSlider").value;

        /// <summary>
        /// The false argument leaves out inactive texts, so popups that have already gone do not
        /// count.
        /// </summary>
        static string[] Popups(Game g) => g.Obj("Scores").GetComponentsInChildren<TMPro.TextMeshProUGUI>(false).Select(t => t.text).ToArray();

        // Steers the frog under the lowest falling item of the kind until its number floats up.
        static bool Catch(Game g, string kind, string number)
        {
            // Gives up after 40 seconds of game time, which is 800 steps of 0.05 seconds.
            for (float t = 0; t < 40; t += 0.05f)
            {
                if (Popups(g).Contains(number)) break;
                // An item qualifies if it is a child of Field with an active child of the given
                // kind, an enabled BoxCollider2D and a local y above -420; the lowest such item is
                // the nearest to landing.
                Transform item = g.Obj("Field").transform.Cast<Transform>()
                    .Where(i => i.Find(kind) is Transform v && v.gameObject.activeSelf && i.GetComponent<BoxCollider2D>().enabled && i.localPosition.y > -420)
                    .OrderBy(i => i.localPosition.y).FirstOrDefault();
                float dx = item == null ? 0 : item.localPosition.x - g.Obj("Frog").transform.localPosition.x;
                // There is a 20-unit dead zone: dx = 35 steers right, while dx = -10 releases the
                // keys.
                string key = dx > 20 ? "RightArrow" : dx < -20 ? "LeftArrow" : null;
                g.Steer(key);
                g.Do("wait 0.05");
            }
            // The keys are released before returning, so later commands do not keep moving the
            // frog.
            g.Steer(null);
            return Popups(g).Contains(number);
        }

        [Fact]
        public void CaughtItemsChangeTheLifeByTheTable()
        {
            var g = new Game("FrogEating").Do("click StartButton", "wait 1");
            // One second after Start, the countdown reads 2.
            Assert.Equal("2", g.Obj("CountdownText").GetComponent<Text>().text);
            g.Do("wait 3");
            // Expected life changes: green egg +1, tadpole -5, green frog -10, red frog -20,
            // golden egg +10; the frog's animator gets Clear on a gain and Fail on a loss.
            Assert.True(Catch(g, "GreenEgg", "+1"));
            Assert.Contains("Clear", g.Get<Animator>("Frog").triggers);
            Assert.True(Catch(g, "Tadpole", "-5"));
            Assert.Contains("Fail", g.Get<Animator>("Frog").triggers);
            Assert.True(Catch(g, "GreenFrog", "-10"));
            Assert.True(Catch(g, "RedFrog", "-20"));
            Assert.True(Catch(g, "GoldenEgg", "+10"));
            int eaten = g.Get<FrogEating.GamePlay>("Play").GetCount();
            Assert.True(eaten >= 2);
            // After moving away, the test game-over button ends the game, and the result reports
            // the count read beforehand.
            g.Do("hold RightArrow", "wait 3", "release RightArrow", "click TestGameoverButton");
            Assert.Equal($"총 {eaten}개의 개구리알을\n먹었어요!", g.Text("ResultCount"));
        }

        [Fact]
        public void LifeDrainsFasterAfterThirtyAndSixtySecondsUntilTheResult()
        {
            var g = new Game("FrogEating").Do("click StartButton", "hold LeftArrow", "wait 14");
            // Holding left for 14 seconds pins the frog at x = -960.
            Assert.Equal(-960, g.Obj("Frog").transform.localPosition.x);
            float life = Life(g);
            g.Do("wait 10");
            // Life drops 9 to 10 between seconds 14 and 24, then 18 to 20 between seconds 36 and
            // 46, and 3 to 6 in the two seconds after 64.5.
            Assert.InRange(life - Life(g), 9, 10);
            g.Do("wait 12");
            life = Life(g);
            g.Do("wait 10");
            Assert.InRange(life - Life(g), 18, 20);
            g.Do("wait 18.5");
            life = Life(g);
            g.Do("wait 2");
            Assert.InRange(life - Life(g), 3, 6);
            g.Do("wait 30");
            Assert.True(g.Active("Result"));
            var play = g.Get<FrogEating.GamePlay>("Play");
            float played = play.GetElapsedTime();
            // The game ended between 62 and 66 seconds of play, well before all the waits ran out.
            Assert.InRange(played, 62, 66);
            Assert.Equal($"{(int)played / 60:00}:{(int)played % 60:00}", g.Text("ResultTime"));
            Assert.Equal($"총 {play.GetCount()}개의 개구리알을\n먹었어요!", g.Text("ResultCount"));
        }

        // The web player reads the settings over a web request and shows the on-screen stick that the keyboard replaces.
        [Theory]
        [InlineData(null, false)]
        [InlineData("WebGLPlayer", true)]
        public void TheManualPausesTheFallAndTheSettingsSetTheSpeeds(string platform, bool joystick)
        {
            // The file sets a fall speed of 100, a frog speed of 300 and a frog scale of 2.
            using (Game.Data("StreamingAssets/FrogEating/setting.txt", "fall_speed=100\ncharacter_speed=300\ncharacter_size=2\n"))
            {
                var g = new Game("FrogEating", platform).Do("click StartButton", "wait 5", "click PlayManualButton");
                // The joystick is shown only on the WebGLPlayer platform.
                Assert.Equal(joystick, g.Active("Joystick"));
                Assert.True(g.Active("Manual"));
                Transform egg = g.Obj("Field").transform.Cast<Transform>().First(i => i.name.StartsWith("Item"));
                float y = egg.localPosition.y;
                string time = g.Text("TimeText");
                g.Do("wait 3");
                Assert.Equal(y, egg.localPosition.y);
                Assert.Equal(time, g.Text("TimeText"));
                g.Do("click ManualCloseButton", "wait 1");
                // After one second of resumed play the egg has fallen 95 to 105, in line with
                // fall_speed 100.
                Assert.InRange(y - egg.localPosition.y, 95, 105);
                g.Do("hold RightArrow", "wait 1", "release RightArrow");
                // One second of holding right puts the frog at x 295 to 315, in line with
                // character_speed 300.
                Assert.InRange(g.Obj("Frog").transform.localPosition.x, 295, 315);
                Assert.Equal(new Vector3(2, 2, 1), g.Obj("Frog").transform.localScale);
            }
        }

        [Fact]
        public void CaptureShareRestartExitAndReset()
        {
            var g = new Game("FrogEating").Do("click StartButton", "wait 6", "click RestartButton");
            // Restart clears every falling item and resets the countdown to 3.
            Assert.DoesNotContain(g.Obj("Field").transform.Cast<Transform>(), i => i.name.StartsWith("Item"));
            Assert.Equal("3", g.Obj("CountdownText").GetComponent<Text>().text);
            g.Do("click ExitButton");
            Assert.True(g.Active("Intro"));
            g.Do("click StartButton", "wait 5", "click TestGameoverButton", "click CaptureButton");
            // Capture logs the saved path after a fixed prefix. The test takes the text after that
            // prefix, then checks that the file lies under persistentDataPath and exists.
            string file = g.Log.Single(l => l.StartsWith("스크린샷 저장 완료: ")).Substring("스크린샷 저장 완료: ".Length);
            Assert.StartsWith(Path.Combine(Application.persistentDataPath, "개구리알먹기_"), file);
            Assert.True(File.Exists(file));
            g.Do("click ShareButton");
            // Off WebGL, Share only logs a warning.
            Assert.Contains("Warning: [SocialShare] 공유 메뉴는 WebGL 빌드에서만 지원됩니다.", g.Log);
            g.Do("click ResetButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
        }
    }
}
