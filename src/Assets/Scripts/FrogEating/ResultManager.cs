/*
 * Fills a result screen with an elapsed time and a count, and drives the capture and share buttons
 * through static ScreenshotCapture and SocialShare calls. The shareUI panel is hidden in Start and
 * hidden again on disable. On desktop it is shown only by the callback handed to the share menu.
 * The Instagram and Facebook buttons hide it again after handing off. Every access to shareUI is
 * guarded by a null check.
 */
using TMPro;
using UnityEngine;

namespace FrogEating
{
    public class ResultManager : MonoBehaviour
    {
        public TextMeshProUGUI scoreText;
        public TextMeshProUGUI countText;

        [Header("공유 UI")]
        public GameObject shareUI;

        void Start()
        {
            // 게임 시작 시 공유 UI 비활성화
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
        }

        void OnDisable()
        {
            // UI가 비활성화될 때 공유 UI도 확실하게 비활성화
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
        }

        public void SetData(float elapsedTime, int count)
        {
            // Splits the seconds into whole minutes and leftover seconds, each floored. For
            // example, 125.7 gives 2 and 5 and shows as 02:05. At 100 minutes or more all digits
            // still print, because 00 sets only a minimum width.
            int minutes = Mathf.FloorToInt(elapsedTime / 60);
            int seconds = Mathf.FloorToInt(elapsedTime % 60);
            scoreText.text = string.Format("{0:00}:{1:00}", minutes, seconds);
            // Resizes the rect to the text's preferred width plus 5 and keeps the current height.
            // This comes after the text is assigned, so the width is measured on the new string.
            scoreText.rectTransform.sizeDelta = new Vector2(scoreText.preferredWidth + 5, scoreText.rectTransform.sizeDelta.y);
            countText.text = $"총 {count}개의 개구리알을\n먹었어요!";
        }

        public void OnCaptureButton()
        {
            // The name carries the current local date as yyyyMMdd, so captures taken on the same
            // day get the same file name.
            string dateString = System.DateTime.Now.ToString("yyyyMMdd");
            string filename = $"개구리알먹기_{dateString}.png";

            ScreenshotCapture.CaptureAndDownloadWithDialogFilename(filename, (bool success) =>
            {
            });
        }

        public void OnShareButton()
        {
            Debug.Log("[ResultManager] OnShareButton 호출됨");
            
            // 플랫폼 감지
            bool isMobile = SocialShare.IsMobile();
            Debug.Log($"[ResultManager] 디바이스 감지 결과 - isMobile: {isMobile}");
            
            // Both branches call the same share method with the same URL and message. They differ
            // only in the third argument: on mobile it is null, and on desktop it is the callback
            // that shows the custom panel.
            if (isMobile)
            {
                // 모바일: 네이티브 공유 메뉴 사용
                Debug.Log("[ResultManager] 모바일 환경 - 네이티브 공유 메뉴 사용");
                SocialShare.ShareScreenshotWithMenu(
                    Application.absoluteURL,
                    "개구리알먹기 게임 결과를 공유합니다!",
                    null,
                    (bool success) =>
                    {
                        if (success)
                        {
                            Debug.Log("[ResultManager] 공유 완료");
                        }
                        else
                        {
                            Debug.LogError("[ResultManager] 공유 실패");
                        }
                    }
                );
            }
            else
            {
                // 데스크탑: 커스텀 UI 표시
                Debug.Log("[ResultManager] 데스크탑 환경 - 커스텀 UI 표시");
                SocialShare.ShareScreenshotWithMenu(
                    Application.absoluteURL,
                    "개구리알먹기 게임 결과를 공유합니다!",
                    () =>
                    {
                        // 데스크탑: 커스텀 UI가 표시됨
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
                    },
                    (bool success) =>
                    {
                        if (success)
                        {
                            Debug.Log("[ResultManager] 공유 완료");
                        }
                        else
                        {
                            Debug.LogError("[ResultManager] 공유 실패");
                        }
                    }
                );
            }
        }

        public void OnInstagramShareButton()
        {
            // The panel is hidden as soon as this call returns, since nothing here waits for a
            // share result. The Facebook button below follows the same order.
            SocialShare.OnInstagramButtonClick("게임");
            
            // 인스타그램 공유 완료 후 UI 비활성화
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
        }

        public void OnFacebookShareButton()
        {
            SocialShare.OnFacebookButtonClick("게임");
            
            // 페이스북 공유 완료 후 UI 비활성화
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
        }
    }
}
