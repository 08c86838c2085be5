/*
 * Two placement modes: a grid layout, or random positions inside an area.
 */
namespace MinhwaPuzzle
{
    public enum PlacementMode
    {
        Grid,
        RandomInArea
    }
}
