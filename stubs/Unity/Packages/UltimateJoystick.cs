// Stand-in for the Ultimate Joystick asset: an on-screen stick whose axes (-1..1) the player sets with `joy x y`.
using UnityEngine;

public class UltimateJoystick : MonoBehaviour
{
    internal float horizontal;
    internal float vertical;

    public float GetHorizontalAxis() => horizontal;
    public float GetVerticalAxis() => vertical;
    /// <summary>
    /// This does nothing in this stub, unlike the asset, which repositions the joystick.
    /// </summary>
    public void UpdatePositioning() { }
}
