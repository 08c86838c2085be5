/*
 * Defines the tal type ids and names shared by the bingo code. Ids 0 to 6 are ordinary tals that
 * index TalNames, the joker takes the next id, 7, and -1 marks an empty slot.
 */
namespace PelveTia.TalnoriBingo
{
    /// <summary>
    /// 탈 빙고 전용 상수/이름 정의 파일.
    /// talTypeId: 0~6=일반 탈, 7=다롱이(조커), -1=빈칸/없음
    /// </summary>
    public static class TalDef
    {
        public const int TalCount = 7;
        public const int DalongiId = 7;
        public const int Dalongi = DalongiId;
        public const int StageCount = 5;

        public static readonly string[] TalNames =
        {
            "각시탈",
            "노장탈",
            "양반탈",
            "팔선녀탈",
            "말뚝이탈",
            "취발이탈",
            "시시딱딱이탈"
        };

        public const string DalongiName = "다롱이";
        public const int EmptyId = -1;

        public static string GetTalName(int talTypeId)
        {
            // The joker is checked first because its id 7 lies past the end of TalNames.
            if (IsDalongi(talTypeId))
            {
                return DalongiName;
            }
            if (talTypeId >= 0 && talTypeId < TalNames.Length)
            {
                return TalNames[talTypeId];
            }
            // Ids outside 0..7, EmptyId included, fall back to a generic name.
            return "탈";
        }

        public static bool IsValidTalType(int talTypeId)
        {
            // Unlike IsNormalTal, this also accepts the joker id.
            return talTypeId >= 0 && talTypeId <= DalongiId;
        }

        public static bool IsNormalTal(int talTypeId)
        {
            return talTypeId >= 0 && talTypeId < TalCount;
        }

        public static bool IsDalongi(int talTypeId)
        {
            return talTypeId == DalongiId;
        }
    }
}
