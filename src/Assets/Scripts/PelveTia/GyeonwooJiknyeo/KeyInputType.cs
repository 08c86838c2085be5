namespace PelveTia.GyeonwooJiknyeo
{
    /// <summary>
    /// 키 입력 타입 (견우 직녀 게임용)
    /// </summary>
    public enum KeyInputType
    {
        /// <summary>
        /// Left is 0, and Space comes last at 4.
        /// </summary>
        Left,   // 왼쪽
        Right,  // 오른쪽
        Up,     // 위
        Down,   // 아래
        Space   // 스페이스
    }
}
