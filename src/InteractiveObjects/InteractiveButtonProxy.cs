/*
 * Stands for a pressable button and, at Start, chooses how it is pressed on the current platform.
 * On VR this component is used alone; on mobile an InteractiveButtonTouchscreen is added that
 * shares the OnPress UnityEvent and reports press start and end back here. Those callbacks play
 * the click clip, recolour the button art for UI buttons and re-raise the events. Enabling and
 * disabling this component enables and disables the added equivalent, with an optional delay on
 * enable.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using WelmeLin.Platforms;

namespace WelmeLin.InteractiveObjects
{
    public class InteractiveButtonProxy : MonoBehaviour
    {
        public event Action OnPressStartedEvent;
        public event Action OnPressEndedEvent;
        [SerializeField] private AudioClip _audioClip;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private Image buttonArt;
        public Color pressColor;
        public Color unpressedColor;

        public UnityEvent OnPress;

        private InteractiveButtonEquivalent _instantiatedButtonEquivalent;
        [SerializeField] private InteractionType _interactionType;
        public bool IsUIButton;

        public bool CanPress = true;

        [SerializeField] private float _enableDelay = 0.5f;

        private void Start()
        {
            ReplaceProxy();
        }
        
        public void OnEnable()
        {
            // On the first enable, Start has not yet run, so no equivalent exists and there is
            // nothing to switch.
            if (_instantiatedButtonEquivalent == null)
            {
                return;
            }
            
            if (_enableDelay == 0)
            {
                _instantiatedButtonEquivalent.enabled = true;
            }
            else
            {
                // With the default 0.5, the equivalent becomes pressable half a second after this
                // component is re-enabled.
                StartCoroutine(EnabledDelay());
            }
        }

        private IEnumerator EnabledDelay()
        {
            yield return new WaitForSeconds(_enableDelay);
            _instantiatedButtonEquivalent.enabled = true;
        }

        public void OnDisable()
        {
            if (_instantiatedButtonEquivalent != null)
            {
                _instantiatedButtonEquivalent.enabled = false;
            }
        }

        private void ReplaceProxy()
        {
            // On platforms that are neither VR nor mobile no equivalent is created, so the enable
            // and disable handlers then do nothing.
            if (PlatformManager.IsVr)
            {
                // Do nothing since the proxy script is perfect for VR
            }
            else if (PlatformManager.IsMobile)
            {
                _instantiatedButtonEquivalent = InstantiateMobileEquivalent();
            }
        }

        private InteractiveButtonEquivalent InstantiateMobileEquivalent()
        {
            var touchscreenEquivalent = gameObject.AddComponent<InteractiveButtonTouchscreen>();

            // The same UnityEvent instance is shared, so listeners added to OnPress later are also
            // invoked by touch presses.
            touchscreenEquivalent.OnPress = OnPress;
            touchscreenEquivalent.OnPressStartedEvent += OnEquivalentPressStarted;
            touchscreenEquivalent.OnPressEndedEvent += OnEquivalentPressEnded;
            // AddComponent has already run the equivalent's Awake before Proxy is assigned here.
            touchscreenEquivalent.Proxy = this;

            return touchscreenEquivalent;
        }

        private void OnEquivalentPressStarted()
        {
            if (_audioClip != null && _audioSource != null)
            {
                _audioSource.clip = _audioClip;
                _audioSource.Play();
            }

            // buttonArt must be assigned whenever IsUIButton is set.
            if (IsUIButton)
            {
                buttonArt.color = pressColor;
            }

            if (OnPressStartedEvent != null)
            {
                OnPressStartedEvent();
            }
        }

        private void OnEquivalentPressEnded()
        {
            if (IsUIButton)
            {
                buttonArt.color = unpressedColor;
            }

            if (OnPressEndedEvent != null)
            {
                OnPressEndedEvent();
            }
        }
    }
}
