/*
 * Handles a shape-selection step. Initialize renames each choice under selectedSaealsimParent to
 * its child index, clears its highlight and wires its button to OnClickSaealsim; it also hides
 * everything in redBeanSoupBowl. Picking a choice highlights only that choice and copies its
 * RawImage texture onto every bowl item, showing them. The chosen name is stored as text so
 * GetSaealsimIndex can parse it back to a number. OnClickNextStep refuses to move on to Step_4
 * until a choice exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace RedBeanGame
{
    public class GameStep_3 : MonoBehaviour
    {
        [System.Serializable]
        public class SaealsimResource
        {
            public string name;
            public Texture image;
        }
        public List<SaealsimResource> saealsimResources;
        public Transform selectedSaealsimParent;
        public Transform redBeanSoupBowl;
        /// <summary>
        /// Empty string means no choice yet; otherwise it holds the child index as text, e.g. "2".
        /// </summary>
        string selectedSaealsimName;

        public void OnClickNextStep()
        {
            RedBean.RedBeanGameManager.instance.PlaySound(RedBean.RedBeanGameManager.SoundType.Button);
            // The button sound has already played even when this alert blocks advancing.
            if (selectedSaealsimName == "")
            {
                RedBean.GamePlay.instance.ShowAlert("새알심 모양을 선택해주세요.");
                return;
            }
            RedBean.GamePlay.instance.SetState(RedBean.PlayState.Step_4);
        }

        public void Initialize()
        {
            Debug.Log("GameStep_3 초기화 팥죽 새알심 넣기");
            selectedSaealsimName = "";

            int index = 0;
            foreach (Transform child in selectedSaealsimParent)
            {
                // Naming by index is what lets GetSaealsimIndex parse the selection back into a
                // number.
                child.name = index.ToString();
                child.Find("Mask/Selected").gameObject.SetActive(false);
                // Clearing first keeps repeated Initialize calls from stacking duplicate handlers
                // on the same button.
                child.GetComponent<Button>().onClick.RemoveAllListeners();
                // foreach gives each iteration its own child variable, so every listener passes
                // its own transform.
                child.GetComponent<Button>().onClick.AddListener(() => OnClickSaealsim(child));
                index++;
            }

            foreach (Transform child in redBeanSoupBowl)
            {
                child.gameObject.SetActive(false);
            }
        }

        public void OnClickSaealsim(Transform saealsim)
        {
            foreach (Transform child in selectedSaealsimParent)
            {
                // The highlight is set before the duplicate check, so clicking the current choice
                // again still leaves only it highlighted.
                child.Find("Mask/Selected").gameObject.SetActive(child == saealsim);
            }
            if (selectedSaealsimName == saealsim.name)
            {
                Debug.Log("이미 선택된 새알심입니다.");
                return;
            }
            selectedSaealsimName = saealsim.name;
            foreach (Transform child in redBeanSoupBowl)
            {
                child.gameObject.SetActive(true);
                // saealsim의 child 중에 RawImage를 가진 오브젝트를 찾아서 texture를 가져온다.
                child.GetComponentInChildren<RawImage>().texture = saealsim.GetComponentInChildren<RawImage>().texture;
            }
        }

        public int GetSaealsimIndex()
        {
            // Parsing the empty string throws a FormatException, so this needs a selection to have
            // been made first.
            return int.Parse(selectedSaealsimName);
        }
    }
}
