/*
 * Scripts the two NPC opponents and relays the player's answers during a quiz round. BeginRound
 * must come first: it fixes the round size, chooses in advance which question indices each NPC
 * gets right (five and seven, capped at the question count) and resets all three characters.
 * OnQuestionStarted then resets them for the question and schedules each NPC answer after its own
 * random delay. OnQuestionTimeExpired triggers the result effects, and GetRankLabels ranks the
 * three cumulative scores.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace QuizKing
{
    /// <summary>
    /// 퀴즈킹 플레이 화면의 NPC·플레이어 점수와 캐릭터 연출을 총괄합니다.
    /// </summary>
    public class QuizKingPlayCharactersController : MonoBehaviour
    {
        /// <summary>
        /// Points passed to each character when results show; 50 and 70 equal the NPC correct
        /// counts 5 and 7 times this value.
        /// </summary>
        public const int PointsPerCorrect = 10;
        public const int Npc1TargetScore = 50;
        public const int Npc2TargetScore = 70;
        private const int Npc1TargetCorrectCount = 5;
        private const int Npc2TargetCorrectCount = 7;

        [Header("캐릭터")]
        public QuizKingPlayCharacter npc1Character;
        public QuizKingPlayCharacter npc2Character;
        public QuizKingPlayCharacter playerCharacter;

        [Header("NPC 답변 지연 (초) — 문제 시작 후 경과 시간")]
        [Tooltip("문제가 시작된 뒤 NPC가 답하기까지 최소 대기(초).")]
        public float npcAnswerDelayMin = 2f;
        [Tooltip("문제가 시작된 뒤 NPC가 답하기까지 최대 대기(초).")]
        public float npcAnswerDelayMax = 6f;

        public int Npc1Score => npc1Character != null ? npc1Character.CumulativeScore : 0;
        public int Npc2Score => npc2Character != null ? npc2Character.CumulativeScore : 0;
        public int PlayerScore => playerCharacter != null ? playerCharacter.CumulativeScore : 0;

        /// <summary>
        /// Zero until BeginRound runs; while zero, questions start without NPC answers.
        /// </summary>
        private int _totalQuestions;
        /// <summary>
        /// Question indices the NPC answers correctly this round, chosen once in BeginRound.
        /// </summary>
        private HashSet<int> _npc1CorrectQuestionIndices = new HashSet<int>();
        private HashSet<int> _npc2CorrectQuestionIndices = new HashSet<int>();
        /// <summary>
        /// Handles of pending NPC answers, kept so a new question or OnDisable can stop them.
        /// </summary>
        private Coroutine _npc1AnswerRoutine;
        private Coroutine _npc2AnswerRoutine;

        public void BeginRound(int totalQuestions)
        {
            // A negative count becomes 0, which gives empty correct sets.
            _totalQuestions = Mathf.Max(0, totalQuestions);
            _npc1CorrectQuestionIndices = PickCorrectQuestionIndices(_totalQuestions, Npc1TargetCorrectCount);
            _npc2CorrectQuestionIndices = PickCorrectQuestionIndices(_totalQuestions, Npc2TargetCorrectCount);
            npc1Character?.ResetForRound();
            npc2Character?.ResetForRound();
            playerCharacter?.ResetForRound();
        }

        public void OnQuestionStarted(int questionIndex, int correctChoiceIndex)
        {
            // Stops answers still pending from the previous question so a late NPC answer cannot
            // appear on this one.
            StopNpcAnswerRoutines();
            npc1Character?.BeginQuestion();
            npc2Character?.BeginQuestion();
            playerCharacter?.BeginQuestion();
            npc1Character?.ClearAnswerNumber();
            npc2Character?.ClearAnswerNumber();
            playerCharacter?.ClearAnswerNumber();

            // Characters are cleared even without a round; only the NPC answers need BeginRound.
            if (_totalQuestions <= 0) return;

            bool npc1ShouldBeCorrect = _npc1CorrectQuestionIndices.Contains(questionIndex);
            bool npc2ShouldBeCorrect = _npc2CorrectQuestionIndices.Contains(questionIndex);
            // A planned-correct NPC picks correctChoiceIndex, otherwise one of the other three of
            // four choices.
            int npc1ChoiceIndex = PickChoiceIndex(correctChoiceIndex, npc1ShouldBeCorrect);
            int npc2ChoiceIndex = PickChoiceIndex(correctChoiceIndex, npc2ShouldBeCorrect);
            // Each NPC gets its own delay, so their answer order varies from question to question.
            float npc1Delay = GetRandomNpcAnswerDelay();
            float npc2Delay = GetRandomNpcAnswerDelay();

            _npc1AnswerRoutine = StartCoroutine(
                PlayNpcAnswerAfterDelay(npc1Character, npc1ChoiceIndex, npc1ShouldBeCorrect, npc1Delay));
            _npc2AnswerRoutine = StartCoroutine(
                PlayNpcAnswerAfterDelay(npc2Character, npc2ChoiceIndex, npc2ShouldBeCorrect, npc2Delay));
        }

        private float GetRandomNpcAnswerDelay()
        {
            // Inverted inspector values are swapped; float Random.Range includes both ends, so 2
            // and 6 give any delay from 2 to 6 seconds.
            float minDelay = Mathf.Min(npcAnswerDelayMin, npcAnswerDelayMax);
            float maxDelay = Mathf.Max(npcAnswerDelayMin, npcAnswerDelayMax);
            return Random.Range(minDelay, maxDelay);
        }

        public void OnPlayerAnswered(int choiceIndex, bool isCorrect)
        {
            if (playerCharacter == null) return;
            playerCharacter.ShowAnswerNumber(choiceIndex, isCorrect);
        }

        public void OnQuestionTimeExpired()
        {
            npc1Character?.ShowResultEffectAfterTimeExpired(PointsPerCorrect);
            npc2Character?.ShowResultEffectAfterTimeExpired(PointsPerCorrect);
            playerCharacter?.ShowResultEffectAfterTimeExpired(PointsPerCorrect);

            // 플레이어만 시간 초과 시점에도 지금 문제가 정답이면 다른 동물과 동일하게 등수 계산에 포함합니다.
            if (playerCharacter != null && playerCharacter.WasCorrectOnCurrentQuestion)
            {
                QuizKingGameManager.instance?.RegisterCorrectAnswer();
            }
        }

        public void GetRankLabels(out string npc1Rank, out string npc2Rank, out string playerRank)
        {
            // Scores are read once so all three places come from the same values.
            int npc1Score = Npc1Score;
            int npc2Score = Npc2Score;
            int playerScore = PlayerScore;
            npc1Rank = QuizKingGameOver.FormatRankLabel(GetPlace(npc1Score, npc2Score, playerScore, npc1Score));
            npc2Rank = QuizKingGameOver.FormatRankLabel(GetPlace(npc1Score, npc2Score, playerScore, npc2Score));
            playerRank = QuizKingGameOver.FormatRankLabel(GetPlace(npc1Score, npc2Score, playerScore, playerScore));
        }

        private static int GetPlace(int npc1Score, int npc2Score, int playerScore, int targetScore)
        {
            // Place is 1 plus the number of strictly higher scores, so ties share a place: scores
            // 70, 50 and 70 give places 1, 3 and 1.
            int place = 1;
            if (npc1Score > targetScore) place++;
            if (npc2Score > targetScore) place++;
            if (playerScore > targetScore) place++;
            return place;
        }

        private IEnumerator PlayNpcAnswerAfterDelay(
            QuizKingPlayCharacter character,
            int choiceIndex,
            bool isCorrect,
            float delaySeconds)
        {
            // A zero or negative delay shows the answer in the same frame the coroutine starts.
            if (delaySeconds > 0f)
            {
                yield return new WaitForSeconds(delaySeconds);
            }

            // The character is checked after the wait, just before its answer is shown.
            if (character == null) yield break;
            character.ShowAnswerNumber(choiceIndex, isCorrect);
        }

        private void StopNpcAnswerRoutines()
        {
            if (_npc1AnswerRoutine != null)
            {
                StopCoroutine(_npc1AnswerRoutine);
                _npc1AnswerRoutine = null;
            }
            if (_npc2AnswerRoutine != null)
            {
                StopCoroutine(_npc2AnswerRoutine);
                _npc2AnswerRoutine = null;
            }
        }

        private static HashSet<int> PickCorrectQuestionIndices(int totalQuestions, int correctCount)
        {
            var result = new HashSet<int>();
            // Empty when there are no questions or no target count.
            if (totalQuestions <= 0 || correctCount <= 0) return result;

            // Caps the count, so a 3-question round gives each NPC all 3 indices.
            int safeCount = Mathf.Min(correctCount, totalQuestions);
            var indices = new List<int>(totalQuestions);
            for (int i = 0; i < totalQuestions; i++)
            {
                indices.Add(i);
            }

            // 피셔-예이츠 셔플
            for (int i = indices.Count - 1; i > 0; i--)
            {
                // Integer Random.Range excludes i + 1, so j covers 0 to i and every ordering is
                // equally likely.
                int j = Random.Range(0, i + 1);
                int tmp = indices[i];
                indices[i] = indices[j];
                indices[j] = tmp;
            }

            // The first safeCount shuffled indices are distinct, e.g. 7 of 0 to 9 for the second
            // NPC in a 10-question round.
            for (int i = 0; i < safeCount; i++)
            {
                result.Add(indices[i]);
            }
            return result;
        }

        private static int PickChoiceIndex(int correctChoiceIndex, bool shouldBeCorrect)
        {
            if (shouldBeCorrect)
            {
                return correctChoiceIndex;
            }

            // Assumes four choices numbered 0 to 3; a correct index outside that range leaves all
            // four as wrong candidates.
            var wrongChoiceIndices = new List<int>(3);
            for (int i = 0; i < 4; i++)
            {
                if (i == correctChoiceIndex) continue;
                wrongChoiceIndices.Add(i);
            }

            if (wrongChoiceIndices.Count <= 0)
            {
                return correctChoiceIndex;
            }

            // Each wrong choice is equally likely.
            return wrongChoiceIndices[Random.Range(0, wrongChoiceIndices.Count)];
        }

        private void OnDisable()
        {
            // Pending NPC answers are dropped when the controller is disabled.
            StopNpcAnswerRoutines();
        }
    }
}
