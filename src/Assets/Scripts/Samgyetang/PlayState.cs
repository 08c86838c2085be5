/*
 * Declares four play steps, Step_1 to Step_4, valued 0 through 3.
 */
namespace Samgyetang
{
    public enum PlayState
    {
        Step_1,
        Step_2,
        Step_3,
        Step_4,
    }
}
