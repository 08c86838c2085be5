/*
 * Runs the filling-selection step, where each clicked ingredient button fills the next empty slot
 * under selectedIngredientParent in click order. cookedIngredients holds the chosen button labels
 * and is the state shared by the click, clear, next-step and score methods. Initialize must run
 * first because it creates that list and binds the buttons. GetScore counts how many picks appear
 * in its own list of good fillings, and GameOver turns that count into the A tag.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace SongpyeonMaking
{
	public class GameStep_1 : MonoBehaviour
	{
		[System.Serializable]
		public class IngredientResource
		{
			public string name;
			public Texture image;
			public Texture selectedImage;
		}

		public Transform ingredientButtonParent;
		public Transform selectedIngredientParent;
		/// <summary>
		/// OnClickIngredient looks entries up by name, so each name must equal the label shown on
		/// its button; Initialize reads entries by button index.
		/// </summary>
		public List<IngredientResource> ingredientResourceList = new List<IngredientResource>();



		/// <summary>
		/// Only its Count is used, capping how many buttons receive art and labels in Initialize.
		/// </summary>
		List<string> ingredientResources = new List<string> { "강남콩", "고추장", "설탕", "치즈", "간장", "멸치", "대파", "볶은깨" };


		List<string> cookedIngredients;

		public void OnClickNextStep()
		{

			// The number of slot children is the required pick count; the alert text assumes there
			// are three.
			if (cookedIngredients.Count < selectedIngredientParent.childCount)
			{
				GamePlay.instance.ShowAlert("재료를 3개 선택해 주세요.");
				return;
			}
			GamePlay.instance.OnClickNextStep();
		}

		public void Initialize()
		{
			Debug.Log("GameStep_1 초기화 송편 재료선택");
			cookedIngredients = new List<string>();
			foreach (Transform selected in selectedIngredientParent)
			{
				selected.GetComponent<RawImage>().texture = null;
				selected.gameObject.SetActive(false);
			}

			// 버튼 리소스 적용
			for (int i = 0; i < ingredientButtonParent.childCount; i++)
			{
				GameObject newButton = ingredientButtonParent.GetChild(i).gameObject;

				if (i < ingredientResources.Count)
				{
					newButton.GetComponentInChildren<RawImage>().texture = ingredientResourceList[i].image;
					newButton.GetComponentInChildren<TextMeshProUGUI>().text = ingredientResourceList[i].name;
					newButton.transform.Find("Selected").gameObject.SetActive(false);

				}

				// Removing listeners first keeps repeated Initialize calls from stacking handlers.
				// newButton is declared inside the loop, so each lambda captures its own button.
				newButton.GetComponent<Button>().onClick.RemoveAllListeners();
				newButton.GetComponent<Button>().onClick.AddListener(() =>
				{
					OnClickIngredient(newButton);

				});
			}
		}


		void OnClickIngredient(GameObject ingredientButton)
		{
			GameManager.instance.PlaySound(GameManager.SoundType.Button);
			// Once every slot is filled, further clicks are ignored until
			// OnClickClearSelectedIngredient empties the list.
			if (cookedIngredients.Count >= selectedIngredientParent.childCount)
			{
				Debug.Log("재료 선택 초과");
				return;
			}


			foreach (Transform i in ingredientButtonParent)
			{
				i.transform.Find("Selected").gameObject.SetActive(i == ingredientButton.transform);
			}

			string selectedText = ingredientButton.GetComponentInChildren<TextMeshProUGUI>().text;
			// Duplicates are detected by label text, after the highlight has already moved to the
			// clicked button.
			if (cookedIngredients.Contains(selectedText))
			{
				Debug.Log("이미 선택된 재료입니다: " + selectedText);
				GamePlay.instance.ShowAlert("이미 선택한 재료예요.");
				return;
			}

			// The list's Count is the index of the next free slot, so slots fill in child order.
			Transform newSelected = selectedIngredientParent.GetChild(cookedIngredients.Count);
			IngredientResource ingredientResource = ingredientResourceList.Find(x => x.name == selectedText);
			newSelected.GetComponent<RawImage>().texture = ingredientResource.selectedImage;
			newSelected.GetComponent<RawImage>().SetNativeSize();
			newSelected.gameObject.SetActive(true);
			cookedIngredients.Add(selectedText);

		}

		/// <summary>
		/// Resets the list, slots and highlights so picking can start over; the button bindings
		/// from Initialize stay in place.
		/// </summary>
		public void OnClickClearSelectedIngredient()
		{
			cookedIngredients.Clear();
			foreach (RectTransform selected in selectedIngredientParent)
			{
				selected.GetComponent<RawImage>().texture = null;
				selected.gameObject.SetActive(false);

			}

			foreach (Transform i in ingredientButtonParent)
			{
				i.transform.Find("Selected").gameObject.SetActive(false);
			}

			GameManager.instance.PlaySound(GameManager.SoundType.Button);
		}

		public int GetScore()
		{
			// Picks count here only when their label equals one of these strings exactly.
			List<string> freshIngredients = new List<string> { "강낭콩", "설탕", "볶은 깨" };

			int freshIngredientCount = 0;
			foreach (string i in cookedIngredients)
			{
				if (freshIngredients.Contains(i) == true)
				{
					freshIngredientCount++;
				}
			}

			return freshIngredientCount;


		}
	}
}
