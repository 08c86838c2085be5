/*
 * Shows a random yut-throw result. It picks one of five outcomes with equal odds and writes the
 * outcome's name. It then sets each stick image to one of two sprites, so the count of sprites[0]
 * sticks matches the outcome: one, two, three, all or none. Every stick is also tilted by a random
 * angle, and the button label depends on the caller's throw count.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class YutResult : MonoBehaviour
{
	/// <summary>
	/// Only the array's length is read; each branch writes its own label string.
	/// </summary>
	string[] results = { "도", "개", "걸", "윷", "모" };
	public Sprite[] sprites;
	public Image[] Yuts;
	public TextMeshProUGUI resultText;
	public TextMeshProUGUI buttonText;

	void Start()
	{
		
	}

	public void Show(int count)
	{
		gameObject.SetActive(true);

		// Counts 0 and 1 offer another throw, and 2 or more switch to the results label; for
		// example, calls with 0, 1 and 2 end on the results label.
		if (count < 2)
		{
			buttonText.text = "다음 윷 던지기";
		}
		else
		{
			buttonText.text = "결과 확인하기";
		}

		// The integer Range excludes its maximum, so ran is 0 to 4.
		int ran = UnityEngine.Random.Range( 0, results.Length);

		if (ran == 0) 
		{
			resultText.text = "도";
			// Exactly one random stick gets sprites[0], and the rest get sprites[1].
			int num = UnityEngine.Random.Range(0, Yuts.Length);
			for (int i = 0; i < Yuts.Length; i++) 
			{
				Yuts[i].sprite = i == num ? sprites[0] : sprites[1];

				// The integer Range excludes 30, so the tilt is -30 to 29 degrees.
				int ranAngle = UnityEngine.Random.Range(-30, 30);
				Yuts[i].transform.localEulerAngles = new Vector3(0f, 0f, ranAngle);
			}

		}
		else if (ran == 1) 
		{
			resultText.text = "개";
			int num = UnityEngine.Random.Range(0, Yuts.Length);
			int num2 = UnityEngine.Random.Range(0, Yuts.Length);

			// This re-roll needs at least two sticks to finish; it guarantees two distinct marked
			// sticks.
			while (num == num2)
			{
				num2 = UnityEngine.Random.Range(0, Yuts.Length);
			}
			
			for (int i = 0; i < Yuts.Length; i++)
			{
				Yuts[i].sprite = (i == num || i == num2) ? sprites[0] : sprites[1];

				int ranAngle = UnityEngine.Random.Range(-30, 30);
				Yuts[i].transform.localEulerAngles = new Vector3(0f, 0f, ranAngle);
			}
		}
		else if (ran == 2)
		{
			resultText.text = "걸";
			int num = UnityEngine.Random.Range(0, Yuts.Length);
			int num2 = UnityEngine.Random.Range(0, Yuts.Length);

			while (num2 == num)
			{
				num2 = UnityEngine.Random.Range(0, Yuts.Length);
			}

			int num3 = UnityEngine.Random.Range(0, Yuts.Length);
			// This loop needs at least three sticks. With four sticks, marks at 0, 2 and 3 leave
			// only stick 1 on sprites[1].
			while (num3 == num ||  num3 == num2)
			{
				num3 = UnityEngine.Random.Range(0, Yuts.Length);
			}

			for (int i = 0; i < Yuts.Length; i++)
			{
				Yuts[i].sprite = (i == num || i == num2 || i == num3) ? sprites[0] : sprites[1];

				int ranAngle = UnityEngine.Random.Range(-30, 30);
				Yuts[i].transform.localEulerAngles = new Vector3(0f, 0f, ranAngle);
			}
		}
		else if (ran == 3) 
		{
			// Yut marks every stick and mo marks none, so these branches need no index picking.
			resultText.text = "윷";
			for (int i = 0; i < Yuts.Length; i++)
			{
				Yuts[i].sprite = sprites[0];

				int ranAngle = UnityEngine.Random.Range(-30, 30);
				Yuts[i].transform.localEulerAngles = new Vector3(0f, 0f, ranAngle);
			}
		}
		else if (ran == 4) 
		{
			resultText.text = "모";
			for (int i = 0; i < Yuts.Length; i++)
			{
				Yuts[i].sprite = sprites[1];

				int ranAngle = UnityEngine.Random.Range(-30, 30);
				Yuts[i].transform.localEulerAngles = new Vector3(0f, 0f, ranAngle);
			}
		}
	}
}
