/*
 * Runs the steaming step. Initialize shows the pot child for the shape chosen in step 3 and starts
 * a coroutine that raises cookingProgressSlider from 0 to 1.5 over ten seconds. As the slider
 * rises, the fire and pot animations speed up. OnClickStopCooking freezes the slider and ends the
 * game through GameManager, and GetScore then reads the frozen value as a percentage for GameOver.
 * Disabling the object also stops the coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SongpyeonMaking
{
	public class GameStep_4 : MonoBehaviour
	{

		public Slider cookingProgressSlider;

		public Animator fireAnimator;
		public Animator songpyeonPotAnimator;

		public Transform songpyeonPot;

		public void OnClickNextStep ()
        {
			GameManager.instance.OnClickGameOver();
        }

		public void Initialize()
		{
			Debug.Log("GameStep_4 초기화 송편 찌기");


			StartCoroutine(FillCookingProgressSlider());

			int selectedSongpyeonShapeIndex = GamePlay.instance.GetComponentInChildren<GameStep_3>(true).GetSongpyeonShapeIndex();
			// Relies on step 3 leaving a valid index; its next-step check keeps -1 from reaching
			// here.
			Transform songpyeonPotChild = songpyeonPot.GetChild(selectedSongpyeonShapeIndex);
			foreach (Transform t in songpyeonPot)
			{
				t.gameObject.SetActive(t == songpyeonPotChild);

			}
		}

        private void OnDisable()
        {
			Debug.Log("GameStep_4 비활성화 송편 찌기 중지");
			StopAllCoroutines();
		}


        IEnumerator FillCookingProgressSlider()
		{
			float startTime = Time.realtimeSinceStartup;

			// A max of 1.5 lets the percentage pass 100, which GameOver scores as over-steamed.
			cookingProgressSlider.maxValue = 1.5f;
			cookingProgressSlider.value = 0;
			float elapsedTime = 0f;
			float duration = 10f;

			while (elapsedTime < duration)
			{
				// The fill is linear: after 5 seconds the value is 0.5×1.5 = 0.75, which GetScore
				// reports as 75.
				cookingProgressSlider.value = (elapsedTime / duration) * cookingProgressSlider.maxValue;
				elapsedTime += Time.deltaTime;
				yield return null;

				// Animator speed follows the slider value each frame.
				fireAnimator.SetFloat("speedMultiplier", cookingProgressSlider.value);
				songpyeonPotAnimator.SetFloat("speedMultiplier", cookingProgressSlider.value);
			}
			cookingProgressSlider.value = cookingProgressSlider.maxValue;
			Debug.Log(Time.realtimeSinceStartup - startTime);
        }

		public void OnClickStopCooking()
		{
			// Stopping first freezes the slider value that GetScore will read.
			StopAllCoroutines();
			OnClickNextStep();
		}

		public int GetScore()
		{
			// The cast truncates toward zero, so 0.999 becomes 99.
			return (int)(cookingProgressSlider.value * 100);
		}
	}

}
