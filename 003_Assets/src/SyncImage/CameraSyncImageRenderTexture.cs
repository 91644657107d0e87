/*
 * Renders a camera into a fixed-size render texture that the SyncImageRenderTexture base holds in
 * _renderTex. The texture is created in Start and destroyed in OnDestroy. Init and UnInit only
 * switch the camera on and off, so the texture survives repeated Init/UnInit cycles.
 */
using UnityEngine;
using UnityEngine.XR;
using UnityEngine.UI;
using UnityEngine.Rendering;
using Wave.XR.Render;
using VRMeeting;
using UniRx;
using VRMeeting.Dialog;
using Grpc.Core;
using Sync.BrowserImage;
using SyncImage;
using LightBuzz.Jpeg;

namespace SyncImage
{
    public class CameraSyncImageRenderTexture : SyncImageRenderTexture
    {
        public int rtWidth = 1024;
        public int rtHeight = 576;
        public Camera capturedCamera;


        private void Start()
        {
            InitRenderTexture();
        }

        private void OnDestroy()
        {
            UnInitRenderTexture();
        }

        public override void Init()
        {
            base.Init();
            capturedCamera.enabled = true;
        }

        public override void UnInit()
        {
            base.UnInit();
            capturedCamera.enabled = false;
        }

        private void InitRenderTexture()
        {
            // 1024x576 ARGB32 by default, with no depth buffer and 4x multisampling; rtWidth and
            // rtHeight must be set before Start runs.
            _renderTex = new RenderTexture(rtWidth, rtHeight, 0, RenderTextureFormat.ARGB32);
            _renderTex.name = "CameraSyncImageRenderTexture-_renderTex";
            _renderTex.antiAliasing = 4;
            capturedCamera.targetTexture = _renderTex;
        }

        private void UnInitRenderTexture()
        {
            // The texture is detached from the camera before Destroy, so the camera no longer
            // targets a destroyed texture.
            capturedCamera.targetTexture = null;
            Destroy(_renderTex);
            _renderTex = null;
        }
    }
}
