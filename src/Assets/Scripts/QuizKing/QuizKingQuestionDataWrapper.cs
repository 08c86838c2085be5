/*
 * Wraps the question list in one serializable object with a questions array.
 */
using System;

namespace QuizKing
{
    [Serializable]
    public class QuizKingQuestionDataWrapper
    {
        public QuizKingQuestionData[] questions;
    }
}
