/*
 * Keeps a fixed hand of TalCards and decides which tal type each one shows. Start gathers cards
 * from its children when none are assigned, gives every card a random type, then links each card
 * to the game, the bingo board and this container. After a successful drop, the card calls back
 * in, returns to its slot and gets a new type. The joker can come up only when that drop completed
 * a bingo line.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 손패(탈 카드 묶음) 하단에 배치되는 카드 슬롯 컨트롤러.
    /// 5개의 TalCard 위치를 고정하고,
    /// 빙고판의 빈칸에 넣은 카드는 새 탈로 교체한다.
    /// </summary>
    public class TalCardContainer : MonoBehaviour
    {
        [Header("참조")]
        [Tooltip("손패에 표시할 탈 카드 5개 (자식 또는 할당)")]
        public List<TalCard> cards = new List<TalCard>();
        public BingoGamePlay gamePlay;
        public BingoCard bingoCard;

        [Header("초기 카드")]
        [Tooltip("true면 일반 탈만, false면 다롱이 포함 랜덤")]
        public bool initialTalOnly = true;

        [Header("빙고 달성 시")]
        [Tooltip("빙고 줄 완성 시 조커(다롱이) 나올 확률. 0.2=20%. 슬라이더 테스트 시 BingoGamePlay가 덮어씀.")]
        [Range(0f, 1f)]
        public float jokerChanceOnBingo = 0.10f;

        /// <summary>
        /// Any value other than EmptyId forces every randomly drawn card to that id, refills
        /// included.
        /// </summary>
        public int testTalTypeId = TalDef.EmptyId;

        void Start()
        {
            if (cards == null || cards.Count == 0)
            {
                CollectCardsFromChildren();
            }

            FillAllWithRandom();
            LinkCardReferences();
        }

        private void LinkCardReferences()
        {
            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i] == null)
                {
                    continue;
                }
                cards[i].gamePlay = gamePlay;
                cards[i].bingoCard = bingoCard;
                cards[i].container = this;
            }
        }

        public void FillAllWithRandom()
        {
            int minId = 0;
            // Bounds are inclusive because of the +1 in SetCardRandom. With initialTalOnly the
            // range is 0..6, normal tals only; otherwise it is 0..7, so the joker can appear in
            // the starting hand.
            int maxId = initialTalOnly ? TalDef.DalongiId - 1 : TalDef.TalCount;

            for (int i = 0; i < cards.Count; i++)
            {
                if (cards[i] == null)
                {
                    continue;
                }
                SetCardRandom(cards[i], minId, maxId);
            }
        }

        /// <summary>
        /// 드롭에 성공한 카드를 슬롯 원위치(컨테이너 맨 뒤)로 보내고 새 탈로 교체.
        /// TalCard.OnEndDrag() 성공 후 호출됨.
        /// </summary>
        /// <param name="bingoLineCompleted">true면 빙고 줄이 완성된 상황</param>
        public void ReplaceCardAndReturnToSlot(TalCard card, bool bingoLineCompleted = false)
        {
            if (card == null)
            {
                return;
            }

            card.ReturnToSlot();

            // With jokerChanceOnBingo at 0.10, roughly one in ten line-completing drops yields the
            // joker, bypassing testTalTypeId. Every other drop draws from 0..6.
            if (bingoLineCompleted && UnityEngine.Random.value < jokerChanceOnBingo)
            {
                SetCardTalType(card, TalDef.DalongiId);
            }
            else
            {
                SetCardRandom(card, 0, TalDef.TalCount - 1);
            }

            Transform tr = card.transform;
            if (tr.parent != null)
            {
                // After ReturnToSlot restored the old index, this moves the card to the end of the
                // hand's layout order.
                tr.SetSiblingIndex(tr.parent.childCount - 1);
            }
        }

        private void SetCardRandom(TalCard card, int minId, int maxId)
        {
            // UnityEngine.Random.Range excludes its integer maximum, so maxId + 1 makes maxId
            // reachable.
            int talTypeId = Random.Range(minId, maxId + 1);

            if (testTalTypeId != TalDef.EmptyId)
            {
                talTypeId = testTalTypeId;
            }

            SetCardTalType(card, talTypeId);
        }

        private void SetCardTalType(TalCard card, int talTypeId)
        {
            // With no bingo card linked, the card gets a null sprite but still updates its id and
            // label.
            Sprite sprite = bingoCard != null ? bingoCard.GetSprite(talTypeId) : null;
            card.SetTalType(talTypeId, sprite);
        }

        private void CollectCardsFromChildren()
        {
            TalCard[] found = GetComponentsInChildren<TalCard>(true);
            cards.Clear();
            if (found != null)
            {
                for (int i = 0; i < found.Length; i++)
                {
                    cards.Add(found[i]);
                }
            }
        }
    }
}
