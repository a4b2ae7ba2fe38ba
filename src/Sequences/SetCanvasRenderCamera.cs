/*
 * Sequence action that points a canvas at one of PlayerViewsManager's camera rigs and finishes at
 * once. The touchscreen rigs exist only on VR and the mobile rig only on mobile, so the chosen
 * value must match the running platform.
 */
using UnityEngine;
using WelmeLin.Utils;
using WelmeLin.Platforms;
using WelmeLin.PlayerCamera;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Player/Set Canvas Render Camera")]
    public class SetCanvasRenderCamera : SequenceAction
    {
        public enum RenderCamera
        {
            VrOnlyTouchscreen,
            Touchscreen,
            Mobile
        }

        [SerializeField] private Canvas _canvas;
        [SerializeField] private RenderCamera _renderCamera = RenderCamera.Touchscreen;

        public override void InternalPlay()
        {
            if (_renderCamera == RenderCamera.Touchscreen)
                _canvas.worldCamera = Singleton<PlayerViewsManager>.Instance.TouchscreenPlayer.Camera;
            else if (_renderCamera == RenderCamera.VrOnlyTouchscreen)
                _canvas.worldCamera = Singleton<PlayerViewsManager>.Instance.VrOnlyTouchscreenPlayer.Camera;
            else if (_renderCamera == RenderCamera.Mobile)
                _canvas.worldCamera = Singleton<PlayerViewsManager>.Instance.MobilePlayer.Camera;
            Finish();
        }

        public override void Stop()
        {
        }

        /// <summary>
        /// Undo does not restore the earlier camera; the canvas keeps the one assigned.
        /// </summary>
        public override void Undo()
        {
        }

        /// <summary>
        /// Skip makes the same assignment as playing, so a skipped sequence still leaves the canvas
        /// on the chosen camera.
        /// </summary>
        public override void Skip()
        {
            if (_renderCamera == RenderCamera.Touchscreen)
                _canvas.worldCamera = Singleton<PlayerViewsManager>.Instance.TouchscreenPlayer.Camera;
            else if (_renderCamera == RenderCamera.VrOnlyTouchscreen)
                _canvas.worldCamera = Singleton<PlayerViewsManager>.Instance.VrOnlyTouchscreenPlayer.Camera;
            else if (_renderCamera == RenderCamera.Mobile)
                _canvas.worldCamera = Singleton<PlayerViewsManager>.Instance.MobilePlayer.Camera;
            Finish();
        }
    }
}
