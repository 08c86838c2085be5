using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

namespace MinhwaPuzzle
{
    public class ResultManager : MonoBehaviour
    {
        [Header("UI 참조")]
        public TextMeshProUGUI resultTitleText;        // "성공!" / "실패!"
        
        [Header("공유 UI")]
        public GameObject shareUI;                     // 공유 버튼 부모 UI (Instagram/Facebook 버튼 포함)

        public GameObject missionClearedSign;
        public GameObject missionFailedSign;
        public GameObject resultBottomPanelType_Success;
        public GameObject resultBottomPanelType_FinalSuccess;
        public GameObject resultBottomPanelType_Failure;
        public RawImage resultImage;                   // 완성 그림 표시

        public GameObject completedPicturePanel; // 완성한 그림 버튼 클릭 시 보여줄 패널
        public GameObject completedScorePanel;
        private const string StagePathPrefix = "MinhwaPuzzle/Stages/Stage";
        private const float ResultImageFrameMargin = 50f;  // 프레임 여백
        /// <summary>
        /// Result images are always shown at this height; width follows the sprite's aspect ratio.
        /// </summary>
        private const float ResultImageTargetHeight = 900f;
        
        void Start()
        {
            // 공유 UI는 기본적으로 꺼져있음
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
            // HideCompletedPicture requires both panels to be assigned and the score panel to have
            // a CanvasGroup.
            HideCompletedPicture();
        }
        
        /// <summary>
        /// Resetting on disable means the result screen reopens with the share UI and picture panel
        /// closed.
        /// </summary>
        void OnDisable()
        {
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }

            HideCompletedPicture();
        }
        
        /// <summary>
        /// 결과 데이터 설정 (GameManager에서 호출)
        /// </summary>
        public void SetData(float elapsedTime, bool isCleared, int difficultyStars = 0)
        {
            if (resultTitleText != null)
            {
                resultTitleText.text = isCleared ? "성공!" : "실패!";
            }

            if (missionClearedSign != null)
                missionClearedSign.SetActive(isCleared);
            if (missionFailedSign != null)
                missionFailedSign.SetActive(!isCleared);

            ApplyResultBottomPanel(isCleared, difficultyStars); // 하단 패널 표시: 성공/최종 성공/실패

            // 결과 화면 진입 시 완성한 그림 패널은 항상 닫힌 상태로 시작
            HideCompletedPicture();
        }

        /// <summary>
        /// 결과 화면 하단 패널: isCleared && 난이도 1~4(성공) / 5 이상(최종 성공) / !isCleared(실패)
        /// </summary>
        private void ApplyResultBottomPanel(bool isCleared, int difficultyStars)
        {
            // Cleared with 1 to 4 stars shows the success panel and 5 or more the final-success
            // panel. Cleared with the default 0 stars shows no bottom panel.
            bool isSuccess = isCleared && difficultyStars >= 1 && difficultyStars <= 4;
            bool isFinalSuccess = isCleared && difficultyStars >= 5;
            bool isFailure = !isCleared;

            if (resultBottomPanelType_Success != null)
                resultBottomPanelType_Success.SetActive(isSuccess);
            if (resultBottomPanelType_FinalSuccess != null)
                resultBottomPanelType_FinalSuccess.SetActive(isFinalSuccess);
            if (resultBottomPanelType_Failure != null)
                resultBottomPanelType_Failure.SetActive(isFailure);
        }
        
        /// <summary>
        /// '완성한 그림' 버튼 클릭 시 호출: 패널 표시 및 final 이미지 적용
        /// </summary>
        public void OnShowCompletedPictureButton()
        {
            completedPicturePanel.SetActive(true);
            // The score panel is hidden through alpha and made non-interactable, not deactivated,
            // and HideCompletedPicture restores it.
            completedScorePanel.GetComponent<CanvasGroup>().alpha = 0;
            completedScorePanel.GetComponent<CanvasGroup>().interactable = false;
            // The picture panel stays open even when resultImage is missing or the sprite is not
            // found.
            if (resultImage == null) return;

            int playStage = 0;
            if (GameManager.instance != null && GameManager.instance.playPanel != null)
                playStage = GameManager.instance.playPanel.currentStage;
            // Negative stages clamp to 0. Stage 3 loads "MinhwaPuzzle/Stages/Stage3/final".
            string basePath = StagePathPrefix + Mathf.Max(0, playStage);
            string path = basePath + "/final";
            Sprite reference = Resources.Load<Sprite>(path);
            if (reference == null)
            {
                Debug.LogWarning("[MinhwaPuzzle] reference 스프라이트를 찾을 수 없습니다: " + path);
                return;
            }

            ApplyReferenceToResultImage(reference);
        }
        
        /// <summary>
        /// 스프라이트를 resultImage에 적용. 높이 900 고정, 원본 비율로 가로 길이 계산.
        /// 프레임(부모)은 이미지 크기에 여백을 더한 크기로 맞춤.
        /// </summary>
        private void ApplyReferenceToResultImage(Sprite sprite)
        {
            Texture tex = sprite.texture;
            resultImage.texture = tex;
            Rect tr = sprite.textureRect;
            // The UV rect is normalised from textureRect so that an atlas-packed sprite shows only
            // its own region. Example: a 512x512 sprite at (512, 0) in a 1024x1024 texture gives
            // (0.5, 0, 0.5, 0.5).
            resultImage.uvRect = new Rect(
                tr.x / tex.width,
                tr.y / tex.height,
                tr.width / tex.width,
                tr.height / tex.height
            );

            RectTransform rt = resultImage.rectTransform;
            float w = sprite.rect.width;   // 원본 픽셀 너비
            float h = sprite.rect.height; // 원본 픽셀 높이

            // Guards the division below; the texture and UV rect are already applied by this
            // point.
            if (h <= 0f) return;

            float targetHeight = ResultImageTargetHeight; // 고정 900px
            // Example: a 600x1200 sprite becomes 450x900, and its frame becomes 500x950.
            float targetWidth = w * (targetHeight / h);   // 원본 비율 유지한 가로 길이
            rt.sizeDelta = new Vector2(targetWidth, targetHeight);
            // The frame is the image's immediate parent.
            RectTransform frameRt = rt.parent as RectTransform;
            if (frameRt != null)
            {
                frameRt.sizeDelta = new Vector2(targetWidth + ResultImageFrameMargin, targetHeight + ResultImageFrameMargin);
            }
        }
        
        /// <summary>
        /// 완성한 그림 패널 숨기기 (닫기 버튼 등에서 호출)
        /// </summary>
        public void HideCompletedPicture()
        {
            completedPicturePanel.SetActive(false);
            completedScorePanel.GetComponent<CanvasGroup>().alpha = 1f;
            completedScorePanel.GetComponent<CanvasGroup>().interactable = true;
        }
        
        /// <summary>
        /// 캡처 버튼 클릭
        /// </summary>
        public void OnCaptureButton()
        {
            // The timestamp uses local time to the second, so two captures within one second get
            // the same name.
            string fileName = $"MinhwaPuzzle_{DateTime.Now.ToString("yyyyMMdd_HHmmss")}.png";
            ScreenshotCapture.CaptureAndDownloadWithDialogFilename(fileName, _ => { });
        }
        
        /// <summary>
        /// 공유 버튼 클릭
        /// </summary>
        public void OnShareButton()
        {
            SocialShare.IsMobile();
            // The share UI is shown only from the success callback; failures are ignored.
            SocialShare.ShareScreenshotWithMenu(Application.absoluteURL, "민화 퍼즐 결과를 공유합니다!", () =>
            {
                if (shareUI != null)
                {
                    shareUI.SetActive(true);
                }
            },
            _ => { });
        }
        
        /// <summary>
        /// Instagram 버튼 클릭
        /// </summary>
        public void OnInstagramShareButton()
        {
            SocialShare.OnInstagramButtonClick("게임");
            
            // 공유 버튼 비활성화
            if (shareUI != null)
            {
                // The share buttons are hidden right after the share call is started.
                shareUI.SetActive(false);
            }
        }
        
        /// <summary>
        /// Facebook 버튼 클릭
        /// </summary>
        public void OnFacebookShareButton()
        {
            SocialShare.OnFacebookButtonClick("게임");
            
            // 공유 버튼 비활성화
            if (shareUI != null)
            {
                shareUI.SetActive(false);
            }
        }
        
        /// <summary>
        /// 초기화 버튼 클릭 (완전히 처음부터)
        /// </summary>
        public void OnResetButton()
        {
            if (GameManager.instance != null)
            {
                GameManager.instance.OnResetButton();
            }
        }

        /// <summary>
        /// 다음 버튼: 다음 스테이지 시작.
        /// </summary>
        public void OnNextStageButton()
        {
            if (GameManager.instance != null)
            {
                GameManager.instance.StartNextStage();
            }
        }

        /// <summary>
        /// 다시하기 버튼: 해당 스테이지 다시 시작.
        /// </summary>
        public void OnRetryButton()
        {
            if (GameManager.instance != null)
            {
                GameManager.instance.StartRetry();
            }
        }
    }
}
