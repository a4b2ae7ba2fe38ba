/*
 * On Awake, shows or hides listed UI objects by platform and rewrites chosen RectTransform
 * properties with per-platform values. Both steps read the static PlatformManager.CurrentPlatform,
 * so they see default(Platform) unless PlatformManager's Awake has already run.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.Platforms;
using WelmeLin.Utils;


namespace WelmeLin.Platforms
{
public class PlatformUiManager : Singleton<PlatformUiManager>
{
    /// <summary>
    /// Holds a VR value and a Mobile value for each of four properties of one RectTransform. Each
    /// Change flag decides whether that property is written at all; unflagged properties keep what
    /// the scene set.
    /// </summary>
    [System.Serializable]
    public class UiRescaler
    {
        public RectTransform RectTransform;

        public bool ChangeLocalScale = true;
        public Vector3 VrLocalScale = Vector3.one;
        public Vector3 MobileLocalScale = Vector3.one;

        public bool ChangeAnchors = true;
        public Vector2 VrMinAnchors;
        public Vector2 VrMaxAnchors;
        public Vector2 MobileMinAnchors;
        public Vector2 MobileMaxAnchors;
        public bool ChangeOffset = true;
        public Vector2 VrOffsetMin;
        public Vector2 VrOffsetMax;
        public Vector2 MobileOffsetMin;
        public Vector2 MobileOffsetMax;
        public bool ChangeAnchoredPosition = true;
        public Vector2 VrAnchoredPosition;
        public Vector2 MobileAnchoredPosition;
    }

    [SerializeField] private List<GameObject> _uiForMobileOnly = new List<GameObject>();
    [SerializeField] private List<GameObject> _uiForVrOnly = new List<GameObject>();

    [SerializeField] private List<UiRescaler> _uiRescalers = new List<UiRescaler>();

    void Awake()
    {
        ToggleUiObjects();
        RescaleUiObjects();
    }

    void ToggleUiObjects()
    {
        foreach(GameObject go in _uiForMobileOnly)
        {
            // On a platform that is neither Mobile nor VR, the objects in both lists are hidden.
            go.SetActive(PlatformManager.CurrentPlatform == Platform.Mobile);
        }

        foreach (GameObject go in _uiForVrOnly)
        {
            go.SetActive(PlatformManager.CurrentPlatform == Platform.VR);
        }
    }

    void RescaleUiObjects()
    {
        // Any platform other than VR takes the Mobile values.
        bool isVr = PlatformManager.CurrentPlatform == Platform.VR;

        foreach(UiRescaler rescaler in _uiRescalers)
        {
            if (rescaler.ChangeLocalScale == true)
                rescaler.RectTransform.localScale = (isVr) ? rescaler.VrLocalScale : rescaler.MobileLocalScale;
            
            if (rescaler.ChangeAnchors == true)
            {
                rescaler.RectTransform.anchorMin = (isVr) ? rescaler.VrMinAnchors : rescaler.MobileMinAnchors;
                rescaler.RectTransform.anchorMax = (isVr) ? rescaler.VrMaxAnchors : rescaler.MobileMaxAnchors;
            }

            if (rescaler.ChangeOffset == true)
            {
                // Offsets are measured from the anchors, so writing them after the anchors places
                // the corners relative to the new anchors.
                rescaler.RectTransform.offsetMin = (isVr) ? rescaler.VrOffsetMin : rescaler.MobileOffsetMin;
                rescaler.RectTransform.offsetMax = (isVr) ? rescaler.VrOffsetMax : rescaler.MobileOffsetMax;
            }

            if (rescaler.ChangeAnchoredPosition == true)
                rescaler.RectTransform.anchoredPosition = (isVr) ? rescaler.VrAnchoredPosition : rescaler.MobileAnchoredPosition;
        }
    }
}
}
