/*
 * Turns a plain-text stage file into a list of stages, each a list of NoteEntry rows. A line
 * starting with '#' either opens a new stage, when it matches the header pattern, or holds
 * '|'-separated key=value metadata, when it contains '='. Metadata is held as pending and given to
 * the next key row only, then reset. Every other line is split into key symbols, and a line with
 * at least one recognized symbol becomes a row. LoadFromStreamingAssets reads the file and returns
 * an empty list when it is missing or unreadable.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using System.IO;
using UnityEngine;

namespace PelveTia.GyeonwooJiknyeo
{
    /// <summary>
    /// One key row of a stage, plus the metadata that was pending when the row was read.
    /// </summary>
    public class NoteEntry
    {
        public List<KeyInputType> Keys = new List<KeyInputType>();
        public string BgmPath = "";
        /// <summary>setting.txt bgmName= (표시용, 예: 국악 배경음악 #99 / 공유마당(한국저작권위원회) / CC BY)</summary>
        public string BgmName = "";
        public string NoteName = "";
        public float TimeLimitSeconds;
        public int NoteCount => Keys != null ? Keys.Count : 0;
        /// <summary>배경음악 재생 배속. 1=1배속, 1.2=1.2배속</summary>
        public float PlaybackSpeed = 1f;
    }

    /// <summary>
    /// setting.txt 파일에서 스테이지별 키 순서 읽기.
    /// 키 기호: ← → ↑ ↓ ⊙
    /// 예: # 1 스테이지 타이틀
    /// </summary>
    public static class GyeonwooStageSettings
    {
        /// <summary>
        /// Matches '#', optional spaces, digits, optional spaces, then the Korean word for stage.
        /// The match may occur anywhere in the line, and the number itself is never read.
        /// </summary>
        private static readonly Regex StageHeaderRegex = new Regex(@"#\s*\d+\s*스테이지");

        /// <summary>기호를 KeyInputType으로 변환. ⊙ 또는 "스페이스"는 Space로 취급</summary>
        public static KeyInputType? SymbolToKeyType(string symbol)
        {
            if (string.IsNullOrEmpty(symbol)) return null;
            // Tokens are trimmed before comparing, and any unknown token yields null.
            string s = symbol.Trim();
            if (s == "←") return KeyInputType.Left;
            if (s == "→") return KeyInputType.Right;
            if (s == "↑") return KeyInputType.Up;
            if (s == "↓") return KeyInputType.Down;
            if (s == "⊙" || s == "스페이스") return KeyInputType.Space;
            return null;
        }

        /// <summary>키 행 한 줄 파싱. 인식되지 않는 토큰은 무시</summary>
        private static List<KeyInputType> ParseKeyLine(string trimmed)
        {
            var result = new List<KeyInputType>();
            // Splits on spaces and tabs. Example: "← → x ↑" yields Left, Right and Up, and "x" is
            // dropped.
            string[] tokens = trimmed.Split(new[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);
            foreach (string t in tokens)
            {
                KeyInputType? kt = SymbolToKeyType(t);
                if (kt.HasValue)
                    result.Add(kt.Value);
            }
            return result;
        }

        /// <summary>bgm=파일명, bgmName=표시, notename=, timelimit=, playbackspeed= 메타 파싱. '|'로 구분</summary>
        private static void ParseMetadataLine(string trimmed, out string bgm, out string bgmName, out string noteName, out float timeLimitSeconds, out float playbackSpeed)
        {
            // Every out value starts at its default, so a metadata line replaces all pending
            // values. Keys missing from a later metadata line revert to their defaults rather than
            // keeping earlier values.
            bgm = "";
            bgmName = "";
            noteName = "";
            timeLimitSeconds = 0f;
            playbackSpeed = 1f;
            // A line without '=' returns only the defaults.
            if (string.IsNullOrEmpty(trimmed) || !trimmed.Contains("=")) return;
            // Leading '#' characters are stripped before splitting on '|'.
            string content = trimmed.TrimStart('#').Trim();
            var all = content.Split('|');
            foreach (var item in all)
            {
                string kvp = item.Trim();
                int idx = kvp.IndexOf('=');
                // Skips pieces with no '=' or with an empty key. Keys are matched
                // case-insensitively while values keep their case, and a repeated key keeps its
                // last value.
                if (idx <= 0) continue;
                string key = kvp.Substring(0, idx).Trim().ToLowerInvariant();
                string val = kvp.Substring(idx + 1).Trim();
                if (key == "bgm") { bgm = val; continue; }
                if (key == "bgmname") { bgmName = val; continue; }
                if (key == "notename") { noteName = val; continue; }
                if (key == "timelimit") { timeLimitSeconds = ParseTimeLimit(val); continue; }
                if (key == "playbackspeed")
                {
                    // Speeds that are unparsable, zero or negative leave the default of 1.
                    if (float.TryParse(val, NumberStyles.Any, CultureInfo.InvariantCulture, out float spd) && spd > 0f)
                        playbackSpeed = spd;
                    continue;
                }
            }
        }

        /// <summary>timelimit= 값 파싱. "1분 0초", "2분30초", "120초", "120" 지원. 총 초 반환</summary>
        private static float ParseTimeLimit(string value)
        {
            if (string.IsNullOrEmpty(value)) return 0f;
            value = value.Trim();
            float total = 0f;
            // Example: "2분30초" gives 2*60 + 30 = 150. "120" matches neither unit, so total stays 0
            // and the raw parse returns 120.
            var matchMin = Regex.Match(value, @"(\d+)\s*분");
            if (matchMin.Success && float.TryParse(matchMin.Groups[1].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out float min))
                total += min * 60f;
            var matchSec = Regex.Match(value, @"(\d+)\s*초");
            if (matchSec.Success && float.TryParse(matchSec.Groups[1].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out float sec))
                total += sec;
            // A zero total falls through to a plain-number parse, so "0초" returns 0 because the
            // raw parse fails.
            if (total > 0f) return total;
            if (float.TryParse(value, NumberStyles.Any, CultureInfo.InvariantCulture, out float raw))
                return raw;
            return 0f;
        }

        /// <summary>StreamingAssets에서 설정 파일 읽기. 스테이지별 NoteEntry 리스트 반환</summary>
        public static List<List<NoteEntry>> LoadFromStreamingAssets(string relativePath)
        {
            string fullPath = Path.Combine(Application.streamingAssetsPath, relativePath);
            if (!File.Exists(fullPath))
            {
                Debug.LogWarning($"[GyeonwooStageSettings] 설정 파일 없음: {fullPath}");
                return new List<List<NoteEntry>>();
            }

            // Any read or parse exception is logged and turned into an empty result.
            try
            {
                string text = File.ReadAllText(fullPath);
                return ParseSettingText(text);
            }
            catch (System.Exception e)
            {
                Debug.LogWarning($"[GyeonwooStageSettings] 읽기 실패: {e.Message}");
                return new List<List<NoteEntry>>();
            }
        }

        /// <summary>설정 텍스트 파싱. # N 스테이지로 시작. bgm=, notename= — 해당 스테이지 첫 줄에만 부여(메타는 보관 후 첫 키 줄에 적용)</summary>
        public static List<List<NoteEntry>> ParseSettingText(string text)
        {
            var result = new List<List<NoteEntry>>();
            if (string.IsNullOrEmpty(text)) return result;

            // Splitting on both '\r' and '\n' leaves empty entries for CRLF endings, which the
            // blank check below skips.
            string[] lines = text.Split(new[] { '\r', '\n' });
            var currentStage = new List<NoteEntry>();
            string pendingBgm = "";
            string pendingBgmName = "";
            string pendingNoteName = "";
            float pendingTimeLimit = 0f;
            float pendingPlaybackSpeed = 1f;

            foreach (string line in lines)
            {
                string trimmed = line.Trim();
                if (string.IsNullOrEmpty(trimmed)) continue;

                // A '#' line that is neither a header nor contains '=' acts as a comment and is
                // ignored.
                if (trimmed.StartsWith("#"))
                {
                    if (StageHeaderRegex.IsMatch(trimmed))
                    {
                        // Stages with no rows are not added, so a result index counts non-empty
                        // stages rather than header numbers. Rows that appear before the first
                        // header form their own stage.
                        if (currentStage.Count > 0)
                            result.Add(new List<NoteEntry>(currentStage));
                        currentStage.Clear();
                        // A header discards any pending metadata, so metadata must come after its
                        // stage header.
                        pendingBgm = pendingBgmName = pendingNoteName = "";
                        pendingTimeLimit = 0f;
                        pendingPlaybackSpeed = 1f;
                    }
                    else if (trimmed.IndexOf('=') >= 0)
                    {
                        ParseMetadataLine(trimmed, out pendingBgm, out pendingBgmName, out pendingNoteName, out pendingTimeLimit, out pendingPlaybackSpeed);
                    }
                    continue;
                }

                var keys = ParseKeyLine(trimmed);
                // Lines with no recognized symbols are skipped and leave pending metadata
                // untouched for the next real row.
                if (keys.Count > 0)
                {
                    currentStage.Add(new NoteEntry { Keys = keys, BgmPath = pendingBgm, BgmName = pendingBgmName, NoteName = pendingNoteName, TimeLimitSeconds = pendingTimeLimit, PlaybackSpeed = pendingPlaybackSpeed });
                    // Resetting after each row means only the first row after a metadata line
                    // carries it.
                    pendingBgm = pendingBgmName = pendingNoteName = "";
                    pendingTimeLimit = 0f;
                    pendingPlaybackSpeed = 1f;
                }
            }

            // The final stage is added without copying because the list is not reused afterward.
            if (currentStage.Count > 0)
                result.Add(currentStage);
            return result;
        }
    }
}
