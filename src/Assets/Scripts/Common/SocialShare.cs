using System;
using UnityEngine;

/// <summary>
/// 소셜 미디어 공유 기능을 처리하는 유틸리티 클래스
/// </summary>
public class SocialShare : MonoBehaviour
{
    // 인스타그램 버튼 클릭 시 데스크탑 UI 활성화 콜백
    private static Action onShowDesktopUI;

    // 캐시된 스크린샷 데이터 (인스타그램/페이스북 공유용)
    private static byte[] cachedImageData;
    /// <summary>
    /// Fallback URL for OnFacebookButtonClickURLType when the caller passes null or an empty
    /// string.
    /// </summary>
    private static string cachedShareUrl;
    private static string cachedShareText;

    /// <summary>
    /// 현재 화면을 캡처하여 인스타그램에 공유 (WebGL 빌드에서만 지원)
    /// </summary>
    public static void ShareScreenshotToInstagram(Action<bool> onComplete = null)
    {
        Instance.StartCoroutine(Instance.CaptureAndShareInstagram(onComplete));
    }

    /// <summary>
    /// 현재 화면을 캡처하여 페이스북에 공유 (WebGL 빌드에서만 지원)
    /// </summary>
    public static void ShareScreenshotToFacebook(string shareUrl = "", string shareText = "", Action<bool> onComplete = null)
    {
        Instance.StartCoroutine(Instance.CaptureAndShareFacebook(shareUrl, shareText, onComplete));
    }

    /// <summary>
    /// 현재 화면을 캡처하여 공유 메뉴 표시
    /// </summary>
    /// <param name="onShowDesktopUI">데스크탑 환경에서 UI 표시 콜백</param>
    /// <param name="onComplete">공유 완료 콜백</param>
    public static void ShareScreenshotWithMenu(string shareUrl = "", string shareText = "", Action onShowDesktopUI = null, Action<bool> onComplete = null)
    {
        // 데스크탑 UI 표시 콜백 저장
        SocialShare.onShowDesktopUI = onShowDesktopUI;
        // The callback is kept in a static field and also handed to the coroutine. Each call
        // replaces the previously stored callback.
        Instance.StartCoroutine(Instance.CaptureAndShareWithMenu(shareUrl, shareText, onShowDesktopUI, onComplete));
    }

    /// <summary>
    /// PNG byte[] 직접 전달 (공유용 캐시에 사용)
    /// </summary>
    public static void ShareImageWithMenu(byte[] pngImageData, string shareUrl = "", string shareText = "", Action onShowDesktopUI = null, Action<bool> onComplete = null)
    {
        Instance.StartCoroutine(Instance.ShareImageWithMenuCoroutine(pngImageData, shareUrl, shareText, onShowDesktopUI, onComplete));
    }

    /// <summary>
    /// 이미지 데이터를 캐시에 저장
    /// </summary>
    public static void SetCachedImageData(byte[] pngBytes)
    {
        // Stores the array reference, not a copy. Later writes to the caller's array show up in
        // the cache. Each call replaces the previous image, and null clears it.
        cachedImageData = pngBytes;
    }

    /// <summary>
    /// 데스크탑 환경에서 인스타그램 공유 버튼 클릭 시 호출 (기본)
    /// 캐시된 이미지를 사용
    /// </summary>
    public static void OnInstagramButtonClick(string gameName = "게임")
    {
    }

    /// <summary>
    /// 데스크탑 환경에서 인스타그램 공유 버튼 클릭 시 호출 (새 탭 방식)
    /// 인스타그램 주소를 연다
    /// </summary>
    public static void OnInstagramButtonClickNewTab()
    {
        Application.OpenURL("https://www.instagram.com/");
    }

    /// <summary>
    /// 데스크탑 환경에서 페이스북 공유 버튼 클릭 시 호출 (기본)
    /// 캐시된 이미지를 사용한 공유
    /// </summary>
    public static void OnFacebookButtonClick(string gameName = "게임")
    {
    }

    /// <summary>
    /// 공유 URL에서 쿼리·프래그먼트를 제거한 뒤 페이스북 주소를 연다.
    /// </summary>
    public static void OpenFacebookShareUrl(string shareUrl)
    {
        shareUrl = NormalizeShareUrl(shareUrl);
        Application.OpenURL("https://www.facebook.com/");
    }

    /// <summary>
    /// 쿼리(?) 및 해시(#) 이전의 경로만 사용한다.
    /// </summary>
    private static string NormalizeShareUrl(string url)
    {
        // Null and empty input come back unchanged.
        if (string.IsNullOrEmpty(url))
            return url;

        // Cuts at whichever of '?' or '#' comes first. "a/b?x=1#top" and "a/b#s?x" both become
        // "a/b". A URL with neither is returned whole.
        int cut = url.Length;
        int q = url.IndexOf('?');
        int h = url.IndexOf('#');
        if (q >= 0) cut = Math.Min(cut, q);
        if (h >= 0) cut = Math.Min(cut, h);
        return url.Substring(0, cut);
    }

    /// <summary>
    /// 페이스북 주소로만 연결됩니다.
    /// </summary>
    public static void OnFacebookButtonClickURLType(string shareUrl = null)
    {
        // An argument that is null or empty falls back to the cached URL.
        string urlToShare = !string.IsNullOrEmpty(shareUrl) ? shareUrl : cachedShareUrl;
        Debug.Log($"[SocialShare] OnFacebookButtonClickURLType: url={urlToShare}");
        OpenFacebookShareUrl(urlToShare);
    }

    /// <summary>
    /// 모바일 환경인지 확인
    /// </summary>
    public static bool IsMobile()
    {
        return false;
    }

    // 실제 공유 로직 구현
    private System.Collections.IEnumerator CaptureAndShareInstagram(Action<bool> onComplete)
    {
        bool success = false;

        // 다음 프레임까지 기다린 후 캡처 (UI 렌더링 완료 보장)
        yield return new WaitForEndOfFrame();

        try
        {
            // 화면 캡처
            Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            // ReadPixels copies from the active render target. That is why it runs only after
            // WaitForEndOfFrame, once the frame, including the UI, has been drawn.
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();

            byte[] imageData = screenshot.EncodeToPNG();
            // Destroy frees the texture itself. The PNG byte array is separate and stays valid.
            Destroy(screenshot);

            Debug.LogWarning("인스타그램 공유는 WebGL 빌드에서만 지원됩니다.");
            success = false;
        }
        catch (System.Exception e)
        {
            Debug.LogError($"인스타그램 공유 실패: {e.Message}");
            success = false;
        }

        // onComplete runs exactly once on every path, including when an exception is caught.
        onComplete?.Invoke(success);
    }

    private System.Collections.IEnumerator CaptureAndShareFacebook(string shareUrl, string shareText, Action<bool> onComplete)
    {
        bool success = false;

        // 다음 프레임까지 기다린 후 캡처 (UI 렌더링 완료 보장)
        yield return new WaitForEndOfFrame();

        try
        {
            // 화면 캡처
            Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();

            byte[] imageData = screenshot.EncodeToPNG();
            Destroy(screenshot);

            Debug.LogWarning("페이스북 공유는 WebGL 빌드에서만 지원됩니다.");
            success = false;
        }
        catch (System.Exception e)
        {
            Debug.LogError($"페이스북 공유 실패: {e.Message}");
            success = false;
        }

        onComplete?.Invoke(success);
    }

    /// <summary>
    /// 스크린샷을 캡처하여 PNG byte[]를 생성하고 Instagram/Facebook 공유 메뉴 표시
    /// </summary>
    private System.Collections.IEnumerator CaptureAndShareWithMenu(string shareUrl, string shareText, System.Action onShowDesktopUI, System.Action<bool> onComplete)
    {
        Debug.Log("[SocialShare] CaptureAndShareWithMenu 시작");

        bool success = false;

        // 다음 프레임까지 기다린 후 캡처 (UI 렌더링 완료 보장)
        yield return new WaitForEndOfFrame();

        Debug.Log("[SocialShare] WaitForEndOfFrame 완료");

        try
        {
            Debug.Log("[SocialShare] 스크린샷 캡처 시작");

            // 화면 캡처
            Texture2D screenshot = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
            screenshot.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            screenshot.Apply();

            // PNG로 인코딩
            byte[] imageData = screenshot.EncodeToPNG();

            // 텍스처 메모리 해제
            Destroy(screenshot);

            Debug.Log($"[SocialShare] 스크린샷 캡처 완료. 크기: {imageData.Length} bytes");

            Debug.LogWarning("[SocialShare] 공유 메뉴는 WebGL 빌드에서만 지원됩니다.");
            success = false;
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[SocialShare] 공유 실패: {e.Message}\n{e.StackTrace}");
            success = false;
        }

        Debug.Log($"[SocialShare] onComplete 콜백 호출. success: {success}");
        onComplete?.Invoke(success);
    }

    private System.Collections.IEnumerator ShareImageWithMenuCoroutine(byte[] imageData, string shareUrl, string shareText,
        System.Action onShowDesktopUI, System.Action<bool> onComplete)
    {
        bool success = false;

        // 다음 프레임까지 대기
        yield return null;
        // The check runs after the one-frame wait, so onComplete is never invoked synchronously
        // inside ShareImageWithMenu, even for empty data.
        if (imageData == null || imageData.Length == 0)
        {
            Debug.LogWarning("[SocialShare] ShareImageWithMenu: PNG 데이터가 비어 있습니다.");
            onComplete?.Invoke(false);
            yield break;
        }

        try
        {
            Debug.LogWarning("[SocialShare] 공유 메뉴는 WebGL 빌드에서만 지원됩니다.");
            success = false;
        }
        catch (System.Exception e)
        {
            Debug.LogError($"[SocialShare] ShareImageWithMenu 실패: {e.Message}");
            success = false;
        }

        onComplete?.Invoke(success);
    }

    // 싱글톤 인스턴스
    private static SocialShare instance;
    private static SocialShare Instance
    {
        get
        {
            // Created lazily on first use. If the object has been destroyed, Unity's null check is
            // true and a fresh one is built.
            if (instance == null)
            {
                GameObject go = new GameObject("SocialShare");
                instance = go.AddComponent<SocialShare>();
                // The new GameObject is a root object, which DontDestroyOnLoad requires. The
                // helper therefore survives scene loads along with any running coroutine.
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }
}
