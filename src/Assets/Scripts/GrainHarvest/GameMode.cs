namespace GrainHarvest
{
    /// <summary>
    /// 게임 모드 (1인용/2인용)
    /// </summary>
    public enum GameMode
    {
        /// <summary>
        /// 1인용
        /// </summary>
        SinglePlayer,
        
        /// <summary>
        /// 2인용
        /// </summary>
        TwoPlayer
    }
}
