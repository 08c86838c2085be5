/*
 * Bowl selection step: Initialize names each child button of bowlDesignButtonParent after its
 * index, hides its highlight and routes its click to OnClickBowlDesign, which highlights only the
 * clicked bowl and stores its name. The next-step button shows an alert until a bowl is chosen,
 * then ends the game, and GetBowlDesignIndex turns the stored name back into the index.
 */
using UnityEngine;

namespace SamgyetangGame
{
    public class GameStep_4 : MonoBehaviour
    {
        public Transform bowlDesignButtonParent;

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
            foreach (Transform child in bowlDesignButtonParent)
            {
                child.name = i.ToString();
                child.Find("Mask/Selected").gameObject.SetActive(false);
                // Clearing listeners first stops repeated Initialize calls from stacking handlers;
                // each lambda captures its own loop child.
                child.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
                child.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => OnClickBowlDesign(child));
                i++;
            }
        }

        public void OnClickBowlDesign(Transform bowlDesign)
        {
            foreach (Transform child in bowlDesignButtonParent)
            {
                child.Find("Mask/Selected").gameObject.SetActive(child == bowlDesign);
            }

            if (selectedBowlDesignId == bowlDesign.name)
            {
                Debug.Log("이미 선택된 그릇입니다.");
                return;
            }

            selectedBowlDesignId = bowlDesign.name;
        }

        public int GetBowlDesignIndex()
        {
            if (string.IsNullOrEmpty(selectedBowlDesignId))
                return 0;

            // Initialize set each name to its index, so it parses; 0 is also returned when nothing
            // has been selected.
            return int.Parse(selectedBowlDesignId);
        }

    }
}
