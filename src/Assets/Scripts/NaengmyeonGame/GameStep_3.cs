using UnityEngine;
using UnityEngine.UI;
using TMPro;
using Naengmyeon;

namespace NaengmyeonGame
{
    // 냉면(면) 만들기 3: 면 종류 선택 고르기
    public class GameStep_3 : MonoBehaviour
    {
        public Transform noodleTypeButtonParent;    // 면 종류 버튼들의 부모

        string selectedNoodleTypeId; // 선택된 면 종류

        /// <summary>
        /// 단계 진입 시 초기화
        /// </summary>
        public void Initialize()
        {
            selectedNoodleTypeId = string.Empty;

            if (noodleTypeButtonParent == null)
                return;

            int index = 0;
            // Button names become their child index ("0", "1", …). The selection id and both
            // int.Parse calls depend on this, so Initialize must run before any click.
            foreach (Transform child in noodleTypeButtonParent)
            {
                // 버튼 오브젝트 이름을 인덱스로 설정
                child.name = index.ToString();

                // 선택 표시 초기화 — Mask/Selected 경로
                Transform selectedImage = child.Find("Mask/Selected");
                if (selectedImage != null)
                    selectedImage.gameObject.SetActive(false);

                // 버튼 클릭 리스너 등록 — 해당 버튼에 Button 컴포넌트가 있으면 등록
                Button btn = child.GetComponent<Button>();
                if (btn != null)
                {
                    btn.onClick.RemoveAllListeners();
                    // In a foreach, each lambda captures its own child, so every listener selects
                    // its own button.
                    btn.onClick.AddListener(() => OnClickNoodleType(child));
                }

                index++;
            }
        }

        /// <summary>
        /// 다음 단계 버튼 클릭 시 호출
        /// </summary>
        public void OnClickNextStep()
        {
            if (string.IsNullOrEmpty(selectedNoodleTypeId))
            {
                GamePlay.instance.ShowAlert("냉면 면 종류를 선택해 주세요.");
                return;
            }

            GamePlay.instance.OnClickNextStep();
        }

        /// <summary>
        /// 냉면 면 종류 버튼 클릭 시 호출
        /// </summary>
        /// <param name="noodleButton"></param>
        public void OnClickNoodleType(Transform noodleButton)
        {
            if (noodleTypeButtonParent == null)
                return;

            foreach (Transform child in noodleTypeButtonParent)
            {
                Transform selectedImage = child.Find("Mask/Selected");
                if (selectedImage != null)
                    selectedImage.gameObject.SetActive(child == noodleButton);
            }

            // Clicking the selected button again keeps it selected; there is no way to clear the
            // choice.
            if (selectedNoodleTypeId == noodleButton.name)
                return;

            selectedNoodleTypeId = noodleButton.name;
        }

        /// <summary>
        /// GameStep_3_2에서 Animator 트리거 선택에 쓰는 면 버튼 인덱스 (첫 칸 0, 두번째 칸 1, …).
        /// 아직 선택하지 않았으면 0.
        /// </summary>
        public int GetSelectedNoodleTypeIndex()
        {
            if (string.IsNullOrEmpty(selectedNoodleTypeId))
                return 0;
            return int.Parse(selectedNoodleTypeId);
        }

        /// <summary>
        /// 선택된 면 종류 버튼 태그 반환(부모 순서의 [index] TMP Text와 일치)
        /// </summary>
        public string GetNoodleTypeTag()
        {
            // Call only after a selection: an empty id does not parse.
            Transform child = noodleTypeButtonParent.GetChild(int.Parse(selectedNoodleTypeId));
            string text = child.GetComponentInChildren<TextMeshProUGUI>().text;
            // Text containing 메밀 or 전분 gives E1; any other text gives E2.
            if (text.Contains("메밀") || text.Contains("전분"))
            {
                return "E1";
            }
            else
            {
                return "E2";
            }
        }
    }
}
