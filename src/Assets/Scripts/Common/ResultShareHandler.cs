/*
 * Connects result-popup buttons to the capture and share helpers. Save buttons build a
 * date-stamped PNG name and pass either a full-screen capture or a RawImage's texture to the
 * screenshot saver, which writes into persistent data storage. Share buttons ask the social helper
 * whether the device is mobile; the shown check returns false, so the desktop branches run and
 * show the share panel. The panel's Instagram and Facebook buttons open the site, optionally
 * caching the RawImage's PNG first, and then hide the panel. The panel also starts hidden and is
 * hidden again whenever this component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 결과 화면에서 스크린샷 캡처와 공유 기능을 처리하는 핸들러
/// 게임 결과 팝업의 "캡처하기" 및 "공유" 버튼과 연결
/// </summary>
public class ResultShareHandler : MonoBehaviour
{
    /// <summary>
    /// Prefix for saved file names and share text; a value of "Yut" gives "Yut_" followed by the
    /// yyyyMMdd stamp and ".png".
    /// </summary>
    [Header("공유 설정")]
    [Tooltip("게임 이름 (파일명 및 공유 텍스트에 사용)")]
    public string gameName = "게임";

    /// <summary>
    /// Optional: every path checks it for null and only logs a warning when it is missing.
    /// </summary>
    [Header("공유 UI")]
    [Tooltip("데스크탑 공유 UI (인스타그램/페이스북 버튼 포함)")]
    public GameObject shareUI;

    /// <summary>
    /// Hides the panel so it only appears after a desktop share request.
    /// </summary>
    void Start()
    {
        if (shareUI != null)
        {
            shareUI.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the panel whenever this object is disabled, so it starts closed the next time the
    /// object is enabled.
    /// </summary>
    void OnDisable()
    {
        if (shareUI != null)
        {
            shareUI.SetActive(false);
        }
    }

    /// <summary>
    /// 캡처하기 버튼 클릭 시 호출 - 스크린샷 저장
    /// </summary>
    public void OnCaptureButton()
    {
        // The stamp holds only the date, so saves on the same day reuse one name, and the saver's
        // File.WriteAllBytes overwrites the earlier file.
        string defaultFilename = $"{gameName}_{System.DateTime.Now.ToString("yyyyMMdd")}.png";
        // The capture waits for end of frame, so it runs after this click handler returns; on
        // success the saver shows a message box with the full path, so only failure is logged
        // here.
        ScreenshotCapture.CaptureAndDownloadWithDialogFilename(defaultFilename, (success) =>
        {
            if (!success) Debug.LogWarning("[ResultShareHandler] 스크린샷 저장 실패");
        });
    }

    /// <summary>
    /// RawImage의 텍스처를 저장하기 버튼 클릭 시 호출
    /// </summary>
    /// <param name="rawImage">캡처할 RawImage 컴포넌트</param>
    public void OnCaptureButtonWithRawImage(RawImage rawImage)
    {
        if (rawImage == null)
        {
            Debug.LogWarning("[ResultShareHandler] RawImage가 null입니다.");
            return;
        }

        // The 'as' cast yields null for a render texture or any other non-Texture2D source, which
        // the next check turns into an early return.
        Texture2D texture = rawImage.texture as Texture2D;
        if (texture == null)
        {
            Debug.LogWarning("[ResultShareHandler] RawImage.texture가 Texture2D가 아닙니다.");
            return;
        }

        string defaultFilename = $"{gameName}_{System.DateTime.Now.ToString("yyyyMMdd")}.png";
        // The dialog flag is set, so a message box with the path follows a successful write; the
        // saver logs its own exceptions, so only success is logged here.
        ScreenshotCapture.SaveTextureAndDownloadWithDialogFilename(texture, defaultFilename, (success) =>
        {
            if (success) Debug.Log("[ResultShareHandler] 텍스처 저장 완료");
        });
    }

    /// <summary>
    /// 공유하기 버튼 클릭 시 호출 - 공유 메뉴 표시
    /// </summary>
    public void OnShareButton()
    {
        Debug.Log("[ResultShareHandler] OnShareButton 호출됨");
        
        // The shown IsMobile returns false, so the two desktop blocks below are the ones that run.
        bool isMobile = SocialShare.IsMobile();
        Debug.Log($"[ResultShareHandler] 디바이스 감지 결과 - isMobile: {isMobile}");
        
        string shareText = $"{gameName} 게임 결과를 공유합니다!";

        if (isMobile)
        {
            // 모바일 환경에서는 네이티브 공유 메뉴 사용
            Debug.Log("[ResultShareHandler] 모바일 환경 - 네이티브 공유 메뉴 사용");
            // No desktop callback is passed on mobile; the outcome arrives only through the
            // completion callback, after the end-of-frame capture.
            SocialShare.ShareScreenshotWithMenu(
                Application.absoluteURL,
                shareText,
                null,
                (success) =>
                {
                    if (success)
                    {
                        Debug.Log("[ResultShareHandler] 공유 완료");
                    }
                    else
                    {
                        Debug.LogError("[ResultShareHandler] 공유 실패");
                    }
                }
            );
        }
        else
        {
            // 에디터 환경에서는 커스텀 UI 표시
            Debug.Log("[ResultShareHandler] 에디터 환경 - 커스텀 UI 표시");
            // This shows the panel immediately, before the capture coroutine has run.
            if (shareUI != null)
            {
                shareUI.SetActive(true);
                Debug.Log("[ResultShareHandler] shareUI 활성화됨");
            }
            else
            {
                Debug.LogWarning("[ResultShareHandler] shareUI가 null입니다. Inspector에서 할당해주세요.");
            }
        }
        
        // 데스크탑 환경 처리 (모바일이 아닌 경우에만)
        if (!isMobile)
        {
            Debug.Log("[ResultShareHandler] 데스크탑 환경 - 커스텀 UI 표시");

            // ShareScreenshotWithMenu stores the panel delegate in a static field, replacing any
            // earlier one, and its completion callback fires on a later frame than this click.
            SocialShare.ShareScreenshotWithMenu(
                Application.absoluteURL,
                shareText,
                () =>
                {
                    Debug.Log("[ResultShareHandler] 데스크탑 UI 표시 콜백 호출됨");
                    if (shareUI != null)
                    {
                        shareUI.SetActive(true);
                        Debug.Log("[ResultShareHandler] shareUI 활성화됨");
                    }
                    else
                    {
                        Debug.LogWarning("[ResultShareHandler] shareUI가 null입니다. Inspector에서 할당해주세요.");
                    }
                },
                (success) =>
                {
                    if (success)
                    {
                        Debug.Log("[ResultShareHandler] 공유 완료");
                    }
                    else
                    {
                        Debug.LogError("[ResultShareHandler] 공유 실패");
                    }
                }
            );
        }
    }

    /// <summary>
    /// RawImage의 텍스처를 캡처하여 공유하기 버튼 클릭 시 호출 - 공유 메뉴 표시
    /// </summary>
    /// <param name="rawImage">캡처할 RawImage 컴포넌트</param>
    public void OnShareButtonWithRawImage(RawImage rawImage)
    {
        if (rawImage == null)
        {
            Debug.LogWarning("[ResultShareHandler] RawImage가 null입니다.");
            return;
        }

        // The 'as' cast fails for non-Texture2D sources, which stops the share before any
        // encoding.
        Texture2D texture = rawImage.texture as Texture2D;
        if (texture == null)
        {
            Debug.LogWarning("[ResultShareHandler] RawImage.texture가 Texture2D가 아닙니다.");
            return;
        }

        byte[] imageData;
        try
        {
            // Encoding happens once, before the device check, so both branches share the bytes; an
            // exception is logged and ends the share.
            imageData = texture.EncodeToPNG();
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[ResultShareHandler] 공유용 PNG 인코딩 실패: {e.Message}");
            return;
        }

        Debug.Log("[ResultShareHandler] OnShareButtonWithRawImage 호출됨");
        string shareText = $"{gameName} 게임 결과를 공유합니다!";

        if (SocialShare.IsMobile())
        {
            // The share coroutine waits one frame, then answers null or empty bytes with a false
            // result.
            SocialShare.ShareImageWithMenu(
                imageData,
                Application.absoluteURL,
                shareText,
                null,
                (success) =>
                {
                    if (success) Debug.Log("[ResultShareHandler] 공유 완료");
                    else Debug.LogError("[ResultShareHandler] 공유 실패");
                });
        }
        else
        {
            // The desktop branch passes a delegate that shows the panel, or warns when it is
            // unassigned.
            SocialShare.ShareImageWithMenu(
                imageData,
                Application.absoluteURL,
                shareText,
                () =>
                {
                    if (shareUI != null)
                    {
                        shareUI.SetActive(true);
                    }
                    else
                    {
                        Debug.LogWarning("[ResultShareHandler] shareUI가 null입니다. Inspector에서 할당해주세요.");
                    }
                },
                (success) =>
                {
                    if (success) Debug.Log("[ResultShareHandler] 공유 완료");
                    else Debug.LogError("[ResultShareHandler] 공유 실패");
                });
        }
    }

    /// <summary>
    /// 데스크탑 환경에서 인스타그램 공유 버튼 클릭 시 호출 (기본)
    /// </summary>
    public void OnInstagramShareButton()
    {
        // Opens the site through Application.OpenURL, then closes the panel.
        SocialShare.OnInstagramButtonClickNewTab();
        if (shareUI != null)
        {
            shareUI.SetActive(false);
        }
    }

    /// <summary>
    /// RawImage 캡처본을 캐시에 저장한 후 인스타그램 공유 버튼 클릭 시 호출
    /// </summary>
    public void OnInstagramShareButtonWithRawImage(RawImage rawImage)
    {
        if (rawImage == null)
        {
            Debug.LogWarning("[ResultShareHandler] RawImage가 null입니다.");
            return;
        }

        Texture2D texture = rawImage.texture as Texture2D;
        if (texture == null)
        {
            Debug.LogWarning("[ResultShareHandler] RawImage.texture가 Texture2D가 아닙니다.");
            return;
        }

        // Encoding, caching and the click share one try block, so an exception from any of them
        // returns early and leaves the panel open.
        try
        {
            byte[] imageData = texture.EncodeToPNG();
            // The bytes replace any image already held in the share helper's static field and stay
            // there until the next call.
            SocialShare.SetCachedImageData(imageData);
            SocialShare.OnInstagramButtonClick(gameName);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[ResultShareHandler] 인스타그램 공유용 PNG 인코딩 실패: {e.Message}");
            return;
        }

        if (shareUI != null)
        {
            shareUI.SetActive(false);
        }
    }

    /// <summary>
    /// 데스크탑 환경에서 페이스북 공유 버튼 클릭 시 호출 (기본 - 현재 페이지 URL 사용)
    /// </summary>
    public void OnFacebookShareButton()
    {
        // Passes the page's own URL; the helper falls back to its cached URL only when this
        // argument is null or empty.
        SocialShare.OnFacebookButtonClickURLType(Application.absoluteURL);
        if (shareUI != null)
        {
            shareUI.SetActive(false);
        }
    }

    /// <summary>
    /// RawImage의 텍스처를 캐시에 저장한 후 페이스북 공유 버튼 클릭 시 호출
    /// </summary>
    /// <param name="rawImage">캡처할 RawImage 컴포넌트</param>
    public void OnFacebookShareButtonWithRawImage(RawImage rawImage)
    {
        if (rawImage == null)
        {
            Debug.LogWarning("[ResultShareHandler] RawImage가 null입니다.");
            return;
        }

        Texture2D texture = rawImage.texture as Texture2D;
        if (texture == null)
        {
            Debug.LogWarning("[ResultShareHandler] RawImage.texture가 Texture2D가 아닙니다.");
            return;
        }

        // As with Instagram, a failure anywhere in this block skips hiding the panel.
        try
        {
            byte[] imageData = texture.EncodeToPNG();
            // Overwrites the same static image cache that the Instagram path uses.
            SocialShare.SetCachedImageData(imageData);
            SocialShare.OnFacebookButtonClick(gameName);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[ResultShareHandler] 페이스북 공유용 PNG 인코딩 실패: {e.Message}");
            return;
        }

        if (shareUI != null)
        {
            shareUI.SetActive(false);
        }
    }
}
