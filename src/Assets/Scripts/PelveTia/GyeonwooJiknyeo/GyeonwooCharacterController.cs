/*
 * Moves a UI character toward key-item positions and lays out two life icons behind it as a tail.
 * SetPositionToFirstKey snaps the character onto the first key. MoveToKeyItem, called directly or
 * through MoveToKeyItemAfterDelay, stores a padded target that Update eases toward every frame. It
 * also records the key as the tail reference point, mirrors the icons when the horizontal
 * direction changes, and tweens them to new anchored positions. The tail direction points from the
 * last key position back toward the character, so the icons sit on the side away from the key.
 * UpdateLifeIcons only toggles icon visibility by the remaining life count.
 */
using System.Collections;
using UnityEngine;

namespace PelveTia.GyeonwooJiknyeo
{
    /// <summary>
    /// The character moves in world space through its RectTransform, while the life icons are
    /// placed in anchoredPosition space under lifeObjects.
    /// </summary>
    public class GyeonwooCharacterController : MonoBehaviour
    {
        [Header("캐릭터")]
        [Tooltip("캐릭터 RectTransform. 비어 있으면 이 오브젝트에서 자동 추출")]
        public RectTransform character;

        [Header("라이프 오브젝트")]
        [Tooltip("라이프 오브젝트 2개의 상위 Transform. 하이라키에서 할당. child0=1번째, child1=2번째")]
        public GameObject wrongObject;
        /// <summary>
        /// Holds the two life icons: child 0 is the first and child 1 the second. Visibility
        /// updates and tail layout do nothing unless it has at least two children.
        /// </summary>
        public Transform lifeObjects;

        [Tooltip("이동 보간 속도. 0이면 즉시 이동")]
        public float moveSpeed = 12f;

        [Tooltip("키 아이템 위치로 이동 시 적용할 패딩 거리. 접근 방향 반대로 상하좌우 적용")]
        public float keyItemPadding = 20f;

        [Tooltip("캐릭터-키 거리가 너무 작을 때 사용할 기본 방향. 예: (-1,0)=왼쪽")]
        public Vector2 paddingFallbackDir = new Vector2(-1f, 0f);

        [Tooltip("꼬리 형태 배치: 1번째 아이콘까지 거리. 예: 좌측 (-165,-16)이면 ~165")]
        public float lifeTailSpacing1 = 165f;
        [Tooltip("꼬리 형태 배치: 2번째 아이콘까지 거리. 예: 좌측 (-284,-16)이면 ~284")]
        public float lifeTailSpacing2 = 284f;
        [Tooltip("꼬리 방향 계산 불가 시 사용할 기본 방향. 예: (-1,0)=좌측")]
        public Vector2 lifeTailDefaultDir = new Vector2(-1f, 0f);
        [Tooltip("꼬리 배치 시 모든 아이콘에 추가할 오프셋. 예: (0,-16)")]
        public Vector2 lifeTailBaseOffset = new Vector2(0f, -16f);

        [Tooltip("라이프 아이콘 위치 부드럽게 이동하는 시간. 0이면 즉시 이동")]
        public float lifeIconTweenDuration = 0.2f;


        /// <summary>
        /// Update moves the character only while _targetValid is true, and it reads _targetPosition
        /// only then.
        /// </summary>
        private Vector2 _targetPosition;
        private bool _targetValid;
        /// <summary>
        /// Also used only together with its valid flag. When there is no reference point, the tail
        /// direction falls back to a synthesized point.
        /// </summary>
        private Vector2 _tailReferencePoint; // 꼬리에 붙일 위치 = 마지막으로 캐릭터가 향한 키 위치
        private bool _tailReferenceValid;
        /// <summary>
        /// Starts at 0, so the first non-vertical move always applies a rotation.
        /// </summary>
        private int _lastMoveDirectionX; // 1=오른쪽, -1=왼쪽. Y축 회전 변경 추적

        /// <summary>
        /// This is the world position, not the anchored one. It returns zero when no character is
        /// assigned, so the padding and tail math then work from the origin.
        /// </summary>
        public Vector2 Position => character != null ? (Vector2)character.position : Vector2.zero;

        private void Awake()
        {
            if (character == null)
            {
                character = GetComponent<RectTransform>();
            }
        }

        public void SetPositionToFirstKey(Vector2 firstKeyPos)
        {
            if (character == null) return;
            Vector3 newPos = new Vector3(firstKeyPos.x, firstKeyPos.y, character.position.z);
            character.position = newPos;
            // Clearing the target stops Update from pulling the character back toward a target
            // left over from an earlier move.
            _targetValid = false;

            // 꼬리 기준점 초기화 (캐릭터 0번 키 방향 고정)
            _tailReferencePoint = firstKeyPos;
            _tailReferenceValid = true;

            // The reference point equals the character position here, so the tail uses
            // lifeTailDefaultDir. With the defaults (-1,0), spacings 165 and 284, and offset
            // (0,-16), the icons snap to (-165,-16) and (-284,-16) without tweening.
            TweenLifeIconPositions(true);
            wrongObject.SetActive(false);
        }


        public void MoveToKeyItem(Vector2 keyItemPos)
        {
            // The padding is based on where the character is now, before it starts moving toward
            // the new key.
            _targetPosition = GetTargetWithPadding(keyItemPos);
            // The facing check uses the padded target rather than the raw key x. A purely vertical
            // move keeps the current facing.
            UpdateLifeObjectsRotationForMoveDirection(_targetPosition.x - Position.x);
            _targetValid = true;
            _tailReferencePoint = keyItemPos;
            _tailReferenceValid = true;
            // Tween targets are computed once from the pre-move position, so the icons do not
            // re-aim while the character travels.
            TweenLifeIconPositions();
        }

        public void MoveToKeyItemAfterDelay(Vector2 keyItemPos, float delaySeconds)
        {
            // Each call starts its own coroutine. StopAllCoroutines in TweenLifeIconPositions
            // stops every coroutine on this component, pending delayed moves included.
            StartCoroutine(DelayedMove(keyItemPos, delaySeconds));
        }

        private IEnumerator DelayedMove(Vector2 keyItemPos, float delaySeconds)
        {
            // With a zero or negative delay nothing is yielded, so the move runs right away inside
            // StartCoroutine.
            if (delaySeconds > 0f)
                yield return new WaitForSeconds(delaySeconds);
            MoveToKeyItem(keyItemPos);
        }

        public void UpdateLifeIcons(int lives)
        {
            // With fewer than two icon children the call does nothing.
            if (lifeObjects == null || lifeObjects.childCount < 2)
                return;
            // With 0 lives both icons are hidden, with 1 only the first shows, and with 2 or more
            // both show.
            lifeObjects.GetChild(0).gameObject.SetActive(lives >= 1);
            lifeObjects.GetChild(1).gameObject.SetActive(lives >= 2);
        }

        public Vector2 GetTargetWithPadding(Vector2 keyItemPos)
        {
            // Returns the raw key position when there is no character or the padding is zero or
            // negative.
            if (character == null || keyItemPadding <= 0f) return keyItemPos;
            Vector2 charPos = Position;
            Vector2 toCharacter = charPos - keyItemPos;
            Vector2 approachDir;
            // The offset points from the key toward the character, so the character stops short on
            // the side it came from. Example: character (0,0), key (100,0), padding 20 gives
            // toCharacter (-100,0), direction (-1,0) and target (80,0). If the two points almost
            // coincide, paddingFallbackDir is used, or (-1,0) when that vector is near zero.
            if (toCharacter.sqrMagnitude > 0.0001f)
                approachDir = toCharacter.normalized;
            else
                approachDir = paddingFallbackDir.sqrMagnitude > 0.01f ? paddingFallbackDir.normalized : new Vector2(-1f, 0f);
            // 접근 방향의 반대로 상하좌우 적용
            return keyItemPos + approachDir * keyItemPadding;
        }

        private void Update()
        {
            if (character == null) return;
            if (!_targetValid) return;
            // A speed of zero or less snaps the character straight to the target.
            if (moveSpeed <= 0f)
            {
                character.position = new Vector3(_targetPosition.x, _targetPosition.y, character.position.z);
            }
            else
            {
                Vector3 current = character.position;
                Vector3 target = new Vector3(_targetPosition.x, _targetPosition.y, current.z);
                // This is an exponential approach: each frame covers deltaTime*moveSpeed of the
                // remaining gap. At 60 fps with speed 12 that is 20% per frame. Vector3.Lerp
                // clamps t to 1, so a long frame snaps to the target. The target stays valid
                // afterward, so Update keeps running.
                character.position = Vector3.Lerp(current, target, Time.deltaTime * moveSpeed);
            }
        }

        /// <summary>현재 앵커 위치에서 꼬리 형태 목표 위치로 자연스럽게 이동 (0번, 1번 각각 목표 방향으로)</summary>
        private void TweenLifeIconPositions(bool immediate = false)
        {
            if (lifeObjects == null || lifeObjects.childCount < 2)
                return;

            Vector2 characterPos = Position;
            // Without a reference point, a point 100 units along lifeTailDefaultDir is
            // synthesized. This makes toCharacter, and so tailDir, the opposite of that default.
            Vector2 referencePoint = _tailReferenceValid ? _tailReferencePoint : (characterPos + lifeTailDefaultDir.normalized * 100f);
            Vector2 toCharacter = characterPos - referencePoint;
            Vector2 tailDir = toCharacter.sqrMagnitude > 0.0001f
                ? toCharacter.normalized
                : (lifeTailDefaultDir.sqrMagnitude > 0.01f ? lifeTailDefaultDir.normalized : new Vector2(-1f, 0f));

            // 각 아이콘이 향할 방향
            Vector2 dir0 = tailDir;
            // Both icons share one direction and differ only by their spacing along it.
            Vector2 dir1 = tailDir;

            // 방향 → anchoredPosition 목표 위치로 변환
            Vector2 target0 = lifeTailSpacing1 * dir0 + lifeTailBaseOffset;
            // These are anchored positions relative to lifeObjects. The character position only
            // decides the direction, not an absolute placement.
            Vector2 target1 = lifeTailSpacing2 * dir1 + lifeTailBaseOffset;

            // Negative durations clamp to 0, which takes the immediate branch.
            float dur = immediate ? 0f : Mathf.Max(0f, lifeIconTweenDuration);
            if (dur <= 0f)
            {
                var rt0 = lifeObjects.GetChild(0) as RectTransform;
                var rt1 = lifeObjects.GetChild(1) as RectTransform;
                if (rt0 != null) rt0.anchoredPosition = target0;
                if (rt1 != null) rt1.anchoredPosition = target1;
            }
            else
            {
                // Stops any running icon tween so two tweens cannot fight over the same
                // RectTransforms.
                StopAllCoroutines();
                StartCoroutine(TweenLifeIconsCoroutine(target0, target1, dur));
            }
        }

        private void UpdateLifeObjectsRotationForMoveDirection(float deltaX)
        {
            // Ignores tiny horizontal deltas so near-vertical moves do not flip the icons.
            if (lifeObjects == null || Mathf.Abs(deltaX) < 0.001f) return;

            int dir = deltaX > 0f ? 1 : -1;
            if (_lastMoveDirectionX == dir) return; // 방향 변경 시에만 회전
            _lastMoveDirectionX = dir;

            // Rotating each child 180 degrees around Y mirrors it horizontally when moving left.
            float targetY = dir > 0 ? 0f : 180f; // 오른쪽=0도, 왼쪽=180도
            for (int i = 0; i < lifeObjects.childCount; i++)
            {
                Transform child = lifeObjects.GetChild(i);
                Vector3 euler = child.localEulerAngles;
                euler.y = targetY;
                child.localEulerAngles = euler;
            }
        }

        /// <summary>
        /// Each tween starts from the icons' current anchored positions, so a tween that was
        /// interrupted continues from wherever it stopped.
        /// </summary>
        private IEnumerator TweenLifeIconsCoroutine(Vector2 target0, Vector2 target1, float duration)
        {
            var rt0 = lifeObjects.GetChild(0) as RectTransform;
            var rt1 = lifeObjects.GetChild(1) as RectTransform;
            if (rt0 == null || rt1 == null)
                yield break;

            Vector2 start0 = rt0.anchoredPosition;
            Vector2 start1 = rt1.anchoredPosition;
            float elapsed = 0f;

            while (elapsed < duration)
            {
                elapsed += Time.deltaTime;
                float t = Mathf.Clamp01(elapsed / duration);
                // This is quadratic ease-out: at t = 0.5, eased = 1 - 0.25 = 0.75, so most of the
                // motion happens early.
                float eased = 1f - (1f - t) * (1f - t); // ease-out
                rt0.anchoredPosition = Vector2.Lerp(start0, target0, eased);
                rt1.anchoredPosition = Vector2.Lerp(start1, target1, eased);
                yield return null;
            }

            // Writes the exact targets after the loop, because the last frame's eased value may
            // fall short of 1.
            rt0.anchoredPosition = target0;
            rt1.anchoredPosition = target1;
        }
    }
}
