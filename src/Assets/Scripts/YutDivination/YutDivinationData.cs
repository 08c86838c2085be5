/*
 * A plain serializable record holding four code strings and one result text.
 */
using UnityEngine;

namespace YutDivination
{
    [System.Serializable] // JSON 직렬화 지원
    public class YutDivinationData
    {
        public string code;
        public string code1;
        public string code2;
        public string code3;
        public string result; // 해석 결과
    }
}
