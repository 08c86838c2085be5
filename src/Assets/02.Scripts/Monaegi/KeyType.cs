namespace PelveTia.Monaegi
{
    /// <summary>
    /// 모내기 게임 키 입력 타입
    /// </summary>
    public enum KeyType
    {
        Left,   // 왼쪽
        Right,  // 오른쪽
        Up,     // 위
        Down,   // 아래
        SpaceOnce,   // 스페이스 (1회)
        SpaceTwice,  // 스페이스 (2회)
    }
}
