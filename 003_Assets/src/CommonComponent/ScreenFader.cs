/*
 * Fades the camera image to a color and texture overlay and back. Two coroutines move fadeRatio
 * between 0 and 1 over fadeOutDuration or fadeInDuration, reading elapsed Time.time once per frame
 * after rendering, and call the matching completion callback when they reach the end.
 * OnRenderImage passes fadeRatio, fadeColor and fadeTexture to a material built in Start from a
 * shader found by name, and blits the image through it. Start also picks a horizontal texture
 * offset for each headset and shares it through the static TextureOffset.
 */
namespace CommonComponent
{
    using System.Collections;
    using System;
    using UnityEngine;
    public class ScreenFader : MonoBehaviour
    {
        //fadeColor : 화면 페이드인,아웃시 화면색, 기본값 : 하얀화면
        public Color fadeColor = Color.white;

        //fadeOutDuration : 화면 페이드아웃시 시간, 기본값 : 3sec
        [Range(0.0f, 10.0f)]
        public float fadeOutDuration = 3.0f;

        //fadeInDuration : 화면 페이드인시 시간, 기본값 : 3sec
        [Range(0.0f, 10.0f)]
        public float fadeInDuration = 3.0f;

        //fadeTexture : 화면 페이드인시 화면에 덮어씌우는 Texture
        public Texture2D fadeTexture;
        /// <summary>
        /// Shared by all ScreenFader instances: the first Start that finds it at zero stores its
        /// device offset here, and later instances use this value in place of their own.
        /// </summary>
        public static float TextureOffset = 0.0f;

        public Action fadeToTextureCompleteFunc;
        public Action fadeToScreenCompleteFunc;

        [SerializeField]
        private Shader screenFadeShader;
        private Material screenFadeMaterial;

        private float fadeRatio = 0;

        private IEnumerator fadeToScreenCoroutine;
        private float uOffset = 0;

        #region Public Functions
        public void BeginFadeFromScreenToTexture()
        {
            // This coroutine is not stored, so StopFadeFromTextureToScreen cannot stop it.
            StartCoroutine(this.FadeFromScreenToTexture(Time.time));
        }

        public void BeginFadeFromTextureToScreen()
        {
            this.fadeToScreenCoroutine = this.FadeFromTextureToScreen(Time.time);
            StartCoroutine(this.fadeToScreenCoroutine);
        }

        public void StopFadeFromTextureToScreen()
        {
            if (null != this.fadeToScreenCoroutine)
            {
                StopCoroutine(this.fadeToScreenCoroutine);
            }
        }
        #endregion

        #region Coroutines
        private IEnumerator FadeFromScreenToTexture(float fadeStartTime)
        {
            while (true)
            {
                float tempTime = Time.time - fadeStartTime;
                //화면 페이드인
                //_fadeColor변수 값에 _shader 렌더링, fadeDuration 시간에 걸처 fadeRatio가 0에서 1까지 변한다.
                //. 반대의 경우 fadeRatio는 1에서 0로 변한다.

                fadeRatio = (fadeOutDuration == 0.0f ? 1.0f : tempTime / fadeOutDuration);

                // Complete FadeOut
                if (fadeRatio >= 1.0f)
                {
                    fadeRatio = 1.0f;

                    if (null != fadeToTextureCompleteFunc)
                    {
                        fadeToTextureCompleteFunc();
                    }

                    yield break;
                }

                yield return new WaitForEndOfFrame();
            }
        }

        private IEnumerator FadeFromTextureToScreen(float fadeStartTime)
        {
            while (true)
            {
                float tempTime = Time.time - fadeStartTime;
                //화면 페이드 아웃.
                //_fadeColor변수 값에 _shader 렌더리 , fadeDuration 시간에 걸처 fadeRatio가 1에서 0까지 변한다.

                fadeRatio = (fadeInDuration == 0.0f ? 0.0f : 1f - tempTime / fadeInDuration);
                // Complete FadeIn
                if (fadeRatio <= 0.0f)
                {
                    fadeRatio = 0.0f;

                    if (null != fadeToScreenCompleteFunc)
                    {
                        fadeToScreenCompleteFunc();
                    }
                    yield break;
                }

                yield return new WaitForEndOfFrame();
            }
        }
        #endregion

        #region Built-in Events
        private void Start()
        {
            //_shader.shader의 액세스하여 버텍스 셰이더 ,픽셀셰이더 수행.
            this.screenFadeShader = Shader.Find("Hidden/ScreenFadeInOutShader");
            if (null != this.screenFadeShader)
            {
                this.screenFadeMaterial = new Material(this.screenFadeShader);
            }
            else
            {
                Debug.LogError("[ScreenFader::Start] The ScreenFade shader is not assigned");
            }

            switch (VRSystem.instance.CurrentHeadSetDevice)
            {
                case VRHeadSetDevice.Focus:
                    this.uOffset = 0.17f;
                    break;
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Sunrise15:
                    this.uOffset = 0.195f;
                    break;
                case VRHeadSetDevice.Eyra:
                    this.uOffset = 0.1f;
                    break;
                case VRHeadSetDevice.OculusQuest:
                    this.uOffset = 0.1f;
                    break;
                default:
                    this.uOffset = 0.0f;
                    break;
            }

            // A nonzero shared offset takes priority over the device value. If the device value is
            // 0, the shared value stays 0 and the next instance picks its own.
            if (TextureOffset != 0.0f)
                this.uOffset = TextureOffset;
            TextureOffset = uOffset;
        }

        private void OnRenderImage(RenderTexture src, RenderTexture dst)
        {
            if (this.screenFadeMaterial == null)
            {
                Graphics.Blit(src, dst);
                return;
            }

            if (this.fadeRatio == 0.0f)
            {
                Graphics.Blit(src, dst);
            }

            if (null != this.fadeTexture)
            {
                this.screenFadeMaterial.SetTexture("_FadeTex", this.fadeTexture);

                // The sign flips on every rendered frame, so the offset sent to the shader
                // alternates between the positive and the negative value.
                this.uOffset *= -1.0f;
                this.screenFadeMaterial.SetTextureOffset("_FadeTex", new Vector2(this.uOffset, 0.0f));
            }


            this.screenFadeMaterial.SetColor("_FadeColor", fadeColor);
            this.screenFadeMaterial.SetFloat("_FadeRatio", fadeRatio);

            Graphics.Blit(src, dst, this.screenFadeMaterial);
        }
        #endregion
    }

}
