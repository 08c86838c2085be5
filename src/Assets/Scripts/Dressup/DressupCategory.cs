using System;

namespace Dressup
{
    [Serializable]
    public enum DressupCategory
    {
        Hair,      // 머리
        Top,       // 상의
        Bottom,    // 하의
        Accessory, // 소품
        /// <summary>
        /// Value 4 is skipped, so Glass is 6 and DoubleRing is 11.
        /// </summary>
        HairAccessory = 5, // 머리-부가
        Glass, // 안경
        Scarf, // 목도리
        Ring, // 반지
        Makeup, // 화장
        Earrings, // 귀걸이
        DoubleRing, // 쌍가락지
    }
}
