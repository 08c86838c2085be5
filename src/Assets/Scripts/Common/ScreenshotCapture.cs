using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Collections;
using UnityEngine;

/// <summary>
/// 게임 결과 화면을 캡처하여 저장하는 유틸리티 클래스
/// </summary>
public class ScreenshotCapture : MonoBehaviour
{
    /// <summary>
    /// 현재 화면을 캡처하여 다운로드
    /// </summary>
    /// <param name="gameName">게임 이름 (파일명에 포함)</param>
    /// <param name="onComplete">완료 콜백 (성공 여부)</param>
    public static void CaptureAndDownload(string gameName, System.Action<bool> onComplete = null)
    {
        Instance.StartCoroutine(Instance.CaptureScreenshotCoroutine(gameName, onComplete));
    }

    /// <summary>
    /// 현재 화면을 캡처하여 다운로드 (파일명 고정)
    /// </summary>
    /// <param name="filename">파일명 (.png 포함)</param>
    /// <param name="onComplete">완료 콜백 (성공 여부)</param>
    public static void CaptureAndDownloadWithFilename(string filename, System.Action<bool> onComplete = null)
    {
        Instance.StartCoroutine(Instance.CaptureScreenshotCoroutineWithFilename(filename, onComplete));
    }

    /// <summary>
    /// 현재 화면을 캡처하여 저장 후 저장 완료 창 표시
    /// </summary>
    /// <param name="gameName">게임 이름 (기본 파일명 생성용)</param>
    /// <param name="onComplete">완료 콜백 (성공 여부)</param>
    public static void CaptureAndDownloadWithDialog(string gameName, System.Action<bool> onComplete = null)
    {
        string defaultFilename = $"{gameName}_{System.DateTime.Now.ToString("yyyyMMdd_HHmmss")}.png";
        Instance.StartCoroutine(Instance.CaptureScreenshotCoroutineWithDialog(defaultFilename, onComplete));
    }

    /// <summary>
    /// 현재 화면을 캡처하여 저장 후 저장 완료 창 표시 (기본 파일명 직접 지정)
    /// </summary>
    /// <param name="defaultFilename">기본 파일명</param>
    /// <param name="onComplete">완료 콜백 (성공 여부)</param>
    public static void CaptureAndDownloadWithDialogFilename(string defaultFilename, System.Action<bool> onComplete = null)
    {
        Instance.StartCoroutine(Instance.CaptureScreenshotCoroutineWithDialog(defaultFilename, onComplete));
    }

    /// <summary>
    /// 전달받은 Texture2D를 파일로 저장하여 다운로드
    /// </summary>
    /// <param name="texture">저장할 Texture2D</param>
    /// <param name="filename">파일명 (.png 포함)</param>
    /// <param name="onComplete">완료 콜백 (성공 여부)</param>
    public static void SaveTextureAndDownloadWithFilename(Texture2D texture, string filename, System.Action<bool> onComplete = null)
    {
        Instance.StartCoroutine(Instance.SaveTextureCoroutine(texture, filename, false, onComplete));
    }

    /// <summary>
    /// 전달받은 Texture2D를 파일로 저장하고 저장 완료 창 표시
    /// </summary>
    /// <param name="texture">저장할 Texture2D</param>
    /// <param name="defaultFilename">기본 파일명</param>
    /// <param name="onComplete">완료 콜백 (성공 여부)</param>
    public static void SaveTextureAndDownloadWithDialogFilename(Texture2D texture, string defaultFilename, System.Action<bool> onComplete = null)
    {
        Instance.StartCoroutine(Instance.SaveTextureCoroutine(texture, defaultFilename, true, onComplete));
    }

    private System.Collections.IEnumerator SaveTextureCoroutine(Texture2D texture, string filename, bool useDialog, System.Action<bool> onComplete)
    {
        bool success = false;

        if (texture == null)
        {
            Debug.LogError("ScreenshotCapture: 저장할 texture가 null입니다.");
            onComplete?.Invoke(false);
            yield break;
        }

        yield return null;

        try
        {
            byte[] imageData = texture.EncodeToPNG();
            string savedPath = SavePngToPersistentDataPath(imageData, filename);
            success = true;
            Debug.Log("텍스처 PNG 저장 완료: " + savedPath);
            if (useDialog) ShowSaveCompletePopup(savedPath);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"텍스처 PNG 저장 실패: {e.Message}");
            success = false;
        }

        onComplete?.Invoke(success);
    }

    /// <summary>
    /// 스크린샷 캡처 코루틴 (자동 파일명 생성)
    /// </summary>
    private System.Collections.IEnumerator CaptureScreenshotCoroutine(string gameName, System.Action<bool> onComplete)
    {
        string filename = $"{gameName}_{System.DateTime.Now.ToString("yyyyMMdd_HHmmss")}.png";
        // 기존 함수 재사용
        yield return StartCoroutine(CaptureScreenshotCoroutineWithFilename(filename, onComplete));
    }

    /// <summary>
    /// 스크린샷 캡처 코루틴 (파일명 지정)
    /// </summary>
    private System.Collections.IEnumerator CaptureScreenshotCoroutineWithFilename(string filename, System.Action<bool> onComplete)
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

            // PNG로 인코딩
            byte[] imageData = screenshot.EncodeToPNG();
            
            // 텍스처 메모리 해제
            Destroy(screenshot);

            string savedPath = SavePngToPersistentDataPath(imageData, filename);
            success = true;
            Debug.Log("스크린샷 저장 완료: " + savedPath);
            ShowSaveCompletePopup(savedPath);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"스크린샷 캡처 실패: {e.Message}");
            success = false;
        }

        onComplete?.Invoke(success);
    }

    /// <summary>
    /// 스크린샷 캡처 코루틴 (저장 완료 창 포함)
    /// </summary>
    private System.Collections.IEnumerator CaptureScreenshotCoroutineWithDialog(string defaultFilename, System.Action<bool> onComplete)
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

            // PNG로 인코딩
            byte[] imageData = screenshot.EncodeToPNG();
            
            // 텍스처 메모리 해제
            Destroy(screenshot);

            string savedPath = SavePngToPersistentDataPath(imageData, defaultFilename);
            success = true;
            Debug.Log("스크린샷 저장 완료: " + savedPath);
            ShowSaveCompletePopup(savedPath);
        }
        catch (System.Exception e)
        {
            Debug.LogError($"스크린샷 캡처 실패: {e.Message}");
            success = false;
        }

        onComplete?.Invoke(success);
    }

    /// <summary>
    /// Application.persistentDataPath에 PNG 저장
    /// </summary>
    private static string SavePngToPersistentDataPath(byte[] imageData, string filename)
    {
        string safeFile = Path.GetFileName(filename);
        if (string.IsNullOrEmpty(safeFile))
        {
            safeFile = "screenshot.png";
        }

        if (!safeFile.EndsWith(".png", StringComparison.OrdinalIgnoreCase))
        {
            safeFile += ".png";
        }

        string targetDir = Application.persistentDataPath;

        if (!Directory.Exists(targetDir))
        {
            Directory.CreateDirectory(targetDir);
        }

        string fullPath = Path.Combine(targetDir, safeFile);
        File.WriteAllBytes(fullPath, imageData);
        return fullPath;
    }

#if !UNITY_WEBGL || UNITY_EDITOR
    private const uint MB_OK = 0x00000000;
    private const uint MB_ICONINFORMATION = 0x00000040;

    [DllImport("user32.dll", CharSet = CharSet.Unicode)]
    private static extern int MessageBoxW(IntPtr hWnd, string text, string caption, uint type);
#endif

    /// <summary>
    /// 저장 완료 후 작은 확인 창(OS 기본창)으로 전체 경로 안내
    /// </summary>
    private static void ShowSaveCompletePopup(string filepath)
    {
        if (string.IsNullOrEmpty(filepath))
        {
            return;
        }

        string message = "이미지가 저장되었습니다.\n\n저장 경로:\n" + filepath;

#if UNITY_WEBGL && !UNITY_EDITOR
        Debug.Log(message);
#else
        try
        {
            MessageBoxW(IntPtr.Zero, message, "저장 완료", MB_ICONINFORMATION);
        }
        catch (Exception e)
        {
            Debug.LogWarning("저장 안내 팝업 표시 실패: " + e.Message + "\n" + message);
        }
#endif
    }

    // 싱글톤 인스턴스
    private static ScreenshotCapture instance;
    private static ScreenshotCapture Instance
    {
        get
        {
            if (instance == null)
            {
                GameObject go = new GameObject("ScreenshotCapture");
                instance = go.AddComponent<ScreenshotCapture>();
                DontDestroyOnLoad(go);
            }
            return instance;
        }
    }
}
