using System.Linq;
using JegiKick;
using UnityEngine;
using Xunit;

namespace Games.Tests
{
    /// <summary>
    /// Tests of the JegiKick game, played through the arrow keys and Space.
    /// </summary>
    public class JegiKickTests
    {
        // Plays as a person would: steers the character under the jegi with the arrow keys and presses Space as the
        // falling jegi reaches it. Returns when Space has been pressed, or false when no chance came.
        static bool KickWhenClose(Game g, float seconds = 8f)
        {
            float lastY = g.Pos("Jegi").y;
            for (int i = 0; i < seconds * 60; i++)
            {
                Vector2 jegi = g.Pos("Jegi"), character = g.Pos("Character");
                // Within 8 units sideways the character is left still.
                string want = jegi.x < character.x - 8 ? "LeftArrow" : jegi.x > character.x + 8 ? "RightArrow" : null;
                g.Steer(want);
                // Kick only while the jegi is falling, its y below the last frame, and within 40
                // units of the character.
                if (jegi.y < lastY && Vector2.Distance(jegi, character) <= 40f)
                {
                    // Keys are released before Space, so the kick happens with no movement held.
                    g.Steer(null).Do("key Space");
                    return true;
                }
                lastY = jegi.y;
                g.Do("wait 0.0167");
            }
            return false;
        }

        static GamePlay Play(Game g) => g.Get<GamePlay>("Play");

        [Fact]
        public void TwoKicksInARowScoreThirtyAndThreeMissesShowTheResult()
        {
            var g = new Game("JegiKick").Do("click StartButton");
            Assert.True(KickWhenClose(g));
            Assert.Equal("10", g.Text("ScoreText"));
            Assert.True(KickWhenClose(g));
            // The second kick in a row is worth 20, for 10 + 20 = 30.
            Assert.Equal("30", g.Text("ScoreText"));
            Assert.Equal(2, Game.Field<int>(Play(g), "combo"));

            // 20 s with no kicks lets the remaining jegis drop until the result screen shows.
            g.Do("wait 20");
            Assert.True(g.Active("Result"));
            Assert.False(g.Active("Play"));
            Assert.Equal("30", g.Text("ResultScore"));
            Assert.Equal("총 2번의 제기를\n찼어요!", g.Text("KickCountText"));
            Assert.Equal("최대 연속 제기차기 횟수 : 2회", g.Text("MaxComboText"));
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void AMissHidesAHeartAndResetsTheCombo()
        {
            var g = new Game("JegiKick").Do("click StartButton");
            Assert.True(KickWhenClose(g));
            Assert.Equal(1, Game.Field<int>(Play(g), "combo"));
            // 5 s with no kick is one miss: the last heart goes and the combo returns to 0.
            g.Do("wait 5");
            Assert.False(g.Active("Heart3"));
            Assert.True(g.Active("Heart2"));
            Assert.Equal(0, Game.Field<int>(Play(g), "combo"));
            Assert.Equal("10", g.Text("ScoreText"));
        }

        [Fact]
        public void AJegiThatEndsItsArcHighFallsAndTakesAHeart()
        {
            var g = new Game("JegiKick").Do("click StartButton", "key Return", "wait 9");
            Assert.False(g.Active("Heart3"));
        }

        [Fact]
        public void WhileTheManualIsOpenTheJegiDoesNotMove()
        {
            var g = new Game("JegiKick").Do("click StartButton", "wait 1.5", "click PlayManualButton");
            Vector2 before = g.Pos("Jegi");
            g.Do("wait 3");
            Assert.Equal(before, g.Pos("Jegi"));
            g.Do("click ManualCloseButton", "wait 1");
            // Once the manual is closed, the jegi falls more than 200 units within 1 s.
            Assert.True(g.Pos("Jegi").y < before.y - 200f);
        }

        [Fact]
        public void HomeReturnsToTheIntroAndStartBeginsAgain()
        {
            var g = new Game("JegiKick").Do("click StartButton");
            Assert.True(KickWhenClose(g));
            g.Do("wait 20");
            Assert.True(g.Active("Result"));
            g.Do("click HomeButton");
            Assert.True(g.Active("Intro"));
            Assert.False(g.Active("Result"));
            g.Do("click StartButton");
            Assert.Equal("0", g.Text("ScoreText"));
            Assert.True(g.Active("Heart1") && g.Active("Heart2") && g.Active("Heart3"));
            // Start resets the jegi to (0, 300) and removes any floating score objects.
            Assert.Equal(new Vector2(0, 300), g.Pos("Jegi"));
            Assert.Empty(g.Obj("ScoreParent").transform.Cast<Transform>());
        }

        [Fact]
        public void TheSettingsFileSetsTheFallAndCharacterSpeeds()
        {
            var g = new Game("JegiKick").Do("click StartButton", "hold RightArrow", "wait 1", "release RightArrow");
            // With the default settings, 1 s of Right moves the character to about 500. The jegi
            // is still near 300 after 1 s and near 50 after 2 s.
            Assert.InRange(g.Pos("Character").x, 490f, 520f);
            Assert.InRange(g.Pos("Jegi").y, 290f, 300f);
            g.Do("wait 1");
            Assert.InRange(g.Pos("Jegi").y, 40f, 60f);

            using (Game.Data("Resources/JegiKick/setting.txt",
                "min_amplitude | 500\nmax_amplitude | 700\nmove_speed | 0.25\nfall_speed | 100\ncharacter_speed | 200\n"))
            {
                g = new Game("JegiKick").Do("click StartButton", "hold RightArrow", "wait 1", "release RightArrow", "wait 1");
                // character_speed 200 gives about 200 after 1 s. fall_speed 100 leaves the jegi
                // near 200 after 2 s, against about 50 by default.
                Assert.InRange(g.Pos("Character").x, 190f, 210f);
                Assert.InRange(g.Pos("Jegi").y, 190f, 210f);
            }
        }
    }
}
