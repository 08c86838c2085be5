/*
 * Runs the dough step, where the player picks one main and one sub ingredient from two button
 * groups. Each pick's image is copied into the "main" or "sub" slot under
 * selectedIngredientParent. mainIngredient and subIngredient hold the chosen labels, and an empty
 * string means nothing is picked. Initialize calls OnClickClearSelectedIngredient before rebinding
 * the buttons, so both strings hold "" when the first click arrives. GetScore reports whether the
 * chosen pair is the single accepted one, and GameOver maps that to the B tag.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


namespace SongpyeonMaking
{
	public class GameStep_2 : MonoBehaviour
	{
		public Transform mainIngredientButtonParent;
		public Transform subIngredientButtonParent;
		public Transform selectedIngredientParent;

		string mainIngredient;
		string subIngredient;

		public void OnClickNextStep()
		{

			// Advances only when both groups have a pick.
			if (mainIngredient == "" || subIngredient == "")
			{
				GamePlay.instance.ShowAlert("재료를 2개 선택해 주세요.");
				return;
			}
			GamePlay.instance.OnClickNextStep();
		}
		public void Initialize()
		{
			Debug.Log("GameStep_2 초기화 송편 반죽 재료선택");
			OnClickClearSelectedIngredient();

			// button is declared inside the loop, so each handler passes its own button.
			for (int i = 0; i < mainIngredientButtonParent.childCount; i++)
			{
				GameObject button = mainIngredientButtonParent.GetChild(i).gameObject;
				button.transform.Find("Selected").gameObject.SetActive(false);
				button.GetComponent<Button>().onClick.RemoveAllListeners();
				button.GetComponent<Button>().onClick.AddListener(() =>
				{
					OnClickMainIngredient(button);
				});
			}

			for (int i = 0; i < subIngredientButtonParent.childCount; i++)
			{
				GameObject button = subIngredientButtonParent.GetChild(i).gameObject;
				button.transform.Find("Selected").gameObject.SetActive(false);
				button.GetComponent<Button>().onClick.RemoveAllListeners();
				button.GetComponent<Button>().onClick.AddListener(() =>
				{
					OnClickSubIngredient(button);

				});
			}
		}

		void OnClickMainIngredient(GameObject ingredientButton)
		{
			GameManager.instance.PlaySound(GameManager.SoundType.Button);

			string text = ingredientButton.GetComponentInChildren<TextMeshProUGUI>().text;
			// This is a substring test on the stored label. When nothing is picked, mainIngredient
			// is empty, so a first pick with a non-empty label passes.
			if (mainIngredient.Contains(text))
			{
				Debug.Log("이미 선택된 재료입니다: " + text);
				GamePlay.instance.ShowAlert("이미 선택한 재료예요.");
				return;
			}
			// A second main pick is ignored rather than replacing the current one; the player must
			// clear both picks to change it.
			if (mainIngredient != "")
			{
				Debug.Log("메인 재료선택 중복");
				return;
			}

			// Highlights are exclusive across both groups: picking a main removes any sub
			// highlight, and OnClickSubIngredient does the reverse.
			foreach (Transform i in subIngredientButtonParent)
			{
				i.transform.Find("Selected").gameObject.SetActive(false);
			}

			foreach (Transform i in mainIngredientButtonParent)
			{
				i.transform.Find("Selected").gameObject.SetActive(i == ingredientButton.transform);
			}

			Transform parent = selectedIngredientParent.Find("main");
			// The button's "mainImage" child supplies the texture shown in the slot.
			parent.GetComponentInChildren<RawImage>().texture = ingredientButton.transform.Find("mainImage").GetComponent<RawImage>().texture;
			parent.GetComponentInChildren<RawImage>().SetNativeSize();
			parent.gameObject.SetActive(true);
			mainIngredient = text;

		}

		void OnClickSubIngredient(GameObject ingredientButton)
		{
			GameManager.instance.PlaySound(GameManager.SoundType.Button);

			string text = ingredientButton.GetComponentInChildren<TextMeshProUGUI>().text;
			if (subIngredient.Contains(text))
			{
				Debug.Log("이미 선택된 재료입니다: " + text);
				GamePlay.instance.ShowAlert("이미 선택한 재료예요.");
				return;
			}
			if (subIngredient != "")
			{
				Debug.Log("부재료선택 중복");
				return;
			}
			foreach (Transform i in mainIngredientButtonParent)
			{
				i.transform.Find("Selected").gameObject.SetActive(false);
			}

			foreach (Transform i in subIngredientButtonParent)
			{
				i.transform.Find("Selected").gameObject.SetActive(i == ingredientButton.transform);
			}

			Transform parent = selectedIngredientParent.Find("sub");
			parent.GetComponentInChildren<RawImage>().texture = ingredientButton.transform.Find("mainImage").GetComponent<RawImage>().texture;
			parent.GetComponentInChildren<RawImage>().SetNativeSize();
			parent.gameObject.SetActive(true);
			subIngredient = text;
		}

		public void OnClickClearSelectedIngredient()
		{

			mainIngredient = "";
			subIngredient = "";
			foreach (Transform selected in selectedIngredientParent)
			{
				selected.GetComponentInChildren<RawImage>().texture = null;
				selected.gameObject.SetActive(false);

			}

			foreach (Transform i in mainIngredientButtonParent)
			{
				i.transform.Find("Selected").gameObject.SetActive(false);
			}
			foreach (Transform i in subIngredientButtonParent)
			{
				i.transform.Find("Selected").gameObject.SetActive(false);
			}
		}

		public bool GetScore()
		{
			// True only when the main label is exactly 멥쌀가루 and the sub label exactly 물; GameOver
			// turns true into B1.
			return mainIngredient == "멥쌀가루" && subIngredient == "물";
		}

	}
}
