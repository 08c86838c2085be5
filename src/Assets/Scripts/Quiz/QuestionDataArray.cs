/*
 * Serializable holder for a question array, shaped like QuestionDataWrapper for JsonUtility.
 */
using UnityEngine;

namespace Quiz
{
    [System.Serializable]
    public class QuestionDataArray
    {
        public QuestionData[] questions;
    }
} 
