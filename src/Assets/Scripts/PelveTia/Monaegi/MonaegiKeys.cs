namespace PelveTia.Monaegi
{
    /// <summary>
    /// 플레이어에게 입력받을 키 종류.
    /// 스테이지 설정에서 이 타입만 랜덤으로 조합해 등장시킵니다.
    /// </summary>
    public enum KeyType
    {
        Left,   // 왼쪽 방향키
        Right,  // 오른쪽 방향키
        Up,   // 위쪽 방향키
        Down,   // 아래쪽 방향키
        SpaceOnce,  // 스페이스 1회
        SpaceTwice  // 스페이스 2회
    }
}

namespace PelveTia.Monaegi
{
    public static class MonaegiKeys
    {
        
        /// <summary>
        /// UI에 표시할 키 이름
        /// </summary>
        public static string GetDisplayName(KeyType type)
        {
            switch (type)
            {
                case KeyType.Left: return "←";
                case KeyType.Right: return "→";
                case KeyType.Up: return "↑";
                case KeyType.Down: return "↓";
                case KeyType.SpaceOnce: return "스페이스한번";
                case KeyType.SpaceTwice: return "스페이스두번";
                // Values outside the six cases, such as a cast int, fall back to the enum name.
                default: return type.ToString();
            }
        }

        /// <summary>
        /// Every listed KeyType is exactly one of arrow or space. A new value needs adding to one
        /// of these checks.
        /// </summary>
        public static bool IsArrow(KeyType type)
        {
            return type == KeyType.Left || type == KeyType.Right || type == KeyType.Up || type == KeyType.Down;
        }

        public static bool IsSpace(KeyType type)
        {
            return type == KeyType.SpaceOnce || type == KeyType.SpaceTwice;
        }
    }
}
