/*
 * Holds one stage's key items in order, with a cursor into that order, and plays the stage's
 * background music. SetupItems assigns key types and sprites, then resets the cursor to 0. IsMatch
 * compares input with the item at the cursor. OnMatched and OnWrongKeyInput each resolve that item
 * and advance the cursor by one, so every item is consumed exactly once whatever the input.
 * IsStageComplete becomes true once the cursor passes the end. LoadAndPlayBgm loads a clip from
 * Resources and plays it looped at the stage's playback speed.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace PelveTia.GyeonwooJiknyeo
{
    /// <summary>
    /// Guarantees that an AudioSource exists, so the GetComponent fallback in Awake finds one.
    /// </summary>
    [RequireComponent(typeof(AudioSource))]
    public class GyeonwooStageGroup : MonoBehaviour
    {
        [Tooltip("Resources 내 BGM 폴더 경로. 비어 있으면 루트. 예: GyeonwooJiknyeo")]
        public string bgmResourcesFolder = "GyeonwooJiknyeo";
        [Header("노트 정보")]
        [Tooltip("이 스테이지 그룹 재생 시 사용할 배경음악 클립. bgmPath로 Resources.Load 시 설정됨")]
        public AudioClip bgmClip;
        [Tooltip("setting.txt에서 파싱한 BGM 리소스 이름(예: 배경음악 #99.mp3). Resources.Load로 로드")]
        public string bgmPath;
        [Tooltip("setting.txt bgmName= 화면 표시용 이름(예: 국악 배경음악 #99 / 공유마당(한국저작권위원회) / CC BY)")]
        public string bgmName;
        [Tooltip("BGM 재생용 AudioSource. 비어 있으면 GetComponent")]
        public AudioSource bgmAudioSource;
        [Tooltip("노트 이름(표시/디버그용)")]
        public string noteName;
        [Tooltip("제한 시간(초). 0이면 무제한")]
        public float timeLimit;
        [Tooltip("노트(키 아이템) 총 개수. 0이면 keyItems.Count 사용")]
        public int totalNoteCount;
        [Tooltip("GamePlay.typeSprites에서 전달. KeyInputType별 스프라이트")]
        public Sprite[] typeSprites;

        [Tooltip("BGM 재생 배속. 1=1배속, 1.2=1.2배속. 0이면 1배속")]
        public float playbackSpeed = 1f;

        /// <summary>
        /// Example: with totalNoteCount 0 and 12 collected items this returns 12.
        /// </summary>
        public int TotalNoteCount => totalNoteCount > 0 ? totalNoteCount : (keyItems != null ? keyItems.Count : 0);

        [Tooltip("자동 수집 사용 시 비움. 직접 할당 시 사용할 아이템 목록")]
        [SerializeField] private List<GyeonwooKeyItem> keyItems = new List<GyeonwooKeyItem>();

        /// <summary>
        /// Index of the item awaiting input. It can move past the end, and GetCurrentKeyItem then
        /// returns null.
        /// </summary>
        private int _currentIndex;

        private void Awake()
        {
            // Collection includes inactive children, and the list order becomes the play order.
            if (keyItems == null || keyItems.Count == 0) CollectKeyItems();
            if (bgmAudioSource == null)
                bgmAudioSource = GetComponent<AudioSource>();
        }

        public void LoadAndPlayBgm()
        {
            if (bgmAudioSource == null) return;
            bgmClip = LoadBgmFromResources(bgmPath);
            if (bgmClip != null)
            {
                bgmAudioSource.clip = bgmClip;
                // Pitch changes speed and pitch together. Zero or negative speeds fall back to 1.
                bgmAudioSource.pitch = playbackSpeed > 0f ? playbackSpeed : 1f;
                bgmAudioSource.loop = true;
                bgmAudioSource.Play();
            }
        }

        /// <summary>BGM 재생 중지. 스테이지 실패/중단 시 호출.</summary>
        public void StopBgm()
        {
            if (bgmAudioSource != null && bgmAudioSource.isPlaying)
            {
                bgmAudioSource.Stop();
            }
        }

        public void PauseBgm()
        {
            if (bgmAudioSource != null && bgmAudioSource.isPlaying)
            {
                bgmAudioSource.Pause();
            }
        }

        /// <summary>
        /// Calls UnPause unconditionally, unlike the pause and stop calls, which first check
        /// isPlaying.
        /// </summary>
        public void UnPauseBgm()
        {
            if (bgmAudioSource != null)
            {
                bgmAudioSource.UnPause();
            }
        }

        /// <summary>Resources에서 BGM 로드. path 예: "배경음악 #99.mp3" 또는 "무운 #29" (확장자 제거 후 Resources.Load)</summary>
        private AudioClip LoadBgmFromResources(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            // Resources paths take no extension. Example: "Song.mp3" with folder "GyeonwooJiknyeo"
            // becomes "GyeonwooJiknyeo/Song".
            string nameWithoutExt = Path.ChangeExtension(path.Trim(), null);
            if (string.IsNullOrEmpty(nameWithoutExt)) return null;

            // A trailing slash on the folder is trimmed so the joined path has exactly one
            // separator.
            string resourcePath = string.IsNullOrEmpty(bgmResourcesFolder)
                ? nameWithoutExt
                : bgmResourcesFolder.TrimEnd('/') + "/" + nameWithoutExt;

            Debug.Log($"LoadBgmFromResources: {resourcePath}");

            return Resources.Load<AudioClip>(resourcePath);
        }

        private void CollectKeyItems()
        {
            // GetComponentsInChildren returns components in hierarchy order, which fixes the order
            // in which keys must be pressed.
            keyItems = new List<GyeonwooKeyItem>(GetComponentsInChildren<GyeonwooKeyItem>(true));
        }

        /// <summary>키 타입 할당. presetTypes가 있으면 인덱스별로 사용(부족하면 랜덤), 없으면 각 아이템의 기존 키 타입 유지</summary>
        public void SetupItems(IList<KeyInputType> presetTypes = null)
        {
            // Collects again in case the list is still empty, for example when this runs before
            // Awake.
            if (keyItems == null || keyItems.Count == 0) CollectKeyItems();
            if (keyItems == null || keyItems.Count == 0) return;

            if (presetTypes != null && presetTypes.Count > 0)
            {
                for (int i = 0; i < keyItems.Count; i++)
                {
                    if (keyItems[i] == null) continue;
                    // Presets are used by index, and extras beyond the item count are ignored.
                    // Items without a preset get a random value from the first five enum values,
                    // since the int overload of Random.Range excludes its maximum.
                    KeyInputType t = i < presetTypes.Count ? presetTypes[i] : (KeyInputType)Random.Range(0, 5);
                    // The sprite is looked up by the enum's integer value.
                    Sprite s = GetTypeSprite(t);
                    keyItems[i].SetKeyType(t, s);
                    keyItems[i].SetFocus(false);
                }
            }
            else
            {
                foreach (var item in keyItems)
                {
                    if (item == null) continue;
                    Sprite s = GetTypeSprite(item.KeyType);
                    // Reapplying the item's own type refreshes its sprite and resets its color.
                    item.SetKeyType(item.KeyType, s);
                    item.SetFocus(false);
                }
            }

            _currentIndex = 0;
            var first = GetCurrentKeyItem();
            if (first != null) first.SetFocus(true);
        }

        public GyeonwooKeyItem GetCurrentKeyItem()
        {
            if (keyItems == null || _currentIndex < 0 || _currentIndex >= keyItems.Count)
                return null;
            return keyItems[_currentIndex];
        }

        /// <summary>지정 인덱스의 키 아이템 반환 (캐릭터 이동용)</summary>
        public GyeonwooKeyItem GetKeyItemAt(int index)
        {
            if (keyItems == null || index < 0 || index >= keyItems.Count)
                return null;
            return keyItems[index];
        }

        public bool IsMatch(KeyInputType keyType)
        {
            var item = GetCurrentKeyItem();
            return item != null && item.KeyType == keyType;
        }

        public bool OnMatched()
        {
            var item = GetCurrentKeyItem();
            if (item == null) return false;

            item.SetFocus(false);
            item.OnKeyHit();

            _currentIndex++;
            var next = GetCurrentKeyItem();
            if (next != null) next.SetFocus(true);

            // Returns false when this hit consumed the last item. Example: with 3 items, the third
            // hit moves the cursor to 3, so the call returns false.
            return _currentIndex < keyItems.Count;
        }

        public void OnWrongKeyInput()
        {
            var item = GetCurrentKeyItem();
            if (item != null)
            {
                item.SetFocus(false);
                item.OnWrongInput();
            }

            // The cursor advances even when there is no current item, so a wrong key still uses up
            // a note and the stage moves on.
            _currentIndex++;
            var next = GetCurrentKeyItem();
            if (next != null) next.SetFocus(true);
        }

        public bool IsStageComplete => keyItems != null && _currentIndex >= keyItems.Count;

        private Sprite GetTypeSprite(KeyInputType type)
        {
            if (typeSprites == null) return null;
            int idx = (int)type;
            // An out-of-range index yields null, and SetKeyType then keeps the item's existing
            // sprite.
            return idx >= 0 && idx < typeSprites.Length ? typeSprites[idx] : null;
        }
    }
}
