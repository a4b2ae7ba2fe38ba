/*
 * Stands in the scene for an interactable object. On mobile it adds the touchscreen
 * InteractiveObject component that does the dragging, then relays that component's select,
 * deselect and anchor callbacks as its own events, passing itself. It registers with the
 * InteractionsManager while it exists. It supplies the drag goal position and rotation from the
 * first anchor target or a DragObject's end point, and while selected it draws thin lines from
 * itself to each anchor target. Enabling and disabling the proxy enables or disables the created
 * component, with an optional delay on enable.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelmeLin.FirstAid;
using WelmeLin.Platforms;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
    /// <summary>
    /// Provides information about an 'interactable' object along with what platform specific type of 
    /// interaction object should be instantiated and on what conditions.
    /// </summary>
    public class InteractiveObjectProxy : MonoBehaviour
    {
        [SerializeField] private bool _autoSelectOnHover;
        [SerializeField] private Transform _customOverrideTarget;
        [SerializeField] private AudioClip _audioClip;
        [SerializeField] private AudioSource _audioSource;
        [SerializeField] private float _enableDelay = 0.5f;

        /// <summary>
        /// Copied into the touchscreen component's DragHeightOffset when that component is created.
        /// Changes made here after Awake do not reach it.
        /// </summary>
        [SerializeField] protected float _dragHeightOffset = 0.2f;

        private DragObject _dragObject;

        private bool _canSelect;
        /// <summary>
        /// The setter forwards to InteractiveObject.OnCanSelectChanged, so assign it only once
        /// InteractiveObject exists (on mobile, after Awake).
        /// </summary>
        public bool CanSelect
        {
            get => _canSelect;
            set
            {
                _canSelect = value;
                InteractiveObject.OnCanSelectChanged(value);
            }
        }

        public string Name;
        public float SelectionRange = .3f;
        public List<InteractiveAnchor> AnchorTargets = new List<InteractiveAnchor>();

        private List<GameObject> _lineRenderers = new List<GameObject>();

        public event Action<InteractiveObjectProxy> OnHoveredEvent;
        public event Action<InteractiveObjectProxy> OnUnhoveredEvent;
        public event Action<InteractiveObjectProxy> OnSelectedEvent;
        public event Action<InteractiveObjectProxy> OnDeselectedEvent;
        public event Action<InteractiveObjectProxy> OnAnchoredEvent;

        public bool AutoSelectOnHover => _autoSelectOnHover;
        public Transform CustomOverrideTarget
        {
            get => _customOverrideTarget;
            set => _customOverrideTarget = value;
        }
        public InteractiveAnchor CurrentAnchor { get; set; }

        /// <summary>
        /// The touchscreen component reads this both to orient its drag plane and as the point that
        /// rotation progress is measured against. It uses the first anchor target, then the
        /// DragObject end point, then the world origin.
        /// </summary>
        public Vector3 DragTargetPosition
        {
            get
            {
                if (AnchorTargets.Count > 0)
                    return AnchorTargets[0].transform.position;
                if (_dragObject != null)
                    return _dragObject.EndPos.position;

                return Vector3.zero;
            }
        }

        /// <summary>
        /// Falls back in the same order as DragTargetPosition; with neither present it returns the
        /// identity rotation.
        /// </summary>
        public Quaternion DragTargetRotation
        {
            get
            {
                if (AnchorTargets.Count > 0)
                    return AnchorTargets[0].transform.rotation;
                if (_dragObject != null)
                    return _dragObject.EndPos.rotation;

                return Quaternion.identity;
            }
        }

        public InteractiveObject InteractiveObject { get; set; }
        public InteractiveObjectTouchscreen InstantiatedInteractiveObjectTouchscreen { get; set; } = null;

        #region Unity Events

        /// <summary>
        /// ReplaceProxy runs here, and Unity calls Awake before this object's first OnEnable, so
        /// OnEnable already finds the created component. If no InteractionsManager exists yet, the
        /// proxy is simply not registered.
        /// </summary>
        private void Awake()
        {
            if (InteractionsManager.Instance != null)
                InteractionsManager.Instance.RegisterInteractiveObjectProxy(this);
            
            _dragObject = GetComponent<DragObject>();
            ReplaceProxy();
        }

        private void OnDestroy()
        {
            if (InteractionsManager.Instance != null) 
                InteractionsManager.Instance.DeregisterInteractiveObjectProxy(this);
        }

        public void OnEnable()
        {
            // On platforms where no component was created, enabling the proxy does nothing.
            if (InteractiveObject == null)
                return;

            // Only an exact zero enables the component at once. Any other value waits that many
            // seconds in a coroutine first.
            if (_enableDelay == 0)
                InteractiveObject.enabled = true;
            else
                StartCoroutine(EnabledDelay());
        }

        private IEnumerator EnabledDelay()
        {
            yield return new WaitForSeconds(_enableDelay);
            InteractiveObject.enabled = true;
        }

        public void OnDisable()
        {
            if (InteractiveObject != null)
                InteractiveObject.enabled = false;

            ToggleTargetLines(false);
        }
        #endregion //Unity Events

        #region Interactive Object Instantiation
        private void ReplaceProxy()
        {
            if (PlatformManager.IsVr)
            {
            }
            else if (PlatformManager.IsMobile)
            {
                InteractiveObject = InstantiateTouchscreen();
            }
        }

        /// <summary>
        /// AddComponent runs the new component's Awake immediately, so it has already found its
        /// collider and hover effect before Proxy and DragHeightOffset are assigned below.
        /// </summary>
        private InteractiveObject InstantiateTouchscreen()
        {
            InteractiveObjectTouchscreen newInteractiveObject = gameObject.AddComponent<InteractiveObjectTouchscreen>();
            newInteractiveObject.Proxy = this;
            InstantiatedInteractiveObjectTouchscreen = newInteractiveObject;
            InstantiatedInteractiveObjectTouchscreen.DragHeightOffset = _dragHeightOffset;

            // The component lives on the same GameObject as the proxy. These subscriptions turn
            // its callbacks into the proxy's events.
            newInteractiveObject.OnSelectedEvent += OnSelected;
            newInteractiveObject.OnDeselectedEvent += OnDeselected;
            newInteractiveObject.OnAnchoredEvent += OnAnchored;

            return newInteractiveObject;
        }
        #endregion //Interactive Object Instantiation

        #region Hover
        public void ThrowOnHoveredEvent()
        {
            OnHoveredEvent?.Invoke(this);
        }

        /// <summary>
        /// Target lines are also removed on unhover, so no lines remain when the pointer leaves.
        /// </summary>
        public void ThrowOnUnhoveredEvent()
        {
            OnUnhoveredEvent?.Invoke(this);

            ToggleTargetLines(false);
        }
        #endregion //Hover

        /// <summary>
        /// Raises unhover before select, so listeners drop the hover state before reacting to the
        /// selection. Then one line is drawn to each anchor target.
        /// </summary>
        private void OnSelected()
        {
            OnUnhoveredEvent?.Invoke(this);
            OnSelectedEvent?.Invoke(this);

            ToggleTargetLines(true);
        }

        private void OnDeselected()
        {
            OnDeselectedEvent?.Invoke(this);
            ToggleTargetLines(false);
        }

        #region Target lines

        /// <summary>
        /// Passing true adds one line per anchor target on each call, without removing lines made
        /// earlier. Passing false destroys every tracked line object and empties the list.
        /// </summary>
        public void ToggleTargetLines(bool state)
        {
            if (state)
            {
                foreach (InteractiveAnchor target in AnchorTargets)
                {
                    CreateLine(transform, target.transform);
                }
            }
            else if (!state)
            {
                for (int i = _lineRenderers.Count - 1; i >= 0; i--)
                {
                    Destroy(_lineRenderers[i]);
                }
                _lineRenderers.Clear();
            }
            
        }

        /// <summary>
        /// Each line is a new root GameObject, 0.003 wide and white, drawn with the named shader.
        /// It is tracked in _lineRenderers so ToggleTargetLines(false) can destroy it.
        /// </summary>
        public void CreateLine(Transform source, Transform target)
        {
            GameObject newLine = new GameObject("Line");
            FollowingLineRenderer followingLineRenderer = newLine.AddComponent<FollowingLineRenderer>();
            followingLineRenderer.Setup(source, target, 0.003f, Color.white, "WelmeLin/OnTop");
            _lineRenderers.Add(newLine);
        }
        #endregion //Target lines

        #region Anchoring
        private void OnAnchored(InteractiveAnchor anchor)
        {
            // Audio plays only when both a clip and a source are assigned.
            if (_audioClip != null && _audioSource != null)
            {
                _audioSource.clip = _audioClip;
                _audioSource.Play();
            }

            // The anchor is stored before the event is raised, so listeners can read
            // CurrentAnchor.
            CurrentAnchor = anchor;
            OnAnchoredEvent?.Invoke(this);
        }
        #endregion
    }
}
