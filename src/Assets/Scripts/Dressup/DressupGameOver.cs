/*
 * Builds the result screen. ShowScoreBoard uses the selected season, or spring when none is
 * chosen, to pick the background. It clones the doll drop zone under a chosen parent, logs counts
 * and the season score, and shows the message only when DressupSeasonScoring judges the outfit
 * successful. Clones are removed on Awake, OnDisable and at the start of each ShowScoreBoard.
 * Removal goes both through the tracked reference and by scanning the parent for the name suffix,
 * so repeated calls do not stack dolls.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Dressup
{
    public class DressupGameOver : MonoBehaviour
    {
        /// <summary>
        /// Marks clones by name so cleanup finds them even after the reference is lost.
        /// </summary>
        private const string ResultDollCloneNameSuffix = "_ResultClone";

        [Header("결과 배경")]
        [Tooltip("인덱스 0=봄, 1=여름, 2=가을, 3=겨울. 선택 계절에 맞는 스프라이트를 표시합니다.")]
        public Sprite[] resultBackgrounds;
        [Tooltip("배경 Image")]
        public Image resultBackgroundImage;

        [Header("결과 인형")]
        [Tooltip("dollDropZone 복제본이 붙을 부모 Transform")]
        public Transform resultDollCloneParent;

        [Header("문구")]
        public TextMeshProUGUI resultMessageText;

        private GameObject _resultDollClone;

        void Awake()
        {
            ClearResultDollClone();
        }

        void OnDisable()
        {
            ClearResultDollClone();
        }

        public void ShowScoreBoard()
        {
            ClearResultDollClone();

            DressupGamePlay play = DressupGamePlay.instance;
            DressupGameManager manager = DressupGameManager.instance;
            Debug.Log(string.Format(
                "ShowScoreBoard: play={0}, manager={1}, HasSelectedSeason={2}",
                play == null,
                manager == null,
                manager?.HasSelectedSeason));

            // Without a manager or a chosen season, spring is used.
            DressupSeason season = manager != null && manager.HasSelectedSeason
                ? manager.SelectedSeason
                : DressupSeason.Spring;

            ApplyResultBackground(season);
            ApplyResultDollClone(play);

            // These three values are only logged here; the message uses its own success check.
            int filledCore = play != null ? play.CountFilledCoreCategories() : 0;
            int placedCount = play != null ? play.GetPlacedCategoryCount() : 0;
            int score = play != null ? play.CalculateSeasonOutfitScore(season) : 0;
            Debug.Log(string.Format(
                "ShowScoreBoard: season={0}, placedCount={1}, filledCore={2}, seasonScore={3}",
                season,
                placedCount,
                filledCore,
                score));
            ApplyMessage(season, play);
        }

        private void ClearResultDollClone()
        {
            if (_resultDollClone != null)
            {
                Destroy(_resultDollClone);
                _resultDollClone = null;
            }

            if (resultDollCloneParent == null)
            {
                return;
            }

            // Iterates backwards so removing children does not shift the indices still to visit;
            // Destroy is deferred to the end of the frame.
            for (int i = resultDollCloneParent.childCount - 1; i >= 0; i--)
            {
                Transform child = resultDollCloneParent.GetChild(i);
                if (child.name.EndsWith(ResultDollCloneNameSuffix, System.StringComparison.Ordinal))
                {
                    Destroy(child.gameObject);
                }
            }
        }

        private void ApplyResultDollClone(DressupGamePlay play)
        {
            if (play == null || play.dollDropZone == null || resultDollCloneParent == null)
            {
                return;
            }

            GameObject sourceDoll = play.dollDropZone.gameObject;
            // Copies the drop zone object with all its children into the result parent;
            // SetActive(true) shows it even if the source was inactive.
            _resultDollClone = Instantiate(sourceDoll, resultDollCloneParent);
            _resultDollClone.name = sourceDoll.name + ResultDollCloneNameSuffix;
            _resultDollClone.SetActive(true);

            RectTransform rect = _resultDollClone.GetComponent<RectTransform>();


            // The clone is placed at a fixed anchored position.
            rect.anchoredPosition = new Vector2(0, -124);


        }

        private void ApplyResultBackground(DressupSeason season)
        {
            if (resultBackgroundImage == null || resultBackgrounds == null || resultBackgrounds.Length == 0)
            {
                return;
            }

            // Clamp keeps the index inside the array, e.g. season value 3 with two sprites uses
            // index 1; a null sprite leaves the current background as it is.
            int index = Mathf.Clamp((int)season, 0, resultBackgrounds.Length - 1);
            if (resultBackgrounds[index] == null)
            {
                return;
            }

            resultBackgroundImage.sprite = resultBackgrounds[index];
            resultBackgroundImage.enabled = true;
        }

        private void ApplyMessage(DressupSeason season, DressupGamePlay play)
        {
            if (resultMessageText == null)
            {
                return;
            }

            Transform messageRoot = resultMessageText.transform.parent;
            // Failure hides the text's parent object, and with it the whole message block.
            bool isSuccess = play != null && play.dollDropZone != null
                && DressupSeasonScoring.IsOutfitSuccessful(season, play.dollDropZone);

            if (!isSuccess)
            {
                if (messageRoot != null)
                {
                    messageRoot.gameObject.SetActive(false);
                }

                return;
            }

            if (messageRoot != null)
            {
                messageRoot.gameObject.SetActive(true);
            }

            // The same fixed two-line message is shown for every successful season.
            resultMessageText.text = "상황에 잘 맞는\n" + "너무 예쁜 코디예요!";
        }
    }
}
