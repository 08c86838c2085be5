/*
 * Maps the Korean display names used as GameObject names to short item ids, so other code can
 * identify a piece from its object name alone. Each id is a category letter followed by a number:
 * a for hair, b for hat, c for fan, d for accessory, e for scarf, f for other, g for top and h for
 * bottom. The mapping is one private static dictionary, read only through
 * TryGetItemIdByObjectName.
 */
using System.Collections.Generic;

namespace Dressup
{
    /// <summary>
    /// 아이템 이름(한글) ↔ itemId 매핑.
    /// GameObject name → itemId 표준 아이템 식별자 역할.
    /// </summary>
    public static class DressupItemCatalog
    {
        #region Item IDs

        // 헤어 (a-x)
        public const string IdHairSideBun = "a-1";
        public const string IdHairBelowEar = "a-2";
        public const string IdHairTwinBuns = "a-3";
        public const string IdHairLongStraight = "a-4";
        public const string IdHairDaenggi = "a-5";
        public const string IdHairLongWavy = "a-6";
        public const string IdHairBob = "a-7";
        public const string IdHairHalfUp = "a-8";

        // 모자 (b-x)
        public const string IdHatNambawi = "b-1";
        public const string IdHatAyam = "b-2";
        public const string IdHatPungcha = "b-3";
        public const string IdHatJokduri = "b-4";

        // 부채 (c-x)
        public const string IdFan1 = "c-1";
        public const string IdFan2 = "c-2";
        public const string IdFanTaegeuk = "c-3";

        // 악세사리 (d-x)
        public const string IdAccRing = "d-1";
        public const string IdAccGlasses = "d-2";
        public const string IdAccEarrings = "d-3";
        public const string IdAccBlush = "d-4";

        // 목도리 (e-x)
        public const string IdScarf1 = "e-1";
        public const string IdScarf2 = "e-2";

        // 기타 (f-x)
        public const string IdOtherAzaleaTray = "f-1";
        public const string IdOtherChrysanthemumBasket = "f-2";
        public const string IdOtherAzaleaFlower = "f-3";
        public const string IdOtherChrysanthemumFlower = "f-4";
        public const string IdOtherBokjori = "f-5";
        public const string IdOtherBokjumoni = "f-6";

        // 상의 (g-x)
        public const string IdTopGreenDangui = "g-1";
        public const string IdTopFurJeogori = "g-2";
        public const string IdTopYellowJeogori = "g-3";
        public const string IdTopSaekdongJeogori = "g-4";
        public const string IdTopFlowerJeogori = "g-5";
        public const string IdTopRedJeogori = "g-6";
        public const string IdTopWhiteBlueJeogori = "g-7";
        public const string IdTopPinkFlowerJeogori = "g-8";

        // 하의 (h-x)
        public const string IdBottomGreenSkirt = "h-1";
        public const string IdBottomCrimsonSkirt = "h-2";
        public const string IdBottomYellowSkirt = "h-3";
        public const string IdBottomBlueSkirt = "h-4";
        public const string IdBottomPurpleSkirt = "h-5";
        public const string IdBottomPinkSkirt = "h-6";
        public const string IdBottomPinkFlowerSkirt = "h-7";

        #endregion

        /// <summary>
        /// Keys must match object names exactly. The default comparer is ordinal and
        /// case-sensitive, so a trailing space or the "(Clone)" suffix Unity adds on Instantiate
        /// finds no entry. A duplicate key would make this initializer throw the first time the
        /// class is used, so each name may appear only once. Several names may share one id: the
        /// bare fan and scarf names are aliases for IdFan1 and IdScarf1.
        /// </summary>
        static readonly Dictionary<string, string> NameToItemId = new Dictionary<string, string>
        {
            // 헤어
            { "쪽머리", IdHairSideBun },
            { "귀밑머리", IdHairBelowEar },
            { "양갈래 만두머리", IdHairTwinBuns },
            { "긴 생머리", IdHairLongStraight },
            { "댕기 머리", IdHairDaenggi },
            { "긴머리 웨이브", IdHairLongWavy },
            { "단발머리", IdHairBob },
            { "반묶음머리", IdHairHalfUp },
            // 모자
            { "남바위", IdHatNambawi },
            { "아얌", IdHatAyam },
            { "풍차", IdHatPungcha },
            { "족두리", IdHatJokduri },
            // 부채
            { "부채 1", IdFan1 },
            { "부채 2", IdFan2 },
            { "태극선", IdFanTaegeuk },
            { "부채", IdFan1 },
            // 악세사리
            { "가락지", IdAccRing },
            { "안경", IdAccGlasses },
            { "귀걸이", IdAccEarrings },
            { "볼터치", IdAccBlush },
            // 목도리
            { "목도리 1", IdScarf1 },
            { "목도리 2", IdScarf2 },
            { "목도리", IdScarf1 },
            // 기타
            { "진달래 나무 채반", IdOtherAzaleaTray },
            { "국화 바구니", IdOtherChrysanthemumBasket },
            { "진달래 1송이", IdOtherAzaleaFlower },
            { "국화 1송이", IdOtherChrysanthemumFlower },
            { "복조리", IdOtherBokjori },
            { "복주머니", IdOtherBokjumoni },
            // 상의
            { "초록 당의", IdTopGreenDangui },
            { "털 저고리", IdTopFurJeogori },
            { "노란 저고리", IdTopYellowJeogori },
            { "색동 저고리", IdTopSaekdongJeogori },
            { "꽃무늬 저고리", IdTopFlowerJeogori },
            { "빨간 저고리", IdTopRedJeogori },
            { "흰+파 저고리", IdTopWhiteBlueJeogori },
            { "분홍꽃 저고리", IdTopPinkFlowerJeogori },
            // 하의
            { "초록 치마", IdBottomGreenSkirt },
            { "다홍 치마", IdBottomCrimsonSkirt },
            { "노란 치마", IdBottomYellowSkirt },
            { "파란 치마", IdBottomBlueSkirt },
            { "보라 치마", IdBottomPurpleSkirt },
            { "분홍 치마", IdBottomPinkSkirt },
            { "분홍꽃 치마", IdBottomPinkFlowerSkirt }
        };

        /// <summary>
        /// GameObject 이름(한글)으로 itemId 조회.
        /// </summary>
        public static bool TryGetItemIdByObjectName(string objectName, out string id)
        {
            // Null and empty names are rejected here because Dictionary.TryGetValue throws on a
            // null key. In that case id is set to null.
            if (string.IsNullOrEmpty(objectName))
            {
                id = null;
                return false;
            }
            // On a miss, TryGetValue sets id to null and returns false. For example, "부채 3" has no
            // entry.
            return NameToItemId.TryGetValue(objectName, out id);
        }
    }
}
