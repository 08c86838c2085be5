using UnityEngine;

namespace SamgyetangGame
{
    public class GameStep_4 : MonoBehaviour
    {
        public Transform selectedSaealsimParent;

        string selectedBowlDesignId;
        public void OnClickNextStep()
        {
            if (string.IsNullOrEmpty(selectedBowlDesignId))
            {
                Samgyetang.GamePlay.instance.ShowAlert("삼계탕 담을 그릇을 선택해주세요.");
                return;
            }
            Samgyetang.SamgyetangGameManager.instance.OnClickGameOver();
        }

        public void Initialize()
        {
            Debug.Log("GameStep_4 초기화 삼계탕 그릇 선택");
            selectedBowlDesignId = string.Empty;

            int i = 0;
            foreach (var child in selectedSaealsimParent!)
            {
                var _child = (Transform)child;
                _child.name = i.ToString();
                _child.Find("Mask/Selected").gameObject.SetActive(false);
                _child.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                _child.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnClickSaealsim(_child));
                i++;
            }
        }

        public void OnClickSaealsim(Transform saealsim)
        {
            foreach (Transform child in selectedSaealsimParent)
            {
                child.Find("Mask/Selected").gameObject.SetActive(child == saealsim);
            }

            if (selectedBowlDesignId == saealsim.name)
            {
                Debug.Log("이미 선택된 그릇입니다.");
                return;
            }

            selectedBowlDesignId = saealsim.name;
        }

        public int GetSaealsimIndex()
        {
            if (string.IsNullOrEmpty(selectedBowlDesignId))
                return 0;

            return int.Parse(selectedBowlDesignId);
        }

    }
}
