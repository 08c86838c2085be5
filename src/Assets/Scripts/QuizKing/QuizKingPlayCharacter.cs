using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace QuizKing
{
    // 버저, 답변 선택 표시, 캐릭터 이펙트 이미지를 제어한다.
    public class QuizKingPlayCharacter : MonoBehaviour
    {
        private const int BuzzerSpriteBeforeAnswer = 0;
        private const int BuzzerSpriteAfterAnswer = 1;

        private const int EffectIndexDefault = 0;
        private const int EffectIndexWrong = 1;
        private const int EffectIndexCorrect = 2;

        public static int PointsPerCorrect = 10;

        public Image buzzerImage;
        public Sprite[] buzzerSprites;

        public QuizKingCharacterType characterType;

        [Tooltip("현재 문항에서 선택한 답변 번호 (1~4)")]
        public TextMeshProUGUI selectedAnswerNumberText;
        [Tooltip("누적 점수 (player 필수, NPC 선택)")]
        public TextMeshProUGUI cumulativeScoreText;

        [Tooltip("답변 선택 시 활성, 제한 시간 0초 시 비활성. 초기 비활성.")]
        public GameObject clearSignObject;

        [Tooltip("0=기본, 1=오답, 2=정답. 문항 시작 시 0만 표시, 제한 시간 종료 후 결과에 맞게 1/2 표시.")]
        public Image[] characterEffectImages;

        public int CumulativeScore
        {
            get { return _cumulativeScore; }
        }

        public bool WasCorrectOnCurrentQuestion
        {
            get { return _hasAnsweredCurrentQuestion && _lastAnswerWasCorrect; }
        }

        // 문항 진행 중 기록한 제출 결과와 누적 정답 점수를 보관한다.
        private int _cumulativeScore;
        private bool _hasAnsweredCurrentQuestion;
        private bool _lastAnswerWasCorrect;

        private void Awake()
        {
            SetClearSignActive(false);
            SetAnswerNumberDisplay(string.Empty);
            ApplyBuzzerSprite(BuzzerSpriteBeforeAnswer);
        }

        // 경기 초기화 — 점수를 비우고, 버저·간판·이펙트를 기본 상태로 되돌린다.
        public void ResetForRound()
        {
            // The submission flags are not reset here, so BeginQuestion must run before the next
            // question is judged.
            _cumulativeScore = 0;
            ClearAnswerNumber();
            RefreshScoreText();
            ShowDefaultEffect();
            ApplyBuzzerSprite(BuzzerSpriteBeforeAnswer);
        }

        // 문항 시작 — 미제출 상태로 되돌아가며, 간판과 이펙트도 기본 상태로 되돌린다.
        public void BeginQuestion()
        {
            _hasAnsweredCurrentQuestion = false;
            _lastAnswerWasCorrect = false;
            ClearAnswerNumber();
            SetClearSignActive(false);
            ShowDefaultEffect();
            ApplyBuzzerSprite(BuzzerSpriteBeforeAnswer);
        }

        // 플레이어 제출 결과 — 시간이 끝났을 때 점수 반영 여부만 결정한다.
        public void RecordAnswer(bool isCorrect)
        {
            _hasAnsweredCurrentQuestion = true;
            _lastAnswerWasCorrect = isCorrect;
        }

        // 제한 시간 종료 — 제출 및 정답 여부에 따라 오답·정답 이펙트를 출력하고 점수를 반영한다.
        public void ShowResultEffectAfterTimeExpired(int pointsPerCorrect)
        {
            // The sign is hidden before the early return, so it also goes away when nothing was
            // submitted.
            SetClearSignActive(false);

            // A missing submission is shown as wrong and scores nothing.
            if (!_hasAnsweredCurrentQuestion)
            {
                ShowAnswerResultEffect(false);
                return;
            }

            ShowAnswerResultEffect(_lastAnswerWasCorrect);

            // Points are added only here, never at submission, and the flags are not cleared
            // afterward. Call this once per question, or the same correct answer scores again.
            if (_lastAnswerWasCorrect)
            {
                AddScore(pointsPerCorrect);
            }
        }

        // 문항 진입 — 이펙트 0번(기본)만 활성
        public void ShowDefaultEffect()
        {
            SetActiveEffect(EffectIndexDefault);
        }

        // 문항 결과 출력 — 정답이면 정답 이펙트, 아니면 오답 이펙트
        public void ShowAnswerResultEffect(bool isCorrect)
        {
            SetActiveEffect(isCorrect ? EffectIndexCorrect : EffectIndexWrong);
        }

        // characterEffectImages[activeIndex]만 활성, 나머지 비활성
        private void SetActiveEffect(int activeIndex)
        {
            if (characterEffectImages == null)
            {
                return;
            }

            for (var effectIndex = 0; effectIndex < characterEffectImages.Length; effectIndex++)
            {
                var effectImage = characterEffectImages[effectIndex];
                if (effectImage != null)
                {
                    // Only the matching slot is shown. If the array is shorter than the index, for
                    // example two images with the correct index 2, every effect stays hidden.
                    effectImage.gameObject.SetActive(effectIndex == activeIndex);
                }
            }
        }

        // 답변 번호 표시를 지우고, 답변 표시 유무를 되돌린다.
        public void ClearAnswerNumber()
        {
            SetAnswerNumberDisplay(string.Empty);
            SetClearSignActive(false);
        }

        // 버저 이미지 교체, 선택 번호 표시, 답변 확정 표시 활성화
        public void ShowAnswerNumber(int choiceIndex, bool isCorrect)
        {
            // A later submission in the same question overwrites the earlier result, so only the
            // last choice counts.
            RecordAnswer(isCorrect);

            // 인덱스(0~3)을 화면 표시 번호(1~4)로 변환한다.
            var displayNumber = choiceIndex + 1;
            SetAnswerNumberDisplay(displayNumber.ToString());
            ApplyBuzzerSprite(BuzzerSpriteAfterAnswer);
            SetClearSignActive(true);
        }

        // 프리팹에 배열된 이미지 중 지정된 이미지를 교체한다.
        private void ApplyBuzzerSprite(int spriteIndex)
        {
            if (buzzerImage == null || buzzerSprites == null)
            {
                return;
            }

            // An out-of-range index or a null entry leaves the current sprite in place.
            if (spriteIndex < 0 || spriteIndex >= buzzerSprites.Length)
            {
                return;
            }

            var sprite = buzzerSprites[spriteIndex];
            if (sprite != null)
            {
                buzzerImage.sprite = sprite;
            }
        }

        // 답변 번호 숫자 표시. 숫자 표시 및 숨김 처리 (숨김 시 표시 부모도 같이 숨김)
        private void SetAnswerNumberDisplay(string text)
        {
            if (selectedAnswerNumberText == null)
            {
                return;
            }

            var hasText = !string.IsNullOrEmpty(text);
            selectedAnswerNumberText.text = hasText ? text : string.Empty;
            // An empty or null text also hides the parent, so the whole number badge disappears.
            SetAnswerNumberParentActive(hasText);
        }

        // 답변 번호 텍스트의 부모 오브젝트 활성/비활성
        private void SetAnswerNumberParentActive(bool active)
        {
            if (selectedAnswerNumberText == null)
            {
                return;
            }

            var parent = selectedAnswerNumberText.transform.parent;
            if (parent != null)
            {
                parent.gameObject.SetActive(active);
            }
        }

        // 간판 오브젝트 활성/비활성
        private void SetClearSignActive(bool active)
        {
            if (clearSignObject != null)
            {
                clearSignObject.SetActive(active);
            }
        }

        // 정답 점수 누적
        public void AddScore(int points)
        {
            // Zero or negative points change nothing and skip the text refresh, so scores can
            // never go down.
            if (points <= 0)
            {
                return;
            }

            _cumulativeScore += points;
            RefreshScoreText();
        }

        // 누적 점수 갱신
        public void RefreshScoreText()
        {
            if (cumulativeScoreText != null)
            {
                // For example, a score of 30 shows as "30점".
                cumulativeScoreText.text = _cumulativeScore + "점";
            }
        }
    }
}
