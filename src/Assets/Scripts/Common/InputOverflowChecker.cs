/*
 * Fires an inspector-wired event when the rendered text wraps past a line limit. Start hooks the
 * check onto every value change of the input field, and the check can also be called directly.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


public class InputOverflowChecker : MonoBehaviour
{
	public InputField mainInputField;
	public Text textComponent;
	public int maxAllowedLines = 5; // 최대 5줄

	[Tooltip("비우면 mainInputField Rect 높이로 세로 영역 계산. ScrollRect Viewport 등 보이는 영역이 따로 있으면 지정.")]
	public RectTransform verticalHeightReference;

	[Tooltip("현재 줄 수가 한도를 넘을 때 호출. 인스펙터에서 다른 오브젝트의 public 메서드를 연결할 수 있습니다.")]
	public UnityEvent onExceededMaxLines;


	void Start()
	{
		if (mainInputField != null)
		{
			// 텍스트가 변경될 때마다 줄 수를 체크하도록 등록
			mainInputField.onValueChanged.AddListener( (a) => CheckLineCount() );
		}
	}

	// 이 메서드를 외부에서 호출하면 줄 수를 체크!
	public void CheckLineCount()
	{
		if (textComponent == null)
			return;

		// Rebuilds layout first so lineCount reflects the text just typed, not the previous
		// frame's layout.
		Canvas.ForceUpdateCanvases();
		int currentLines = textComponent.cachedTextGenerator.lineCount;

		Debug.Log("currentLines: " + currentLines + " maxAllowedLines: " + maxAllowedLines);
		if (currentLines > maxAllowedLines)
		{
			onExceededMaxLines?.Invoke();
		}
	}
}
