/*
 * Runs the shaping step. Each button under songpyeonShapeButtonParent is renamed to its child
 * index. Clicking one plays its Selected animation, stores that index and shows the matching child
 * of songpyeonPot. selectedSongpyeonShapeIndex stays -1 until a choice is made, which blocks the
 * next step. GameStep_4 and GameOver later read it through GetSongpyeonShapeIndex.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SongpyeonMaking
{
	public class GameStep_3 : MonoBehaviour
	{
		public Transform songpyeonShapeButtonParent;
		public Transform songpyeonPot;

		int selectedSongpyeonShapeIndex;

		public void OnClickNextStep()
		{
			if (selectedSongpyeonShapeIndex == -1)
			{
				GamePlay.instance.ShowAlert("송편 모양을 선택해 주세요.");
				return;
			}
			// Moves straight to Step_4 through SetState instead of GamePlay.OnClickNextStep.
			GamePlay.instance.SetState(PlayState.Step_4);
		}

		public void Initialize()
		{
			Debug.Log("GameStep_3 초기화 송편 빚기");
			selectedSongpyeonShapeIndex = -1;

			int childIndex = 0;
			foreach (Transform child in songpyeonShapeButtonParent)
			{
				child.Find("SelectedSign").gameObject.SetActive(false);
				child.GetComponent<Button>().onClick.RemoveAllListeners();
				child.GetComponent<Button>().onClick.AddListener(() => { OnClickSongpyeonShape(child); });
				// OnClickSongpyeonShape parses this name back as the index, so button order must
				// match the pot children and the final sprite list.
				child.name = childIndex.ToString();
				childIndex++;
			}
		}

		public void OnClickSongpyeonShape(Transform songpyeonShape)
		{
			foreach (Transform child in songpyeonShapeButtonParent)
			{
				if (child == songpyeonShape)
				{
					child.GetComponent<Animator>().SetTrigger("Selected");
				}
				else
				{
					child.GetComponent<Animator>().SetTrigger("Idle");
				}
			}
			// The parsed index selects the pot child at the same position, which is the only one
			// left active.
			selectedSongpyeonShapeIndex = int.Parse(songpyeonShape.name);

			Transform songpyeonPotChild = songpyeonPot.GetChild(selectedSongpyeonShapeIndex);

			foreach (Transform t in songpyeonPot)
			{
				t.gameObject.SetActive(t == songpyeonPotChild);
			}
		}

		public int GetSongpyeonShapeIndex()
		{
			return selectedSongpyeonShapeIndex;
		}
	}
}
