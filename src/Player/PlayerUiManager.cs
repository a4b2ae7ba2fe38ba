/*
 * Puts the player UI canvas in world space on VR and screen overlay otherwise, and on mobile
 * scales it from a 1920×1080 reference.
 */
using UnityEngine;
using UnityEngine.UI;
using WelmeLin.Platforms;
using WelmeLin.Utils;


namespace WelmeLin.Player
{
    public class PlayerUiManager : Singleton<PlayerUiManager>
    {
        [SerializeField] private Canvas _uiCanvas;

        private void Start()
        {
            if (_uiCanvas != null)
            {
                _uiCanvas.renderMode = PlatformManager.IsVr ? RenderMode.WorldSpace : RenderMode.ScreenSpaceOverlay;

                if(PlatformManager.IsMobile)
                {
                    CanvasScaler scaler = _uiCanvas.GetComponent<CanvasScaler>();
                    scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                    scaler.referenceResolution = new Vector2(1920,1080);
                    scaler.screenMatchMode = CanvasScaler.ScreenMatchMode.MatchWidthOrHeight;
                    // A match of 0 scales by width alone: a 1280-pixel-wide screen gives 1280/1920
                    // ≈ 0.67, whatever its height.
                    scaler.matchWidthOrHeight = 0;
                }
            }
        }
    }
}
