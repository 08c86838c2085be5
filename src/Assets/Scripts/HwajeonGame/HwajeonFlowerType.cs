/*
 * Eight flower kinds in two groups, each group with three numbered variants and a withered one.
 */
namespace HwajeonGame
{
    /// <summary>
    /// 화전놀이 꽃 종류
    /// </summary>
    public enum HwajeonFlowerType
    {
        Gukhwa_1,
        Gukhwa_2,
        Gukhwa_3,
        Gukhwa_Withered,
        Jindallae_1,
        Jindallae_2,
        Jindallae_3,
        Jindallae_Withered
    }
}
