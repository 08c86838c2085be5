/*
 * Whenever this UI element's rectangle changes size, it waits for the frame to end and then tells
 * every active UltimateJoystick in the scene to recompute its positioning.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class UltimateJoystickScreenSizeUpdater : UIBehaviour
{
	protected override void OnRectTransformDimensionsChange()
	{
		// Unity cannot start a coroutine on an inactive object, so resizes while hidden are
		// ignored.
		if(gameObject == null || !gameObject.activeInHierarchy)
		{
			return;
		}
			
		StartCoroutine("YieldPositioning");
	}

	IEnumerator YieldPositioning()
	{
		// Waiting until the frame ends lets the joysticks read the finished new dimensions.
		yield return new WaitForEndOfFrame();

		UltimateJoystick[] ultimateJoysticks = FindObjectsOfType(typeof(UltimateJoystick)) as UltimateJoystick[];
		foreach(UltimateJoystick ultimateJoystick in ultimateJoysticks)
		{
			ultimateJoystick.UpdatePositioning();
		}
	}
}
