namespace QuizKing
{
    /// <summary>
    /// 퀴즈왕 캐릭터 타입
    /// </summary>
    public enum QuizKingCharacterType
    {
        /// <summary>
        /// Player is 2; the two NPCs come before it as 0 and 1.
        /// </summary>
        Npc1,
        Npc2,
        Player
    }
}
