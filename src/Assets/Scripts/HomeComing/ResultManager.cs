using UnityEngine;
using TMPro;

namespace HomeComing
{
    /// <summary>
    /// 결과 페이지 관리 클래스
    /// </summary>
    public class ResultManager : MonoBehaviour
    {
        /// <summary>
        /// (skip)
        /// </summary>
        [Header("UI 참조")]
        public TextMeshProUGUI distanceText;      // 이동 거리 표시 (예: "총 650m를\n이동했어요.")
        public TextMeshProUGUI resultTitleText;   // 결과 제목 텍스트 ("실패" 또는 "성공!")
        public GameObject missionClearedSign;     // 미션 성공 표시

        [Header("공유 UI")]
        public GameObject shareUI;      // 공유하기 커스텀 플랫폼 버튼 UI (인스타그램, 페이스북)

        /// <summary>
        /// Start runs once per object, so later visits to the page rely on OnDisable to hide the
        /// share UI again.
        /// </summary>
        void Start()
        {
            // 공유 UI 초기 상태: 결과 페이지 진입 시 항상 비활성화
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
        }

        void OnDisable()
        {
            // 결과 페이지 비활성화 시 공유 UI 숨김
            if (shareUI != null)
            {
                // Hiding on disable keeps the platform buttons from showing already open the next
                // time the result page appears.
                shareUI.SetActive(false);
            }
        }

        /// <summary>
        /// 결과 데이터 설정
        /// </summary>
        /// <param name="distance">이동 거리 (m)</param>
        /// <param name="isCleared">
        ///   - true: 성공 (목표 거리 도달)
        ///   - false: 실패 (게임 오버 - 쓰러짐)
        /// </param>
        public void SetData(float distance, bool isCleared)
        {

            // 거리 표시 (예: "총 650m를\n이동했어요.")
            if (distanceText != null)
            {
                // This rounds down, so 650.9 shows as "총 650m". A negative distance would round
                // away from zero, so -0.5 shows as -1.
                int displayDistance = Mathf.FloorToInt(distance);
                distanceText.text = $"총 {displayDistance}m를\n이동했어요.";
            }
            
            // 결과 제목 표시 ("실패" 또는 "성공!")
            if (resultTitleText != null)
            {
                resultTitleText.text = isCleared ? "성공!" : "실패";

            }

            if (missionClearedSign != null)
            {
                // The sign follows isCleared instead of only being switched on. A reused result
                // page therefore hides a sign left over from an earlier clear.
                missionClearedSign.SetActive(isCleared);
            }
        }
        
        
        /// <summary>
        /// 캡처하기 버튼
        /// </summary>
        public void OnCaptureButton()
        {
            // 날짜만 포함한 파일명을 사용한다.
            ScreenshotCapture.CaptureAndDownloadWithDialogFilename(
                $"귀성_{System.DateTime.Now.ToString("yyyyMMdd")}.png",
                (success) => { }  // 스크린샷 캡처 성공 후 특별한 동작 없음
            );
        }
        
        /// <summary>
        /// 공유하기 버튼
        /// 게임 URL과 화면 캡처를 공유합니다.
        /// 모바일: 네이티브 공유 메뉴 표시
        /// 데스크탑: 커스텀 UI 표시 (shareUI) -> 플랫폼 버튼 클릭 시 해당 플랫폼 공유 호출
        /// </summary>
        public void OnShareButton()
        {
            Debug.Log("[ResultManager] OnShareButton 호출됨");
            
            // 모바일 디바이스 감지
            bool isMobile = SocialShare.IsMobile();
            Debug.Log($"[ResultManager] 디바이스 감지 결과 - isMobile: {isMobile}");
            
            if (isMobile)
            {
                // 모바일: 네이티브 공유 메뉴 사용
                Debug.Log("[ResultManager] 모바일 환경 - 네이티브 공유 메뉴 사용");
                
                // 게임 URL과 이미지를 함께 공유
                string gameUrl = Application.absoluteURL;
                // Passing null for the UI callback means shareUI is never opened on mobile. Only
                // the completion callback runs here.
                SocialShare.ShareScreenshotWithMenu(gameUrl, "귀성 게임 결과를 공유합니다!", null, (success) =>
                {
                    if (success)
                    {
                        Debug.Log("[ResultManager] 공유 완료");
                    }
                    else
                    {
                        Debug.LogError("[ResultManager] 공유 실패");
                    }
                });
            }
            else
            {
                // 데스크탑/웹: 커스텀 UI 표시
                Debug.Log("[ResultManager] 데스크탑 환경 - 커스텀 UI 표시");
                string gameUrl = Application.absoluteURL;
                // The third argument is the callback that opens the custom platform buttons. They
                // stay open until a platform button or OnDisable hides them.
                SocialShare.ShareScreenshotWithMenu(gameUrl, "귀성 게임 결과를 공유합니다!", () =>
                {
                    Debug.Log("[ResultManager] 데스크탑 UI 표시 콜백 호출됨");
                    if (shareUI != null)
                    {
                        shareUI.SetActive(true);
                        Debug.Log("[ResultManager] shareUI 활성화됨");
                    }
                    else
                    {
                        Debug.LogWarning("[ResultManager] shareUI가 null입니다. Inspector에서 할당해주세요.");
                    }
                }, (success) =>
                {
                    if (success)
                    {
                        Debug.Log("[ResultManager] 공유 완료");
                    }
                    else
                    {
                        Debug.LogError("[ResultManager] 공유 실패");
                    }
                });
            }
        }
        
        /// <summary>
        /// 인스타그램 공유 버튼 (shareUI 내부)
        /// </summary>
        public void OnInstagramShareButton()
        {
            // The menu is hidden right after the share call, whatever the call leads to, so one
            // click always closes it.
            SocialShare.OnInstagramButtonClick("게임");
            
            // 공유 UI 숨기기
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
        }
        
        /// <summary>
        /// 페이스북 공유 버튼 (shareUI 내부)
        /// </summary>
        public void OnFacebookShareButton()
        {
            // This keeps the same order as the Instagram button: share first, then hide the menu.
            SocialShare.OnFacebookButtonClick("게임");
            
            // 공유 UI 숨기기
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
        }
        
        /// <summary>
        /// 처음으로 돌아가기 버튼 (인트로 페이지로 이동)
        /// </summary>
        public void OnResetButton()
        {
            // GameManager를 통해 인트로 페이지로 이동
            GameManager.instance.OnResetButton();
        }
    }
}
