/*
 * Builds the result screen for a finished dish. ShowScoreBoard finds the step components under
 * GamePlay.instance and asks each for a tier tag. It joins the tags into a key such as
 * "A1+B2+C2+D1" and reads a score and message from a static table of 54 combinations (3
 * soup-ingredient × 2 boiling × 3 noodle × 3 decoration tiers). It then sets the topping-pair
 * image from a name-keyed sprite map built in Awake, the soup images from a priority index over
 * step 1's ingredients, and the noodle background from step 3's noodle index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace NaengmyeonGame
{
    public class GameOver : MonoBehaviour
    {
        [Header("고명 조합 스프라이트 (에셋 이름 = 조합 키)")]
        [Tooltip("각 Sprite의 이름(파일/에셋명)이 데코 2개 조합과 일치해야 합니다. 예: \"달걀_고기\". 선택 순서 무관: 정렬 키·A_B·B_A 순으로 탐색합니다.")]
        public Sprite[] decorationSprites;

        /// <summary>
        /// Built once in Awake from decorationSprites and keyed by each sprite's asset name. The
        /// ordinal comparer means a key matches only on exact characters, so names differing only
        /// in case are different keys.
        /// </summary>
        private Dictionary<string, Sprite> _decorationSpriteByAssetName;

        private const string DecorationComboSeparator = "_";

        private void Awake()
        {
            // Pair lookups in ShowScoreBoard see only the sprites assigned before Awake. Later
            // changes to decorationSprites are not reflected unless this method runs again.
            RebuildDecorationSpriteMap();
        }

        private void RebuildDecorationSpriteMap()
        {
            // A null array leaves the map empty, and TryGetDecorationComboSprite then returns
            // false, so the pair image is hidden.
            _decorationSpriteByAssetName = new Dictionary<string, Sprite>(StringComparer.Ordinal);
            if (decorationSprites == null) return;
            foreach (Sprite s in decorationSprites)
            {
                if (s == null || string.IsNullOrEmpty(s.name)) continue;
                // The indexer assignment means two sprites with the same name do not throw; the
                // later one in the array replaces the earlier one.
                _decorationSpriteByAssetName[s.name] = s;
            }
        }

        /// <summary>두 데코 이름을 순서 무관 동일 키(알파벳순 A_B)로 만든다.</summary>
        public static string MakeSortedDecorationComboKey(string a, string b)
        {
            // A null or empty name gives a null key, which TryGetDecorationComboSprite skips
            // before trying its fallbacks.
            if (string.IsNullOrEmpty(a) || string.IsNullOrEmpty(b)) return null;
            // The ordinal compare makes the key independent of argument order: ("b","a") and
            // ("a","b") both give "a_b", and equal names give "a_a".
            return string.Compare(a, b, StringComparison.Ordinal) <= 0
                ? a + DecorationComboSeparator + b
                : b + DecorationComboSeparator + a;
        }

        private bool TryGetDecorationComboSprite(string nameA, string nameB, out Sprite sprite)
        {
            sprite = null;
            // With no map or an empty map it returns false, and ApplyToppingPairResultImage then
            // disables the image.
            if (_decorationSpriteByAssetName == null || _decorationSpriteByAssetName.Count == 0) return false;

            string sortedKey = MakeSortedDecorationComboKey(nameA, nameB);
            // The sorted key is tried first because it is the one form that is the same for both
            // selection orders.
            if (!string.IsNullOrEmpty(sortedKey) && _decorationSpriteByAssetName.TryGetValue(sortedKey, out sprite))
                return sprite != null;

            // These fallbacks run when the sorted key misses. One of the two strings is the
            // unsorted order, so an asset named "b_a" is still found for ("a","b"). When a name is
            // empty, they also try keys such as "_b".
            string fwd = nameA + DecorationComboSeparator + nameB;
            if (_decorationSpriteByAssetName.TryGetValue(fwd, out sprite)) return sprite != null;

            string rev = nameB + DecorationComboSeparator + nameA;
            return _decorationSpriteByAssetName.TryGetValue(rev, out sprite) && sprite != null;
        }

        /// <summary>
        /// The key is the four tier tags in fixed A, B, C, D order joined with '+'. Every
        /// combination of A1–A3, B1–B2, C1–C3 and D1–D3 has an entry. Any other tag value misses
        /// the lookup, and ShowScoreBoard then shows score 0.
        /// </summary>
        private static readonly Dictionary<string, (int score, string message)> ComboTable =
            new Dictionary<string, (int, string)>(StringComparer.Ordinal)
        {
            { "A1+B1+C1+D1", (70,  "국물을 잘못 끓인 것\n같고 면은 쫄깃해요.") },
            { "A1+B1+C1+D2", (60,  "국물을 잘못 끓인 것\n같고 면은 쫄깃해요.\n고명도 특이해요.") },
            { "A1+B1+C1+D3", (50,  "국물을 잘못 끓인 것\n같고 면은 쫄깃해요.\n고명이 이상해요.") },
            { "A1+B1+C2+D1", (90,  "국물을 잘못 끓인 것 같지만,\n맛있는 냉면이에요!") },
            { "A1+B1+C2+D2", (80,  "국물을 잘못 끓인 것 같고\n고명이 특이하지만,\n맛있는 냉면이에요!") },
            { "A1+B1+C2+D3", (70,  "국물을 잘못 끓인 것 같고,\n고명이 이상한 것 같아요.") },
            { "A1+B1+C3+D1", (70,  "면과 국물을\n잘못 끓인 것 같아요.") },
            { "A1+B1+C3+D2", (60,  "면과 국물을\n잘못 끓인 것 같고\n고명이 특이한 것 같아요.") },
            { "A1+B1+C3+D3", (50,  "면과 국물을\n잘못 끓인 것 같고\n고명이 이상한 것 같아요.") },
            { "A1+B2+C1+D1", (80,  "면은 좀 딱딱하지만\n맛있는 냉면이에요!") },
            { "A1+B2+C1+D2", (70,  "면은 좀 딱딱하고,\n고명이 특이해요.") },
            { "A1+B2+C1+D3", (60,  "면은 좀 딱딱하고,\n고명이 이상해요.") },
            { "A1+B2+C2+D1", (100, "완벽한 냉면이에요!") },
            { "A1+B2+C2+D2", (90,  "고명이 특이하지만,\n맛있는 냉면이에요!") },
            { "A1+B2+C2+D3", (80,  "고명이 이상하지만,\n맛있는 냉면이에요!") },
            { "A1+B2+C3+D1", (80,  "면이 너무 불어버렸지만\n맛있는 냉면이에요.") },
            { "A1+B2+C3+D2", (70,  "면이 너무 불어버렸고\n고명이 특이해요.") },
            { "A1+B2+C3+D3", (60,  "면이 너무 불어버렸고\n고명이 이상해요.") },
            { "A2+B1+C1+D1", (60,  "국물 재료가 조금 이상하고,\n국물을 잘못 끓인 것 같아요.\n면은 참 쫄깃해요.") },
            { "A2+B1+C1+D2", (50,  "국물 재료가 조금 이상하고,\n국물을 잘못 끓인 것 같아요.\n면은 참 쫄깃해요.\n고명이 특이해요.") },
            { "A2+B1+C1+D3", (40,  "국물 재료가 조금 이상하고,\n국물을 잘못 끓인 것 같아요.\n면은 참 쫄깃해요.\n고명이 이상해요.") },
            { "A2+B1+C2+D1", (80,  "국물 재료가 조금 이상하고,\n국물을 잘못 끓인 것 같아요.\n고명도 특이해요.") },
            { "A2+B1+C2+D2", (70,  "국물 재료가 조금 이상하고,\n국물을 잘못 끓인 것 같아요.\n고명도 특이해요.") },
            { "A2+B1+C2+D3", (60,  "국물 재료가 조금 이상하고,\n국물을 잘못 끓인 것 같아요.\n고명도 이상해요.") },
            { "A2+B1+C3+D1", (60,  "국물 재료가 조금 이상하고,\n면과 국물을 잘못\n끓인 것 같아요.") },
            { "A2+B1+C3+D2", (50,  "국물 재료가 조금 이상하고,\n면과 국물을 잘못\n 끓인 것 같아요.\n고명이 특이해요.") },
            { "A2+B1+C3+D3", (40,  "국물 재료가 조금 이상하고,\n 면과 국물을 잘못\n끓인 것 같아요.\n고명이 이상해요.") },
            { "A2+B2+C1+D1", (70,  "국물 재료가 조금\n이상하지만\n면은 참 쫄깃해요.") },
            { "A2+B2+C1+D2", (60,  "국물 재료가 조금\n이상하지만\n면은 참 쫄깃해요.") },
            { "A2+B2+C1+D3", (50,  "국물 재료가 조금\n이상하지만\n면은 참 쫄깃해요.") },
            { "A2+B2+C2+D1", (90,  "국물 재료가 조금\n이상하지만\n맛있는 냉면이에요!") },
            { "A2+B2+C2+D2", (80,  "국물 재료가 조금\n이상하지만\n맛있는 냉면이에요!") },
            { "A2+B2+C2+D3", (70,  "국물 재료가 조금 이상하고,\n고명이 특이하지만\n맛있는 냉면이에요.") },
            { "A2+B2+C3+D1", (70,  "국물 재료가 조금 이상하고,\n면이 너무 불어버렸어요.") },
            { "A2+B2+C3+D2", (60,  "국물 재료가 조금 이상하고,\n면이 너무 불어버렸어요.\n고명이 특이해요.") },
            { "A2+B2+C3+D3", (50,  "국물 재료가 조금 이상하고,\n면이 너무 불어버렸어요.\n고명이 이상해요.") },
            { "A3+B1+C1+D1", (50,  "국물 재료가 이상하고,\n국물을 잘못 끓인 것 같아요.") },
            { "A3+B1+C1+D2", (40,  "국물 재료가 이상하고,\n국물을 잘못 끓인 것 같아요.\n고명도 특이해요.") },
            { "A3+B1+C1+D3", (30,  "국물 재료가 이상하고,\n국물을 잘못 끓인 것 같아요.\n고명도 이상해요.") },
            { "A3+B1+C2+D1", (70,  "국물 재료가 이상하고,\n국물을 잘못 끓인 것 같아요.") },
            { "A3+B1+C2+D2", (60,  "국물 재료가 이상하고,\n국물을 잘못 끓인 것 같아요.\n고명도 특이해요.") },
            { "A3+B1+C2+D3", (50,  "국물 재료가 이상하고,\n국물을 잘못 끓인 것 같아요.\n고명도 이상해요.") },
            { "A3+B1+C3+D1", (50,  "국물 재료가 이상하고,\n면과 국물을 잘못 끓인 것 같아요.") },
            { "A3+B1+C3+D2", (40,  "국물 재료가 이상하고,\n면과 국물을 잘못\n끓인 것 같아요.\n고명도 특이해요.") },
            { "A3+B1+C3+D3", (30,  "국물 재료가 이상하고,\n면과 국물을 잘못\n끓인 것 같아요.\n고명도 이상해요.") },
            { "A3+B2+C1+D1", (60,  "국물 재료가 이상하고,\n면은 참 쫄깃해요.") },
            { "A3+B2+C1+D2", (50,  "국물 재료가 이상하고,\n면은 참 쫄깃해요.\n고명도 특이해요.") },
            { "A3+B2+C1+D3", (40,  "국물 재료가 이상하고,\n면은 참 쫄깃해요.\n고명도 이상해요.") },
            { "A3+B2+C2+D1", (80,  "국물 재료가 이상하지만,\n잘 끓인 냉면이에요!") },
            { "A3+B2+C2+D2", (70,  "국물 재료가 이상하고\n고명이 특이하지만,\n잘 끓인 냉면이에요.") },
            { "A3+B2+C2+D3", (60,  "국물 재료와 고명이\n조금 이상해요.") },
            { "A3+B2+C3+D1", (60,  "국물 재료가 이상하고,\n면이 너무 불어버렸어요.") },
            { "A3+B2+C3+D2", (50,  "국물 재료랑 고명이 특이하고,\n면이 너무 불어버렸어요.") },
            { "A3+B2+C3+D3", (40,  "국물 재료랑 고명이 이상하고,\n면이 너무 불어버렸어요.") },
        };

        [Header("Result UI")]
        public TextMeshProUGUI scoreText;
        public TextMeshProUGUI messageText;
        [Tooltip("고명 2개 조합 결과 이미지")]
        [SerializeField] private Image resultToppingPairImage;

        [Header("육수/국물 결과 (GameStep_1 선택 재료 매칭, GameStep_2 트리거와 동일 우선순위)")]
        [Tooltip("인덱스 0: 기본. 1: 초콜릿 포함. 2: 딸기 포함(초콜릿 없음). 3: 아이스크림만(위 둘 없음). 배열 길이에 맞게 클램프.")]
        public Sprite[] soupBottomSprites;
        [Tooltip("soupBottomSprites와 동일 인덱스 규칙")]
        public Sprite[] soupUpperSprites;
        [SerializeField] private Image soupBottomImage;
        [SerializeField] private Image soupUpperImage;

        [Header("면 배경 (GameStep_3 면 인덱스와 대응, 선택)")]
        public Sprite[] noodleBgSprites;
        [SerializeField] private Image noodleBgImage;

        public void ShowScoreBoard()
        {
            // Passing true includes inactive objects, so steps already hidden after being played
            // are still found. The first match in hierarchy order is used.
            GameStep_1 step1 = Naengmyeon.GamePlay.instance.GetComponentInChildren<GameStep_1>(true);
            GameStep_2 step2 = Naengmyeon.GamePlay.instance.GetComponentInChildren<GameStep_2>(true);
            GameStep_3 step3 = Naengmyeon.GamePlay.instance.GetComponentInChildren<GameStep_3>(true);
            GameStep_3_2 step3_2 = Naengmyeon.GamePlay.instance.GetComponentInChildren<GameStep_3_2>(true);
            GameStep_4 step4 = Naengmyeon.GamePlay.instance.GetComponentInChildren<GameStep_4>(true);

            // These fallbacks for a missing step combine to "A3+B1+C1+D3", which the table scores
            // as 30.
            string soupIngredientTag = step1 != null ? step1.GetSoupIngredientTier() : "A3";
            string cookingTag = step2 != null ? step2.GetCookingTierTag() : "B1";
            // The noodle tier comes from GameStep_3_2. GameStep_3 is used only for the background
            // index below.
            string noodleCookingTag = step3_2 != null ? step3_2.GetCookingTierTag() : "C1";
            string decorationTag = step4 != null ? step4.GetDecorationTag() : "D3";

            string comboKey = $"{soupIngredientTag}+{cookingTag}+{noodleCookingTag}+{decorationTag}";
            Debug.Log($"comboKey: {comboKey}");

            // The tuple's score goes to scoreText as a plain integer string and the message goes
            // to messageText unchanged, including its embedded line breaks.
            if (ComboTable.TryGetValue(comboKey, out var result))
            {
                if (scoreText != null)   scoreText.text   = result.score.ToString();
                if (messageText != null) messageText.text = result.message;
            }
            else
            {
                // Used for any key absent from ComboTable, such as a tier tag outside the table's
                // ranges.
                if (scoreText != null)   scoreText.text   = "0";
                if (messageText != null) messageText.text = "조합에 대한 메시지가 없습니다.";
            }

            // The images are updated whether or not the combo key was found.
            ApplyToppingPairResultImage(step4);
            ApplySoupSpritesFromStep1(step1);
            ApplyNoodleBgFromStep3(step3);
        }

        /// <summary>GameStep_1 선택 재료에서 국물 위/아래 스프라이트 통합 인덱스 (GameStep_2와 규칙 일치)</summary>
        private static int ResolveSoupSpriteIndexFromStep1(GameStep_1 step1)
        {
            // Index 0 is the default sprite, also used when step 1 is missing or has no picks.
            if (step1 == null || step1.cookedIngredients == null || step1.cookedIngredients.Count == 0) return 0;

            List<string> c = step1.cookedIngredients;
            // The check order sets priority. A list holding both the strawberry and ice-cream
            // names returns 2, following the same chocolate, strawberry, ice-cream order as the
            // pot trigger in GameStep_2.
            if (c.Contains("초콜릿")) return 1;
            if (c.Contains("딸기")) return 2;
            if (c.Contains("아이스크림")) return 3;
            return 0;
        }

        private void ApplySoupSpritesFromStep1(GameStep_1 step1)
        {
            int idx = ResolveSoupSpriteIndexFromStep1(step1);
            SetImageSpriteFromArray(soupBottomImage, soupBottomSprites, idx);
            SetImageSpriteFromArray(soupUpperImage, soupUpperSprites, idx);
            // The Icecream child is toggled separately from the index. Chocolate plus ice cream
            // gives index 1 but still shows the child.
            ApplySoupBottomIcecreamChildrenActive(step1);
        }

        /// <summary>아이스크림 선택 여부에 따라 국물 아래 이미지의 Icecream 자식 표시</summary>
        private void ApplySoupBottomIcecreamChildrenActive(GameStep_1 step1)
        {
            if (soupBottomImage == null) return;
            // Find with a plain name searches only direct children, so the object must be named
            // exactly "Icecream" and sit directly under soupBottomImage.
            Transform icecream = soupBottomImage.transform.Find("Icecream");
            if (icecream == null) return;
            bool hasIcecream = step1 != null && step1.cookedIngredients != null && step1.cookedIngredients.Contains("아이스크림");
            icecream.gameObject.SetActive(hasIcecream);
        }

        private static void SetImageSpriteFromArray(Image target, Sprite[] sprites, int index)
        {
            if (target == null || sprites == null || sprites.Length == 0) return;
            // Clamping keeps the index in range: index 3 with a 2-element array uses element 1,
            // and a negative index uses element 0.
            int i = Mathf.Clamp(index, 0, sprites.Length - 1);
            Sprite s = sprites[i];
            // A null entry leaves the target's current sprite and enabled state as they were.
            if (s == null) return;
            target.sprite = s;
            target.enabled = true;
        }

        /// <summary>GameStep_3 선택 면 타입 인덱스로 배경 스프라이트 교체</summary>
        private void ApplyNoodleBgFromStep3(GameStep_3 step3)
        {
            if (noodleBgImage == null || noodleBgSprites == null || noodleBgSprites.Length == 0) return;
            // Without step 3 the first background is used.
            int idx = step3 != null ? step3.GetSelectedNoodleTypeIndex() : 0;
            SetImageSpriteFromArray(noodleBgImage, noodleBgSprites, idx);
        }

        /// <summary>GameStep_4 선택 2종 → 스프라이트 이름(키) 조회</summary>
        private void ApplyToppingPairResultImage(GameStep_4 step4)
        {
            if (resultToppingPairImage == null) return;

            // Exactly two selections are needed; one or three hides the image, as does an
            // unmatched pair below.
            if (step4 == null || step4.selectedDecorations == null || step4.selectedDecorations.Count != 2)
            {
                resultToppingPairImage.enabled = false;
                return;
            }

            string a = step4.selectedDecorations[0];
            string b = step4.selectedDecorations[1];
            Sprite pairSprite;
            if (!TryGetDecorationComboSprite(a, b, out pairSprite) || pairSprite == null)
            {
                resultToppingPairImage.enabled = false;
                return;
            }

            resultToppingPairImage.sprite = pairSprite;
            resultToppingPairImage.enabled = true;
            // SetNativeSize resizes the image's RectTransform to the sprite's pixel size, so each
            // pair sprite shows at its own dimensions.
            resultToppingPairImage.SetNativeSize();
        }
    }
}
