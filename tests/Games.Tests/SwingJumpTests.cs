/*
 * Plays SwingJump: the swing is pumped with the arrow keys and the shoe thrown with Space, or with
 * the joystick and jump button on the web platform. The tests check step progress, distances,
 * results and platform-specific UI. Angle turns the swing's z rotation into signed degrees, and
 * SwingAndJump reads it every frame to choose the arrow and to time the jump. A success moves from
 * step 1 with a 100m target to step 2 with 200m. A failed jump ends on the Result screen, which
 * reports the best distance returned by GamePlay.GetDistance.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class SwingJumpTests
    {
        static float Angle(Game g)
        {
            // Unity reports euler angles in 0..360. Mapping values above 180 down gives -180..180,
            // so 350 becomes -10 and a swing to the left reads negative.
            float z = g.Obj("Swing").transform.localEulerAngles.z;
            return z > 180f ? z - 360f : z;
        }

        // Pumps the swing as a person would, pressing the arrow in the direction it moves, then jumps on the way up
        // through 40..50 degrees on the given side (1 right, -1 left) once the swing goes past 60.
        static void SwingAndJump(Game g, int side = 1)
        {
            // last holds the previous frame's angle to find the direction of travel, and highest
            // holds the largest absolute angle seen so far.
            float last = Angle(g), highest = 0f;
            g.Steer("RightArrow");
            // 1200 frames of 0.0167 s is about 20 seconds of play before the helper gives up.
            for (int i = 0; i < 1200; i++)
            {
                g.Do("wait 0.0167");
                float a = Angle(g);
                highest = Mathf.Max(highest, Mathf.Abs(a));
                // Pressing toward the direction of motion pumps the swing; an unchanged angle
                // counts as moving right.
                string want = a >= last ? "RightArrow" : "LeftArrow";
                // Multiplying by side folds the left case onto the right. With side -1, a = -45
                // and last = -43, side*a is 45, which lies in 40..50 and exceeds 43, so the swing
                // is rising on the left.
                if (highest > 60f && side * a > 40f && side * a < 50f && side * a > side * last)
                {
                    // The arrow is released before Space so that only the jump is pressed.
                    g.Steer(null).Do("key Space");
                    return;
                }
                g.Steer(want);
                last = a;
            }
            Assert.Fail("the swing never got high enough");
        }

        [Fact]
        public void ASuccessMovesToTheNextStepAndAFailureEndsInTheResult()
        {
            var g = new Game("SwingJump").Do("click StartButton");
            Assert.Equal("1단계 :", g.Text("StepText"));
            Assert.Equal("100m", g.Text("TargetDistanceText"));
            Assert.False(g.Active("ResultText"));

            SwingAndJump(g);
            // Half a second after the jump, the shoe clone shows its distance in whole metres.
            g.Do("wait 0.5");
            Assert.Matches("^[0-9]+m$", g.Obj("Shoe(Clone)").GetComponentInChildren<Text>().text);
            g.Do("wait 4");
            Assert.Equal("성공!!", g.Text("ResultText"));
            g.Do("wait 2");
            Assert.Equal("2단계 :", g.Text("StepText"));
            Assert.Equal("200m", g.Text("TargetDistanceText"));
            // The best distance is read now, before the failed jump, so the result text can be
            // compared with it later.
            int best = g.Get<SwingJump.GamePlay>("Play").GetDistance();
            Assert.True(best >= 100);

            // A weak push: the shoe falls short.
            g.Do("hold RightArrow", "wait 0.3", "release RightArrow", "key Space", "wait 3");
            Assert.Equal("실패!", g.Text("ResultText"));
            g.Do("wait 2");
            Assert.True(g.Active("Result"));
            Assert.Equal("2단계", g.Text("ResultStep"));
            // The result reports the distance from the earlier success, not the short failed
            // throw.
            Assert.Equal(best + "m만큼 신발을\n날렸어요!", g.Text("ResultDistance"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void AJumpSwingingLeftGetsTheAngleBonusToo()
        {
            var g = new Game("SwingJump").Do("click StartButton");
            SwingAndJump(g, -1);
            // Takes the last logged bonus line and parses it with the invariant culture, so '.' is
            // read as the decimal point on any locale.
            string bonus = g.Log.Last(l => l.StartsWith("additionalBonus: "));
            Assert.True(float.Parse(bonus.Substring("additionalBonus: ".Length), System.Globalization.CultureInfo.InvariantCulture) > 0f);
        }

        [Fact]
        public void ManualOpensAndClosesAndResetStartsAgainAtStepOne()
        {
            var g = new Game("SwingJump").Do("click ManualButton");
            Assert.True(g.Active("Manual"));
            g.Do("click ManualCloseButton");
            Assert.False(g.Active("Manual"));

            // A weak jump at step one fails, and after 3 s for the verdict plus 2 s more the
            // Result screen is showing.
            g.Do("click StartButton", "hold RightArrow", "wait 0.3", "release RightArrow", "key Space", "wait 5");
            Assert.True(g.Active("Result"));
            g.Do("click HomeButton");
            Assert.True(g.Active("Intro"));
            g.Do("click StartButton");
            Assert.Equal("1단계 :", g.Text("StepText"));
            Assert.Equal("100m", g.Text("TargetDistanceText"));
            // A new start after Home returns the swing to rest at zero degrees.
            Assert.Equal(0f, Angle(g));
        }

        [Fact]
        public void TheManualImageAndTheJoystickFollowThePlatform()
        {
            var pc = new Game("SwingJump").Do("click ManualButton");
            Assert.Equal("manual_pc", pc.Get<Image>("ManualImage").sprite.name);
            pc.Do("click ManualCloseButton", "click StartButton");
            Assert.False(pc.Active("Joystick"));
            Assert.False(pc.Active("JumpButton"));

            // The second argument selects the WebGLPlayer platform, which changes the manual
            // sprite and shows the joystick that the default game hides.
            var web = new Game("SwingJump", "WebGLPlayer").Do("click ManualButton");
            Assert.Equal("manual_web", web.Get<Image>("ManualImage").sprite.name);
            web.Do("click ManualCloseButton", "click StartButton");
            Assert.True(web.Active("Joystick"));
            // Holding the joystick right for 0.5 s tips the swing past 5 degrees, and JumpButton
            // throws the shoe like Space does.
            web.Do("joy 1 0", "wait 0.5", "joy 0 0", "click JumpButton", "wait 0.2");
            Assert.True(Angle(web) > 5f);
            Assert.True(web.Active("Shoe(Clone)"));
        }
    }
}
