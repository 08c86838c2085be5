/*
 * Holds one quiz question as read from JSON: the correct answer, three wrong answers and extra
 * text fields. The wrapper type's single array field lets JsonUtility parse a list of questions.
 * GetShuffledAnswers returns the four answers in random order, and CheckAnswer compares a choice
 * with ANSWER.
 */
using UnityEngine;
using System;

namespace Quiz
{
    [System.Serializable]
    public class QuestionData
    {
        public string QUESTION;
        public string ANSWER;
        public string INCORRECT_ANSWER_1;
        public string INCORRECT_ANSWER_2;
        public string INCORRECT_ANSWER_3;
        public string URL;
        public string HOLIDAY;
        public string HEADWORD;

        public string[] GetShuffledAnswers()
        {
            string[] answers = new string[]
            {
                ANSWER,
                INCORRECT_ANSWER_1,
                INCORRECT_ANSWER_2,
                INCORRECT_ANSWER_3,
            };
            
            // Fisher–Yates shuffle: the int overload of Range excludes its upper bound, so slot i
            // swaps with an index from 0 to i inclusive, and every order of the four answers is
            // equally likely.
            for (int i = answers.Length - 1; i > 0; i--)
            {
                int random = UnityEngine.Random.Range(0, i + 1);
                string temp = answers[i];
                answers[i] = answers[random];
                answers[random] = temp;
            }
            
            return answers;
        }

        public bool CheckAnswer(string selectedAnswer)
        {
            return selectedAnswer == ANSWER;
        }
    }

    [System.Serializable]
    public class QuestionDataWrapper
    {
        public QuestionData[] questions;
    }
} 
