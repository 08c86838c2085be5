/*
 * Two counting kinds, with LeftRight pinned to 0 and Space to 1.
 */
namespace GrainHarvest
{
    public enum CountingType
    {
        LeftRight = 0,
        Space = 1
    }
}
