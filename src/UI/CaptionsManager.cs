/*
 * A singleton that shows caption text and an optional speaker avatar on a swappable set of UI
 * targets. Callers can redirect output with SwitchCaptionsSource, which does nothing on mobile.
 * ChangeCaptions either shows the panel or hides it. Every hide clears the current targets and
 * then points them back at the default panel, so a switched source lasts only until the next hide.
 * The Next button raises PressedNextEvent and hides one frame later, and ToggleNextButton forces
 * the panel visible when the button is shown.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using WelmeLin.Characters;
using WelmeLin.Localization;
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    /// <summary>
    /// One localized line: the language to match against, the text to display, and an audio clip
    /// that this manager stores but never reads.
    /// </summary>
    [System.Serializable]
    public class Caption
    {
        public Language Language;
        [TextArea]
        public string Text;
        public AudioClip Voiceover;
    }

    public class CaptionsManager : Singleton<CaptionsManager>
    {
        [SerializeField] private CanvasGroup     _defaultCaptionsPanel;
        [SerializeField] private Text            _defaultCaptionsText;
        [SerializeField] private RectTransform _defaultAvatarPanel;
        [SerializeField] private Image         _defaultAvatarImage;
        public           Button                DefaultNextButton;

        /// <summary>
        /// The targets that every show and hide act on. Start sets them to the defaults, and every
        /// Hide restores the defaults.
        /// </summary>
        [HideInInspector] public CanvasGroup     CurrentCaptionsPanel;
        [HideInInspector] public Text            CurrentCaptionsText;
        [HideInInspector] public RectTransform CurrentAvatarPanel;
        [HideInInspector] public Image         CurrentAvatarImage;
        [HideInInspector] public Button          CurrentNextButton;

        public event System.Action PressedNextEvent;

        private void Start() { ResetCaptionsSourceToDefault (); }

        private void OnDestroy() { }

        /// <summary>
        /// Hides through the old targets first, so nothing stays visible on them, then adopts the
        /// new ones.
        /// </summary>
        public void SwitchCaptionsSource (CanvasGroup   captionsPanel, Text captionsText, RectTransform avatarPanel, Image avatarImage,
                                          Button nextButton)
        {
            if (PlatformManager.IsMobile) { return; }

            Hide();

            CurrentCaptionsPanel = captionsPanel;
            CurrentCaptionsText  = captionsText;
            CurrentAvatarPanel   = avatarPanel;
            CurrentAvatarImage   = avatarImage;
            CurrentNextButton    = nextButton;
        }

        public void ResetCaptionsSourceToDefault()
        {
            CurrentCaptionsPanel = _defaultCaptionsPanel;
            CurrentCaptionsText  = _defaultCaptionsText;
            CurrentAvatarPanel   = _defaultAvatarPanel;
            CurrentAvatarImage   = _defaultAvatarImage;
            CurrentNextButton    = DefaultNextButton;
        }

        public void ChangeCaptions (List<Caption> localizedCaptions, Character character)
        {
            // The first caption matching the current language is used; if none matches, the
            // captions are hidden.
            string currentCaption = localizedCaptions.FirstOrDefault (c => c.Language == Singleton<LocalizationManager>.Instance.CurrentLanguage)?.Text;
            ChangeCaptions (currentCaption, character);
        }

        public void ChangeCaptions (string captions, Character character)
        {
            CurrentCaptionsText.text = captions;

            if (string.IsNullOrEmpty (captions))
            {
                // When the panel is active in the hierarchy, the hide waits one frame. A caption
                // set in that frame reaches Show, whose StopAllCoroutines cancels the hide.
                // Otherwise it hides at once.
                if (CurrentCaptionsPanel.gameObject.activeInHierarchy) { StartCoroutine (DelayedHide()); }
                else { Hide(); }
            }
            else { Show (character); }
        }

        private void Show (Character character)
        {
            // Cancels any pending DelayedHide, so the new caption is not wiped a frame later.
            StopAllCoroutines();

            if (CurrentCaptionsPanel != null) { CurrentCaptionsPanel.alpha = 1; }

            // The avatar panel is shown only for a character that has an avatar sprite.
            if (CurrentAvatarPanel != null) { CurrentAvatarPanel.gameObject.SetActive (character != null && character.Avatar != null); }

            if (character != null && character.Avatar != null && CurrentAvatarImage != null) { CurrentAvatarImage.sprite = character.Avatar; }
        }

        private IEnumerator DelayedHide()
        {
            // Yielding a plain value such as 1 makes Unity resume the coroutine on the next frame.
            yield return 1;
            Hide();
        }

        private void Hide()
        {
            if (CurrentCaptionsPanel != null) { CurrentCaptionsPanel.alpha = 0; }

            if (CurrentCaptionsText != null) { CurrentCaptionsText.text = string.Empty; }

            if (CurrentAvatarPanel != null) { CurrentAvatarPanel.gameObject.SetActive (false); }

            if (CurrentAvatarImage != null) { CurrentAvatarImage.sprite = null; }

            // After clearing, the targets revert to the defaults, so the next caption goes to the
            // default panel unless the source is switched again.
            ResetCaptionsSourceToDefault();
        }

        /// <summary>
        /// Empty text with no character, so it takes the hide path.
        /// </summary>
        public void ClearCaptions() { ChangeCaptions (string.Empty, null); }

        public void ToggleNextButton (bool state)
        {
            if (CurrentNextButton != null) { CurrentNextButton.gameObject.SetActive (state); }

            // Showing the button cancels a pending delayed hide and makes the panel opaque. Hiding
            // the button leaves the panel as it is.
            if (state)
            {
                StopAllCoroutines();
                CurrentCaptionsPanel.alpha = 1;
            }
        }

        public void OnNextButtonPressed()
        {
            PressedNextEvent?.Invoke();
            // The hide is started after listeners have run, so it still fires a frame later even
            // if a listener set a new caption. Only a later Show or ToggleNextButton(true) cancels
            // it.
            StartCoroutine (DelayedHide());
        }
    }
}
