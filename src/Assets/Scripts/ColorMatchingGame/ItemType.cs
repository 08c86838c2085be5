/*
 * Lists five item kinds, valued 0 to 4 in declaration order.
 */
namespace ColorMatchingGame
{
    public enum ItemType
    {
        Dugeonju,
        Gukhaju,
        Changpoju,
        Aengduhwachae,
        Dosoju
    }
}
