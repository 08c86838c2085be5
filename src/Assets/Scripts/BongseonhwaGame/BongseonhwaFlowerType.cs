namespace BongseonhwaGame
{
    /// <summary>
    /// Unity stores enum fields as integers, so add new flowers at the end.
    /// </summary>
    public enum BongseonhwaFlowerType
    {
        Pink,   // 분홍
        Cherry, // 벚꽃
        Purple, // 보라
        Leaf,   // 이파리
    }
}
