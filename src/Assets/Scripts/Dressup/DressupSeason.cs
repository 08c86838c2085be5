using System;

namespace Dressup
{
    /// <summary>
    /// 계절 타입 열거형
    /// </summary>
    [Serializable]
    public enum DressupSeason
    {
        /// <summary>
        /// Spring is 0, running through the seasons to Winter at 3.
        /// </summary>
        Spring,    // 봄
        Summer,    // 여름
        Autumn,    // 가을
        Winter     // 겨울
    }
}
