/*
 * Holds a mission's message and its recommended ingredient IDs. It decides whether the mission is
 * playable and builds the trimmed ID pool that matching uses as a multiset.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Serialization;
using UnityEngine;

namespace Jangbogi
{
    /// <summary>미션 본문과 검증용 권장 재료 ID</summary>
    [Serializable]
    public class JangbogiMissionConfig
    {
        /// <summary>권장 재료 ID 풀의 다중집합 교집합에 속하는 장바구니 항목 최소 개수(미션 성공)</summary>
        public const int SuccessMatchThreshold = 3;

        [Tooltip("권장 재료 ID 목록(setting.txt 등). 장바구니에 그중 3종만 맞아도 미션 성공입니다.")]
        public string[] requiredIngredientIds;

        /// <summary>비어 있지 않은 권장 재료 항목 개수</summary>
        public int GetNonEmptyRequiredIdCount()
        {
            // A null array counts as zero, and blank entries are skipped, so [" egg", "", "milk"]
            // gives 2.
            if (requiredIngredientIds == null)
                return 0;
            var c = 0;
            for (var i = 0; i < requiredIngredientIds.Length; i++)
            {
                if (!string.IsNullOrWhiteSpace(requiredIngredientIds[i]))
                    c++;
            }

            return c;
        }

        /// <summary>미션 문구가 있고 권장 재료가 3개 이상일 때만 true</summary>
        public bool DefinesPlayableMission()
        {
            if (string.IsNullOrWhiteSpace(missionMessage))
                return false;
            // With a threshold of 3, a mission with only two usable IDs could never succeed, so it
            // is rejected.
            if (GetNonEmptyRequiredIdCount() < SuccessMatchThreshold)
                return false;
            return true;
        }

        public List<string> BuildRequiredIdPool()
        {
            // Each call returns a new list of trimmed IDs with duplicates kept, so callers can
            // remove entries without touching the config.
            var list = new List<string>();
            if (requiredIngredientIds == null)
                return list;
            for (var i = 0; i < requiredIngredientIds.Length; i++)
            {
                var s = requiredIngredientIds[i];
                if (!string.IsNullOrWhiteSpace(s))
                    list.Add(s.Trim());
            }

            return list;
        }

        /// <summary>
        /// Data saved under the field name missionDisplayName still loads into this field.
        /// </summary>
        [FormerlySerializedAs("missionDisplayName")]
        [TextArea(5, 14)]
        [Tooltip("긴 구두체 미션 메시지. 플레이 화면에 표시됩니다.")]
        public string missionMessage = string.Empty;
    }
}
