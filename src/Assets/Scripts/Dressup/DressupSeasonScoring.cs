/*
 * Decides whether the outfit on the doll's drop zone succeeds for a given season. Each season with
 * an entry in SuccessRulesBySeason has eight slot rules indexed by RuleSlot. IsOutfitSuccessful
 * resolves each slot's item id from the zone and checks it against that slot's rule, and for
 * Summer a fixed list of allowed top and bottom pairs replaces the two garment rules. A season
 * without an entry falls back to a per-item legacy score compared with a threshold. The score and
 * message methods wrap these checks, and each method that reads PlacedScratch first clears it and
 * refills it from the zone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Dressup
{
  /// <summary>
  /// 드레스업 계절별 코디 성공 판정.
  /// 규칙은 본 클래스에서 중앙 관리하고 컨트롤러는 판정 요청만 전달한다.
  /// </summary>
  public static class DressupSeasonScoring
  {
    /// <summary>
    /// Each rule array below holds eight entries in RuleSlot order, because IsOutfitSuccessful
    /// indexes the array by slot number.
    /// </summary>
    private const int SlotCount = 8;

    public const string MsgSuccess = "상황에 잘 맞는\n너무 예쁜 코디예요!";

    /// <summary>
    /// The enum values double as indexes into SeasonRuleSet.Slots, so reordering them changes which
    /// rule applies to which slot.
    /// </summary>
    public enum RuleSlot
    {
      Hair = 0,
      Accessory = 1,
      HairAccessory = 2,
      Fan = 3,
      Scarf = 4,
      OtherProp = 5,
      Top = 6,
      Bottom = 7
    }

    /// <summary>
    /// Unrestricted accepts anything, including an empty slot. EmptyOnly accepts only an empty
    /// slot. AllowList accepts an id found in AllowedIds, and accepts an empty slot when AllowEmpty
    /// is true or Required is false.
    /// </summary>
    private readonly struct CategoryRule
    {
      public readonly RuleKind Kind;
      public readonly bool Required;
      public readonly bool AllowEmpty;
      public readonly string[] AllowedIds;

      public static CategoryRule UnrestrictedRule()
      {
        return new CategoryRule(RuleKind.Unrestricted, false, true);
      }

      public static CategoryRule EmptyOnlyRule()
      {
        return new CategoryRule(RuleKind.EmptyOnly, false, true);
      }

      public static CategoryRule AllowListRule(bool required, bool allowEmpty, params string[] allowedIds)
      {
        return new CategoryRule(RuleKind.AllowList, required, allowEmpty, allowedIds);
      }

      private CategoryRule(RuleKind kind, bool required, bool allowEmpty, string[] allowedIds = null)
      {
        Kind = kind;
        Required = required;
        AllowEmpty = allowEmpty;
        // A null list becomes an empty array, so an AllowList without ids rejects every filled
        // slot.
        AllowedIds = allowedIds ?? Array.Empty<string>();
      }
    }

    private readonly struct OutfitPair
    {
      public readonly string TopId;
      public readonly string BottomId;

      public OutfitPair(string topId, string bottomId)
      {
        TopId = topId;
        BottomId = bottomId;
      }
    }

    private readonly struct SeasonRuleSet
    {
      public readonly CategoryRule[] Slots;
      public readonly OutfitPair[] OutfitPairs;

      public SeasonRuleSet(CategoryRule[] slots, OutfitPair[] outfitPairs = null)
      {
        Slots = slots;
        OutfitPairs = outfitPairs ?? Array.Empty<OutfitPair>();
      }

      /// <summary>
      /// When any pairs are present, the top and bottom are judged by the pair list rather than by
      /// their slot rules.
      /// </summary>
      public bool UsesOutfitPairs => OutfitPairs.Length > 0;
    }

    private static readonly string[] SpringTopAllowed =
    {
      "g-3", "g-5", "g-6", "g-8"
    };

    private static readonly string[] SpringOtherPropAllowed =
    {
      "f-1", "f-3"
    };

    /// <summary>
    /// The top and bottom must match one pair exactly: g-1 with h-2, or g-7 with h-4. g-1 with h-4
    /// fails.
    /// </summary>
    private static readonly OutfitPair[] SummerOutfitPairs =
    {
      new OutfitPair("g-1", "h-2"),
      new OutfitPair("g-7", "h-4")
    };

    private static readonly string[] AutumnOtherPropAllowed =
    {
      "f-2", "f-4"
    };

    private static readonly string[] AutumnTopAllowed =
    {
      "g-1", "g-3", "g-5", "g-6", "g-8"
    };

    private static readonly string[] WinterScarfAllowed =
    {
      "e-1", "e-2"
    };

    private static readonly string[] WinterOtherPropAllowed =
    {
      "f-5", "f-6"
    };

    private static readonly string[] WinterTopAllowed =
    {
      "g-2", "g-4"
    };

    private static readonly string[] WinterBottomAllowed =
    {
      "h-1", "h-2", "h-3", "h-4", "h-5", "h-6"
    };

    /// <summary>
    /// Array positions follow RuleSlot: Hair, Accessory, HairAccessory, Fan, Scarf, OtherProp, Top,
    /// Bottom. For Spring, the hair accessory, fan and scarf slots must be empty, the other prop
    /// must be f-1, f-3 or nothing, and the top must be one of SpringTopAllowed. Winter instead
    /// requires both the top and the bottom from its lists.
    /// </summary>
    private static readonly Dictionary<DressupSeason, SeasonRuleSet> SuccessRulesBySeason =
      new Dictionary<DressupSeason, SeasonRuleSet>
      {
        {
          DressupSeason.Spring,
          new SeasonRuleSet(new[]
          {
            CategoryRule.UnrestrictedRule(),
            CategoryRule.UnrestrictedRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.AllowListRule(false, true, SpringOtherPropAllowed),
            CategoryRule.AllowListRule(true, false, SpringTopAllowed),
            CategoryRule.UnrestrictedRule()
          })
        },
        {
          DressupSeason.Summer,
          new SeasonRuleSet(new[]
          {
            CategoryRule.UnrestrictedRule(),
            CategoryRule.UnrestrictedRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.UnrestrictedRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.UnrestrictedRule(),
            CategoryRule.UnrestrictedRule()
          }, SummerOutfitPairs)
        },
        {
          DressupSeason.Autumn,
          new SeasonRuleSet(new[]
          {
            CategoryRule.UnrestrictedRule(),
            CategoryRule.UnrestrictedRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.AllowListRule(false, true, AutumnOtherPropAllowed),
            CategoryRule.AllowListRule(true, false, AutumnTopAllowed),
            CategoryRule.UnrestrictedRule()
          })
        },
        {
          DressupSeason.Winter,
          new SeasonRuleSet(new[]
          {
            CategoryRule.UnrestrictedRule(),
            CategoryRule.UnrestrictedRule(),
            CategoryRule.UnrestrictedRule(),
            CategoryRule.EmptyOnlyRule(),
            CategoryRule.AllowListRule(false, true, WinterScarfAllowed),
            CategoryRule.AllowListRule(false, true, WinterOtherPropAllowed),
            CategoryRule.AllowListRule(true, false, WinterTopAllowed),
            CategoryRule.AllowListRule(true, false, WinterBottomAllowed)
          })
        }
      };

    /// <summary>
    /// Read only for seasons without an entry in SuccessRulesBySeason; each value holds four rule
    /// lists indexed as TryGetLegacyScoreSlot returns them.
    /// </summary>
    private static readonly Dictionary<DressupSeason, LegacyRule[][]> LegacyScoreRulesBySeason =
      BuildLegacyScoreRules();

    /// <summary>
    /// FindDefaultAccessoryItemId checks these in this order, and the first qualifying occupied
    /// category supplies the Accessory slot's id.
    /// </summary>
    private static readonly DressupCategory[] AccessoryCategories =
    {
      DressupCategory.Accessory,
      DressupCategory.Glass,
      DressupCategory.Ring,
      DressupCategory.Earrings,
      DressupCategory.DoubleRing,
      DressupCategory.Makeup
    };

    /// <summary>
    /// A single buffer reused across calls to avoid allocation. Its contents are valid only within
    /// the call that last refilled it.
    /// </summary>
    private static readonly List<DressupDraggableItem> PlacedScratch = new List<DressupDraggableItem>(16);

    /// <summary>
    /// 특정 계절의 전체 성공 규칙을 판정한다.
    /// </summary>
    public static bool IsOutfitSuccessful(DressupSeason season, DressupDollDropZone zone)
    {
      if (zone == null)
      {
        return false;
      }

      if (!SuccessRulesBySeason.TryGetValue(season, out SeasonRuleSet ruleSet))
      {
        return CalculateLegacyScore(season, zone) >= GetLegacySuccessThreshold(season);
      }

      PlacedScratch.Clear();
      zone.GetOccupiedItems(PlacedScratch);

      // Stops at the first failing slot. Example for Winter: top g-2, bottom h-3, scarf e-1, with
      // no fan and no other prop, passes; adding any fan fails at the Fan slot.
      for (int i = 0; i < SlotCount; i++)
      {
        // With pairs in use, the Top and Bottom slot rules are skipped here and checked together
        // below.
        if (ruleSet.UsesOutfitPairs && (i == (int)RuleSlot.Top || i == (int)RuleSlot.Bottom))
        {
          continue;
        }

        CategoryRule rule = ruleSet.Slots[i];
        string itemId = ResolveSlotItemId((RuleSlot)i, zone, PlacedScratch);
        if (!EvaluateRule(rule, itemId))
        {
          return false;
        }
      }

      if (ruleSet.UsesOutfitPairs)
      {
        bool topAndBottomMatch = EvaluateOutfitPairs(zone, PlacedScratch, ruleSet.OutfitPairs);
        if (!topAndBottomMatch)
        {
          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// 필수 슬롯(헤어, 상의, 하의) 판정. 상하의 조합 규칙이 있는 계절은 헤어와 조합 쌍만 확인한다.
    /// </summary>
    public static bool AreRequiredSlotsSuccessful(DressupSeason season, DressupDollDropZone zone)
    {
      if (zone == null)
      {
        return false;
      }

      if (!SuccessRulesBySeason.TryGetValue(season, out SeasonRuleSet ruleSet))
      {
        return CalculateLegacyScore(season, zone) >= GetLegacyPartialThreshold(season);
      }

      PlacedScratch.Clear();
      zone.GetOccupiedItems(PlacedScratch);

      if (ruleSet.UsesOutfitPairs)
      {
        // In pair seasons only hair presence and a valid pair are checked; the other slots, such
        // as a scarf, are not.
        bool hairSlotFilled = !string.IsNullOrEmpty(ResolveSlotItemId(RuleSlot.Hair, zone, PlacedScratch));
        bool topBottomMatch = EvaluateOutfitPairs(zone, PlacedScratch, ruleSet.OutfitPairs);
        return hairSlotFilled && topBottomMatch;
      }

      string topId = ResolveSlotItemId(RuleSlot.Top, zone, PlacedScratch);
      string bottomId = ResolveSlotItemId(RuleSlot.Bottom, zone, PlacedScratch);
      bool topRuleMatches = EvaluateRule(ruleSet.Slots[(int)RuleSlot.Top], topId);
      // Here the bottom only has to be filled, unlike in the full check. In Winter, a filled hair
      // slot, top g-2 and any bottom id pass this method, even when the bottom is not in
      // WinterBottomAllowed.
      bool bottomRuleMatches = !string.IsNullOrEmpty(bottomId);
      string hairId = ResolveSlotItemId(RuleSlot.Hair, zone, PlacedScratch);
      // Hair must be filled here, although every season's Hair rule is Unrestricted in the full
      // check.
      bool hairRuleMatches = !string.IsNullOrEmpty(hairId);
      return hairRuleMatches && topRuleMatches && bottomRuleMatches;
    }

    public static int CalculateTotalScore(DressupSeason season, DressupDollDropZone zone)
    {
      if (zone == null)
      {
        return 0;
      }

      // A season with a rule set scores 1 for pass and 0 for fail, not a sum.
      if (SuccessRulesBySeason.ContainsKey(season))
      {
        return IsOutfitSuccessful(season, zone) ? 1 : 0;
      }

      return CalculateLegacyScore(season, zone);
    }

    /// <summary>
    /// 기존 GamePlay 호출과의 하위 호환용. placedItems는 현재 존 상태에서 다시 계산한다.
    /// </summary>
    public static int CalculateTotalScore(DressupSeason season, IReadOnlyList<DressupDraggableItem> placedItems)
    {
      // placedItems is not read. The zone comes from DressupGamePlay.instance and the result is
      // recomputed, giving 0 when there is no instance.
      DressupDollDropZone zone = DressupGamePlay.instance != null ? DressupGamePlay.instance.dollDropZone : null;
      return CalculateTotalScore(season, zone);
    }

    public static string GetResultMessage(DressupSeason season, DressupDollDropZone zone)
    {
      // null, not an empty string, signals a failed outfit.
      return IsOutfitSuccessful(season, zone) ? MsgSuccess : null;
    }

    public static string GetResultMessage(DressupSeason season, int score)
    {
      // 하위 호환용 경로다. 1차 판정한 GamePlay 경로에서는 같은 존으로 다시 판정한다.
      DressupDollDropZone zone = DressupGamePlay.instance != null ? DressupGamePlay.instance.dollDropZone : null;
      // The score argument is used only when no zone can be reached.
      if (zone != null)
      {
        return GetResultMessage(season, zone);
      }

      return score >= GetLegacySuccessThreshold(season) ? MsgSuccess : null;
    }

    private static bool EvaluateOutfitPairs(
      DressupDollDropZone zone,
      IReadOnlyList<DressupDraggableItem> placed,
      OutfitPair[] pairs)
    {
      string topId = ResolveSlotItemId(RuleSlot.Top, zone, placed);
      string bottomId = ResolveSlotItemId(RuleSlot.Bottom, zone, placed);
      // Both slots must be filled; an empty top or bottom matches no pair.
      if (string.IsNullOrEmpty(topId) || string.IsNullOrEmpty(bottomId))
      {
        return false;
      }

      for (int i = 0; i < pairs.Length; i++)
      {
        // Ordinal comparison, so ids must match exactly, including letter case.
        if (pairs[i].TopId == topId && pairs[i].BottomId == bottomId)
        {
          return true;
        }
      }

      return false;
    }

    private static bool EvaluateRule(CategoryRule rule, string itemId)
    {
      bool isEmpty = string.IsNullOrEmpty(itemId);
      switch (rule.Kind)
      {
        case RuleKind.Unrestricted:
          return true;

        case RuleKind.EmptyOnly:
          return isEmpty;

        case RuleKind.AllowList:
          if (isEmpty)
          {
            // Example: Spring OtherProp (not required, empty allowed) passes when empty; Spring
            // Top (required, empty not allowed) fails when empty.
            return rule.AllowEmpty || !rule.Required;
          }

          return ContainsId(rule.AllowedIds, itemId);

        // Any RuleKind value outside the three cases fails the slot.
        default:
          return false;
      }
    }

    private static string ResolveSlotItemId(
      RuleSlot slot,
      DressupDollDropZone zone,
      IReadOnlyList<DressupDraggableItem> placed)
    {
      // Five slots read the zone's own layer slot for their category. Fan and OtherProp search the
      // placed items by sub-category. Accessory scans several accessory categories. The rules
      // treat a null result as an empty slot.
      switch (slot)
      {
        case RuleSlot.Hair:
          return GetOccupantId(zone, DressupCategory.Hair);

        case RuleSlot.HairAccessory:
          return GetOccupantId(zone, DressupCategory.HairAccessory);

        case RuleSlot.Scarf:
          return GetOccupantId(zone, DressupCategory.Scarf);

        case RuleSlot.Top:
          return GetOccupantId(zone, DressupCategory.Top);

        case RuleSlot.Bottom:
          return GetOccupantId(zone, DressupCategory.Bottom);

        case RuleSlot.Fan:
          return FindItemIdBySubCategory(placed, DressupSubCategory.Fan);

        case RuleSlot.OtherProp:
          return FindOtherPropItemId(zone, placed);

        case RuleSlot.Accessory:
          return FindDefaultAccessoryItemId(zone, placed);

        default:
          return null;
      }
    }

    private static string GetOccupantId(DressupDollDropZone zone, DressupCategory category)
    {
      if (zone == null || !zone.TryGetSlot(category, out DressupLayerSlot slot))
      {
        return null;
      }

      if (slot == null || !slot.IsOccupied || slot.Occupant == null)
      {
        return null;
      }

      return slot.Occupant.itemId;
    }

    private static string FindItemIdBySubCategory(IReadOnlyList<DressupDraggableItem> placed, DressupSubCategory subCategory)
    {
      if (placed == null)
      {
        return null;
      }

      for (int i = 0; i < placed.Count; i++)
      {
        DressupDraggableItem item = placed[i];
        // Returns the first match in list order, so only one fan or other prop is judged, however
        // many are placed.
        if (item != null && item.subCategory == subCategory && !string.IsNullOrEmpty(item.itemId))
        {
          return item.itemId;
        }
      }

      return null;
    }

    private static string FindOtherPropItemId(DressupDollDropZone zone, IReadOnlyList<DressupDraggableItem> placed)
    {
      return FindItemIdBySubCategory(placed, DressupSubCategory.Other);
    }

    /// <summary>
    /// Accessory 슬롯 규칙은 귀걸이/반지 등 일반 액세서리 슬롯을 검사하며,
    /// 부채와 기타 소품은 팬/기타 소품 전용 슬롯에서 판정하므로 제외합니다.
    /// </summary>
    private static string FindDefaultAccessoryItemId(DressupDollDropZone zone, IReadOnlyList<DressupDraggableItem> placed)
    {
      if (zone == null)
      {
        return null;
      }

      for (int i = 0; i < AccessoryCategories.Length; i++)
      {
        DressupCategory category = AccessoryCategories[i];
        if (!zone.TryGetSlot(category, out DressupLayerSlot slot) || slot == null || !slot.IsOccupied || slot.Occupant == null)
        {
          continue;
        }

        DressupDraggableItem occupant = slot.Occupant;
        // Fans and other props that occupy an accessory category are left to the Fan and OtherProp
        // slots and do not count as the accessory.
        if (occupant.subCategory == DressupSubCategory.Fan || occupant.subCategory == DressupSubCategory.Other)
        {
          continue;
        }

        // Only the first qualifying occupant is returned, in AccessoryCategories order.
        return occupant.itemId;
      }

      return null;
    }

    private static bool ContainsId(string[] ids, string itemId)
    {
      if (ids == null || string.IsNullOrEmpty(itemId))
      {
        return false;
      }

      for (int i = 0; i < ids.Length; i++)
      {
        if (ids[i] == itemId)
        {
          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// One scoring entry: Score is awarded for any id in ItemIds, or, when IsOthers is set, for an
    /// id that matches no entry in the same list.
    /// </summary>
    private readonly struct LegacyRule
    {
      public readonly int Score;
      public readonly bool IsOthers;
      public readonly string[] ItemIds;

      public LegacyRule(int score, params string[] itemIds)
      {
        Score = score;
        IsOthers = false;
        ItemIds = itemIds;
      }

      public LegacyRule(int score, bool others)
      {
        Score = score;
        IsOthers = others;
        ItemIds = null;
      }
    }

    private static int CalculateLegacyScore(DressupSeason season, DressupDollDropZone zone)
    {
      if (zone == null || !LegacyScoreRulesBySeason.TryGetValue(season, out LegacyRule[][] ruleSets))
      {
        return 0;
      }

      PlacedScratch.Clear();
      zone.GetOccupiedItems(PlacedScratch);
      int score = 0;

      // Each placed item adds the score from its slot's list, and items that map to no slot add
      // nothing; two items that map to the same slot both count.
      for (int i = 0; i < PlacedScratch.Count; i++)
      {
        DressupDraggableItem item = PlacedScratch[i];
        if (item == null || !TryGetLegacyScoreSlot(item, out int slotIndex))
        {
          continue;
        }

        // ruleSets needs entries for slot indexes 0 to 3, which BuildLegacyRules provides.
        score += ScoreLegacyItem(ruleSets[slotIndex], item.itemId);
      }

      return score;
    }

    private static bool TryGetLegacyScoreSlot(DressupDraggableItem item, out int slotIndex)
    {
      slotIndex = -1;
      if (item == null)
      {
        return false;
      }

      // Ids of two or more characters are classed by their first letter before the category is
      // consulted: "g-5" goes to slot 2 and "h-2" to slot 3. An id starting with another letter,
      // such as "f-1", falls through to its category.
      if (!string.IsNullOrEmpty(item.itemId) && item.itemId.Length >= 2)
      {
        switch (item.itemId[0])
        {
          case 'a':
            slotIndex = 0;
            return true;
          case 'b':
            slotIndex = 1;
            return true;
          case 'd':
          case 'g':
            slotIndex = 2;
            return true;
          case 'e':
          case 'h':
            slotIndex = 3;
            return true;
        }
      }

      // Category fallback: only Hair, HairAccessory, Top and Bottom score, and any other category
      // returns false.
      switch (item.category)
      {
        case DressupCategory.Hair:
          slotIndex = 0;
          return true;
        case DressupCategory.HairAccessory:
          slotIndex = 1;
          return true;
        case DressupCategory.Top:
          slotIndex = 2;
          return true;
        case DressupCategory.Bottom:
          slotIndex = 3;
          return true;
        default:
          return false;
      }
    }

    private static int ScoreLegacyItem(LegacyRule[] rules, string itemId)
    {
      if (rules == null || rules.Length == 0 || string.IsNullOrEmpty(itemId))
      {
        return 0;
      }

      // The catch-all score is remembered during the scan and used only if no explicit id matches
      // anywhere in the list; with several Others entries, the last one wins. Example: [Others 1,
      // (3, g-3)] gives 3 for g-3 and 1 for g-9, and a list without Others gives 0 for g-9.
      int? othersScore = null;
      for (int i = 0; i < rules.Length; i++)
      {
        LegacyRule rule = rules[i];
        if (rule.IsOthers)
        {
          othersScore = rule.Score;
          continue;
        }

        if (rule.ItemIds == null)
        {
          continue;
        }

        for (int j = 0; j < rule.ItemIds.Length; j++)
        {
          if (rule.ItemIds[j] == itemId)
          {
            return rule.Score;
          }
        }
      }

      return othersScore ?? 0;
    }

    /// <summary>
    /// Spring and any other season fall to 0, which any non-negative score meets.
    /// </summary>
    private static int GetLegacySuccessThreshold(DressupSeason season)
    {
      switch (season)
      {
        case DressupSeason.Summer:
          return 1;
        case DressupSeason.Autumn:
          return 3;
        case DressupSeason.Winter:
          return 2;
        default:
          return 0;
      }
    }

    /// <summary>
    /// Lower bar used by AreRequiredSlotsSuccessful on the legacy path.
    /// </summary>
    private static int GetLegacyPartialThreshold(DressupSeason season)
    {
      switch (season)
      {
        case DressupSeason.Summer:
          return 0;
        case DressupSeason.Autumn:
          return 1;
        case DressupSeason.Winter:
          return 1;
        default:
          return 0;
      }
    }

    /// <summary>
    /// CalculateLegacyScore scores 0 for a season that has no entry in this table.
    /// </summary>
    private static Dictionary<DressupSeason, LegacyRule[][]> BuildLegacyScoreRules()
    {
      return new Dictionary<DressupSeason, LegacyRule[][]>();
    }

    /// <summary>
    /// Returns four lists in hair, hair accessory, top, bottom order to match
    /// TryGetLegacyScoreSlot's indexes. A null argument becomes an empty list, which
    /// ScoreLegacyItem scores as 0.
    /// </summary>
    private static LegacyRule[][] BuildLegacyRules(
      LegacyRule[] hair = null,
      LegacyRule[] hairAccessory = null,
      LegacyRule[] top = null,
      LegacyRule[] bottom = null)
    {
      return new[]
      {
        hair ?? Array.Empty<LegacyRule>(),
        hairAccessory ?? Array.Empty<LegacyRule>(),
        top ?? Array.Empty<LegacyRule>(),
        bottom ?? Array.Empty<LegacyRule>()
      };
    }

    private enum RuleKind
    {
      Unrestricted,
      EmptyOnly,
      AllowList
    }
  }
}
