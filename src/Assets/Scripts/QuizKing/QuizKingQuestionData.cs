/*
 * Holds one quiz question with its correct answer and three wrong ones. GetShuffledAnswers returns
 * a new four-entry array in random order with null texts as empty strings, and CheckAnswer
 * compares the chosen text to ANSWER exactly.
 */
using System;

namespace QuizKing
{
    /// <summary>단일 문제 데이터. JSON: QUESTION, ANSWER, INCORRECT_ANSWER_1~3</summary>
    [Serializable]
    public class QuizKingQuestionData
    {
        public string QUESTION;
        public string ANSWER;
        public string INCORRECT_ANSWER_1;
        public string INCORRECT_ANSWER_2;
        public string INCORRECT_ANSWER_3;

        public string[] GetShuffledAnswers()
        {
            string[] answers = {
                ANSWER ?? "",
                INCORRECT_ANSWER_1 ?? "",
                INCORRECT_ANSWER_2 ?? "",
                INCORRECT_ANSWER_3 ?? ""
            };
            for (int i = answers.Length - 1; i > 0; i--)
            {
                int j = UnityEngine.Random.Range(0, i + 1);
                (answers[i], answers[j]) = (answers[j], answers[i]);
            }
            return answers;
        }

        /// <summary>
        /// Ordinal comparison is case-sensitive; any option whose text equals ANSWER counts as
        /// correct, and a null selection never matches.
        /// </summary>
        public bool CheckAnswer(string selectedAnswer) =>
            string.Equals(selectedAnswer, ANSWER ?? "", StringComparison.Ordinal);
    }
}
