/*
 * Activates the result panel and fills it for one step: label, success or failure text, and index
 * 0 or 1 of the images and buttons, chosen by outcome.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class PlayStepResult : MonoBehaviour
{
	public TextMeshProUGUI stepText;
	public TextMeshProUGUI resultText;
	public Image[] resultImages;

	public GameObject[] buttons;
	public TextMeshProUGUI buttonText;

	void Start()
	{
		
	}

	public void SetShow(int step, bool isSuccess)
	{
		gameObject.SetActive( true );
		stepText.text = $"{step}단계 ";
		resultText.text = isSuccess == true ? "성공!" : "실패!";
		resultImages[0].gameObject.SetActive( isSuccess );
		resultImages[1].gameObject.SetActive( !isSuccess );

		buttons[0].gameObject.SetActive( isSuccess ); // 다음단계 버튼
		buttons[1].gameObject.SetActive( !isSuccess ); // 다시시작 버튼

		// Only step 3 gets the view-results label.
		buttonText.text = step == 3 ? "결과 보기" : "다음 단계로";
	}
}
