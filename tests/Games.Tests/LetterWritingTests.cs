/*
 * These tests cover the letter-writing scene: picking a paper, typing into the To, BodyTop,
 * BodyBottom and From fields, completing the letter into a captured texture, and the result
 * screen's save, share and reset. Writing reaches the writing view with a given paper number, and
 * Field reads an input field's text.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Games.Tests
{
    public class LetterWritingTests
    {
        // 70 Hangul characters: more than the three 22-character lines of the upper body.
        const string LongBody = "오늘은너의생일이라서편지를써요언제나밝게웃어주어서고마워요앞으로도함께즐겁게지내요생일축하해요그리고항상건강하고행복하길바라요다음에는맛있는밥같이먹어요";

        static string Field(Game g, string name) => g.Get<InputField>(name).text;

        static Game Writing(int paper) => new Game("LetterWriting").Do("click StartButton", $"click Paper{paper}", "click NextButton");

        [Fact]
        public void APaperIsPickedAndTheFieldsKeepTheirLimits()
        {
            // Next with no paper chosen raises the topic alert instead of advancing.
            var g = new Game("LetterWriting").Do("click StartButton", "click NextButton");
            Assert.Equal("주제를 선택하세요", g.Text("AlertText"));
            g.Do("click AlertCloseButton", "click Paper2");
            Assert.True(g.Active("Paper2/Mask/Selected"));
            Assert.False(g.Obj("Paper1/Mask/Selected").activeSelf);
            Assert.Equal("생일 축하", g.Text("TopicText"));
            g.Do("click NextButton");
            Assert.True(g.Active("PaperView2"));
            Assert.False(g.Active("PaperButtons"));

            // To keeps only 10 characters; the 11th is dropped and the "no more input" alert
            // shows.
            g.Do("type To 가나다라마바사아자차카");
            Assert.Equal("가나다라마바사아자차", Field(g, "To"));
            Assert.True(g.Active("AlertPanel"));
            Assert.Equal("더 이상 입력할 수 없어요.", g.Text("AlertText"));

            // BodyTop keeps 66 characters (3 lines of 22), the character at index 66 appears in
            // neither field, and the rest from index 67 spills into BodyBottom without an alert.
            g.Do("click AlertCloseButton", "type BodyTop " + LongBody);
            Assert.Equal(LongBody.Substring(0, 66), Field(g, "BodyTop"));
            Assert.Equal(LongBody.Substring(67), Field(g, "BodyBottom"));
            Assert.False(g.Active("AlertPanel"));
            g.Do("type From 친구가");
            Assert.Equal("친구가", Field(g, "From"));
        }

        [Fact]
        public void CompleteAsksForEveryFieldThenCapturesTheLetter()
        {
            // With From empty, Complete raises the alert asking for all three parts.
            var g = Writing(1).Do("type To 선생님께", "type BodyTop 감사합니다", "click CompleteButton");
            Assert.True(g.Active("AlertPanel"));
            Assert.Equal("받는 사람, 본문, 보낸이를\n모두 입력해 주세요", g.Text("AlertText"));

            g.Do("click AlertCloseButton", "type From 제자", "click CompleteButton");
            Assert.True(g.Active("Result"));
            Texture letter = g.Get<RawImage>("LetterImage").texture;
            // The captured letter texture is 1000 by 800.
            Assert.Equal(1000, letter.width);
            Assert.Equal(800, letter.height);
            Assert.Empty(g.Player.Errors);
        }

        [Fact]
        public void TheResultSavesSharesAndResets()
        {
            var g = Writing(3).Do("type To 동생", "type BodyTop 어제는 미안해", "type From 누나", "click CompleteButton", "click SaveButton");
            // The saved path is cut from the single save log line and must lie under
            // persistentDataPath with the letter-writing prefix.
            string saved = g.Log.Single(l => l.StartsWith("텍스처 PNG 저장 완료: ")).Substring("텍스처 PNG 저장 완료: ".Length);
            Assert.StartsWith(Path.Combine(Application.persistentDataPath, "편지쓰기_"), saved);
            Assert.True(File.Exists(saved));

            Assert.False(g.Active("ShareUI"));
            g.Do("click ShareButton");
            Assert.True(g.Active("ShareUI"));
            g.Do("click InstagramButton");
            // Each share button logs its OpenURL call and closes the share UI.
            Assert.Equal("OpenURL: https://www.instagram.com/", g.Log.Last());
            Assert.False(g.Active("ShareUI"));
            g.Do("click ShareButton", "click FacebookButton");
            Assert.Equal("OpenURL: https://www.facebook.com/", g.Log.Last());

            // Reset returns to the intro and clears the captured texture.
            g.Do("click ResetButton");
            Assert.True(g.Active("Intro"));
            Assert.Null(g.Get<RawImage>("LetterImage").texture);
        }

        [Fact]
        public void TheOverflowCheckerReportsABodyPastItsLines()
        {
            var g = Writing(5).Do("type BodyTop " + LongBody.Substring(0, 60));
            Assert.False(g.Active("AlertPanel"));
            // The second typing pushes the body to a fourth line, past the three allowed, so the
            // alert shows and the checker logs both counts.
            g.Do("type BodyTop 하나둘셋넷다섯여섯일곱");
            Assert.True(g.Active("AlertPanel"));
            Assert.Contains("currentLines: 4 maxAllowedLines: 3", g.Log);
        }
    }
}
