/*
 * Completes when the watched proxy reports being anchored to one of the listed anchors. With auto
 * snap-back on, Begin records the object's pose. Each deselect or unhover then starts a fresh
 * timer, and if no select or hover stops it within _timeout seconds, the object is tweened back to
 * that pose. Complete stops the timer, removes every handler Begin added and hides each blip
 * object.
 */
using System.Collections;
using System.Collections.Generic;
using WelmeLin.InteractiveObjects;
using WelmeLin.Logs;
using WelmeLin.Tweening;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.Objectives
{
    /// <summary>
    /// Objective for detecting when an interactive object is moved to a certain anchor or proxy
    /// </summary>
    public class InteractiveObjectAnchoredObjective : Objective
    {
        [SerializeField] private InteractiveObjectProxy _interactiveObjectProxy;
        [SerializeField] private List<InteractiveAnchor> _possibleAnchors = new List<InteractiveAnchor>();
        /// <summary>
        /// Read separately by Begin and Complete, which add and remove the idle handlers; changing
        /// it in between leaves those handlers attached.
        /// </summary>
        [SerializeField] private bool _autoSnapBackIfIdle = true;
        /// <summary>
        /// Seconds of idleness before snap-back starts; e.g. the default 5 means a release followed
        /// by no touch for 5 s returns the object over 0.5 s.
        /// </summary>
        [SerializeField] private float _timeout = 5f;
        public List<GameObject> blips = new List<GameObject>();

        private IEnumerator _waitForTimeoutCoroutine;

        private Vector3 _originalPos;
        private Vector3 _originalEulerAngles;

        public override void Begin()
        {
            base.Begin();
            _interactiveObjectProxy.OnAnchoredEvent += CheckAnchor;
            if (_autoSnapBackIfIdle)
            {
                // The pose is captured once at Begin, so snap-back returns the object to where it
                // was when the objective started, not where it was last dropped.
                _originalPos = _interactiveObjectProxy.gameObject.transform.position;
                _originalEulerAngles = _interactiveObjectProxy.gameObject.transform.eulerAngles;
                _interactiveObjectProxy.OnDeselectedEvent += OnDeselectedOrUnhovered;
                _interactiveObjectProxy.OnUnhoveredEvent += OnDeselectedOrUnhovered;
                _interactiveObjectProxy.OnSelectedEvent += OnSelectedOrHovered;
                _interactiveObjectProxy.OnHoveredEvent += OnSelectedOrHovered;
            }
        }

        private void OnSelectedOrHovered(InteractiveObjectProxy proxy)
        {
            if (_waitForTimeoutCoroutine != null)
                StopCoroutine(_waitForTimeoutCoroutine);
        }

        private void OnDeselectedOrUnhovered(InteractiveObjectProxy proxy)
        {
            if (_waitForTimeoutCoroutine != null)
                StopCoroutine(_waitForTimeoutCoroutine);

            // Any running tween on the object, such as an earlier snap-back, is cancelled before
            // the new idle timer starts.
            TweenManager.Instance.CancelTweensOnGameObject(_interactiveObjectProxy.gameObject);
            
            _waitForTimeoutCoroutine = WaitForTimeout();
            StartCoroutine(_waitForTimeoutCoroutine);
        }
        
        private void CheckAnchor(InteractiveObjectProxy proxy)
        {
            // An object anchored to anything not in the list is ignored; with an empty list this
            // path never completes.
            if (_possibleAnchors.Contains(proxy.CurrentAnchor))
                Complete();
        }

        public override void Complete()
        {
            if (_waitForTimeoutCoroutine != null)
                StopCoroutine(_waitForTimeoutCoroutine);

            base.Complete();
            _interactiveObjectProxy.OnAnchoredEvent -= CheckAnchor;

            if (_autoSnapBackIfIdle)
            {
                _interactiveObjectProxy.OnDeselectedEvent -= OnDeselectedOrUnhovered;
                _interactiveObjectProxy.OnUnhoveredEvent -= OnDeselectedOrUnhovered;
                _interactiveObjectProxy.OnSelectedEvent -= OnSelectedOrHovered;
                _interactiveObjectProxy.OnHoveredEvent -= OnSelectedOrHovered;
            }
            if (blips.Count > 0)
            {
                foreach (GameObject blip in blips)
                {
                    blip.SetActive(false);
                }
            }
        }

        private IEnumerator WaitForTimeout()
        {
            yield return new WaitForSeconds(_timeout);
            
            SnapBack();
        }

        private void SnapBack()
        {
            LogManager.Log($"Left object idle for {_timeout} seconds, snapping object back");
            TweenManager.Instance.MoveTo(_interactiveObjectProxy.gameObject, _originalPos, 0.5f);
            TweenManager.Instance.RotateTo(_interactiveObjectProxy.gameObject, _originalEulerAngles, 0.5f);
        }
        
        public override void ForceComplete()
        {
            Complete();
        }

        public override void ForceCompleteInstant()
        {
            Complete();
        }
    }
}
