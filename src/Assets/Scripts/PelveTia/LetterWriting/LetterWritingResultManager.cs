/*
 * Shows a letter texture on a RawImage and keeps hold of the last non-null texture it was given.
 * SetData destroys the texture it held before taking the new one, and OnDisable destroys the held
 * texture and clears the image. The reset button is passed on to the letter-writing game manager
 * singleton when one exists.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace PelveTia.LetterWriting
{
    public class LetterWritingResultManager : MonoBehaviour
    {
        [Tooltip("비우면 첫 호출 시 씬에서 검색")]
        public ResultShareHandler shareHandler;
        public RawImage letterImage;

        private Texture2D _runtimeLetterTexture;

        /// <summary>
        /// Any non-null texture passed in is destroyed on the next SetData or OnDisable, so callers
        /// should not use it after that.
        /// </summary>
        public void SetData(Texture2D letterTexture)
        {
            // With no letterImage assigned, the call does nothing and the earlier texture stays
            // held.
            if (letterImage != null)
            {
                // 교체 시 예전 런타임 텍스처만 파기한다. 인스펙터에 넣어 둔 일반 Texture2D는 Destroy하지 않는다.
                if (_runtimeLetterTexture != null)
                {
                    Destroy(_runtimeLetterTexture);
                    _runtimeLetterTexture = null;
                }

                letterImage.texture = letterTexture;
                if (letterTexture != null)
                {
                    _runtimeLetterTexture = letterTexture;
                }
            }
        }

        private void OnDisable()
        {
            // 런타임에 만든 텍스처만 파기한다. 인스펙터에 직접 넣어 둔 Texture2D는 RawImage에서 참조만 끊고 유지한다.
            if (_runtimeLetterTexture != null)
            {
                Destroy(_runtimeLetterTexture);
                _runtimeLetterTexture = null;
            }

            if (letterImage != null)
            {
                letterImage.texture = null;
            }
        }

        public void OnResetButton()
        {
            if (LetterWritingGameManager.Instance != null)
            {
                LetterWritingGameManager.Instance.OnResetButton();
            }
        }
    }
}
