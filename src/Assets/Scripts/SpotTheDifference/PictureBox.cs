/*
 * Turns a picture prefab into a clickable puzzle. Start treats every Button under Picture_Sub as a
 * difference spot, hides its tint, and places a copy at the same position under Picture_Main, so
 * the spot can be found on either picture. Clicking a spot counts down the remaining spots, raises
 * actionSuccess with the new count and hides both copies. Clicking anywhere else on the box raises
 * actionWrong and leaves a fading mark. Effect templates are looked up by name on the parent.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SpotTheDifference
{
    public class PictureBox : MonoBehaviour, IPointerClickHandler
    {
        private Transform successEffectBrush;
        private Transform wrongEffectBrush;
        private Transform originPictureContainer;
        private Transform wrongPictureContainer;
        internal System.Action<int> actionSuccess;
        internal System.Action actionWrong;
        private int remainSpotCount;
        public List<Button> sampleButtonList = new List<Button>();

        private void Awake()
        {
            originPictureContainer = transform.Find("Picture_Main");
            wrongPictureContainer = transform.Find("Picture_Sub");
            // The effect templates are siblings of this picture, so the box has to sit inside the
            // container that holds them.
            successEffectBrush = transform.parent.Find("dummyIconSuccess");
            wrongEffectBrush = transform.parent.Find("dummyIconWrong");
            if (transform.Find("dummy") != null)
                transform.Find("dummy").gameObject.SetActive(false);
        }

        void Start()
        {
            sampleButtonList = wrongPictureContainer.GetComponentsInChildren<Button>(true).ToList();
            // DummyButton에 클릭 이벤트 추가
            for (int i = 0; i < sampleButtonList.Count; i++)
            {
                Button originButton = sampleButtonList[i];
                // A new ColorBlock has all tint colours set to transparent black, and with a
                // multiplier of 0 the spot is not seen while the button still takes clicks.
                ColorBlock colorBlock = new ColorBlock();
                colorBlock.colorMultiplier = 0;
                originButton.colors = colorBlock;
                // Both copies share the name Checker_i so that OnClickSuccess can find and hide
                // the matching pair by name.
                originButton.name = string.Format("Checker_{0}", i);
                // originButton and copyButton are declared inside the loop body, so each listener
                // captures its own button.
                originButton.onClick.AddListener(() => OnClickSuccess(originButton));
                Button copyButton = Instantiate(originButton, originPictureContainer);
                copyButton.GetComponent<RectTransform>().anchoredPosition = originButton.GetComponent<RectTransform>().anchoredPosition;
                copyButton.gameObject.SetActive(true);
                copyButton.name = string.Format("Checker_{0}", i);
                copyButton.onClick.AddListener(() => OnClickSuccess(copyButton));
            }
            // One count per Checker pair, so finding a spot on either picture removes it from
            // both.
            remainSpotCount = sampleButtonList.Count;
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // 클릭 위치는 로컬 좌표로 변환됨
            Vector2 localPoint;
            // Runs only for clicks that reach the box itself; a click on a spot button is handled
            // by that button and does not reach here.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(GetComponent<RectTransform>(), eventData.position, eventData.pressEventCamera, out localPoint))
            {
                actionWrong?.Invoke();
                Transform effect = Instantiate(wrongEffectBrush, transform);
                effect.GetComponent<RectTransform>().anchoredPosition = localPoint;
                // SelfDestroy fades the mark out and then removes it.
                effect.gameObject.AddComponent<SelfDestroy>();
                effect.gameObject.SetActive(true);
            }
        }

        private void OnClickSuccess(Button button)
        {
            remainSpotCount--;
            actionSuccess?.Invoke(remainSpotCount);
            // 성공 이펙트 출력
            Vector2 position = button.GetComponent<RectTransform>().anchoredPosition;
            Transform successMain = Instantiate(successEffectBrush, originPictureContainer);
            successMain.GetComponent<RectTransform>().anchoredPosition = position;
            successMain.gameObject.SetActive(true);
            Transform successSub = Instantiate(successEffectBrush, wrongPictureContainer);
            successSub.GetComponent<RectTransform>().anchoredPosition = position;
            successSub.gameObject.SetActive(true);
            // 메인, 서브 그림에서 모두 제거
            originPictureContainer.Find(button.name).gameObject.SetActive(false);
            wrongPictureContainer.Find(button.name).gameObject.SetActive(false);
        }
    }
}
