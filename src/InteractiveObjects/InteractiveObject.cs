/*
 * Base for objects that can be picked up and snapped onto InteractiveAnchors. The name, selection
 * settings and anchor list live on an InteractiveObjectProxy, so Proxy must be set before those
 * members are used. While the object is selected and not anchored, Update hovers the nearest free
 * anchor in range and unhovers the previous one. OnAnchor records the anchor, lets it react,
 * raises OnAnchoredEvent and then tweens the object onto it, reparenting it if the anchor asks.
 * OnUnAnchor only clears state and notifies the anchor and subscribers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WelmeLin.Utils;
using WelmeLin.Tweening;
using DG.Tweening;
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
    public abstract class InteractiveObject : MonoBehaviour
    {
        public InteractiveObjectProxy Proxy { get; set; }
        public string Name { get => Proxy.Name; set => Proxy.Name = value; }
        public bool CanSelect { get => Proxy.CanSelect; set => Proxy.CanSelect = value; }
        public virtual float SelectionRange { get => Proxy.SelectionRange; set => Proxy.SelectionRange = value; }
        public virtual Transform CustomOverrideTarget { get => Proxy.CustomOverrideTarget; set => Proxy.CustomOverrideTarget = value; }

        public List<InteractiveAnchor> AnchorTargets => Proxy.AnchorTargets;
        public InteractiveAnchor CurrentAnchor { get; set; }
        public InteractiveAnchor CurrentlyHoveredAnchor { get; set; }
        public bool IsHovered { get; set; }
        public bool IsSelected { get; set; }
        public bool IsAnchored { get; set; }

        protected InteractiveObjectHoverEffect _interactiveObjectHoverEffect;

        protected Transform _originalParent;

        /// <summary>
        /// Reused buffer filled by GetAvailableAnchorsWithinReach, so any list it returned changes
        /// on the next call.
        /// </summary>
        protected List<InteractiveAnchor> _availableAnchorTargets = new List<InteractiveAnchor>();

        #region Events

        public event Action OnSelectedEvent;
        public event Action OnDeselectedEvent;
        public event Action<InteractiveAnchor> OnAnchoredEvent;
        public event Action<InteractiveAnchor> OnUnAnchoredEvent;
        #endregion

        #region Monobehaviours

        protected virtual void Update()
        {
            if (IsSelected && !IsAnchored)
            {
                HoverClosestAnchor();
            }
        }

        #endregion

        protected void HoverClosestAnchor()
        {
            if (!AnchorTargets.Any())
                return;

            // Null when no anchor passes the reach filter; ties keep list order because OrderBy is
            // stable.
            InteractiveAnchor closestValidAnchor = GetAvailableAnchorsWithinReach().OrderBy(t => Vector3.Distance(transform.position, t.transform.position)).FirstOrDefault();

            // Drops the old hover when a different anchor is nearer or none is left in reach,
            // before hovering the new one.
            if (CurrentlyHoveredAnchor != null && CurrentlyHoveredAnchor != closestValidAnchor)
            {
                UnHoverCurrentAnchor();
            }

            // This can be null here, so carefully handle appropriately
            if (closestValidAnchor != null)
            {
                HoverAnchor(closestValidAnchor);
            }
        }

        /// <summary>
        /// Physical anchors are left as they are; only the others are shown or hidden.
        /// </summary>
        public virtual void ToggleAnchors(bool state)
        {
            foreach (InteractiveAnchor anchor in AnchorTargets)
            {
                if (!anchor.IsPhysicalAnchor)
                {
                    anchor.gameObject.SetActive(state);
                } 
            }
        }

        #region Hover

        protected virtual void HoverAnchor(InteractiveAnchor anchor)
        {
            // Re-hovering the same anchor each frame does nothing, so the anchor's Hover fires
            // only once.
            if (CurrentlyHoveredAnchor == anchor)
            {
                return;
            }

            CurrentlyHoveredAnchor = anchor;
            anchor.Hover(this);
        }

        protected virtual void UnHoverCurrentAnchor()
        {
            CurrentlyHoveredAnchor.UnHover(this);
            CurrentlyHoveredAnchor = null;
        }

        #endregion

        public virtual void OnAnchor(InteractiveAnchor anchor)
        {
            CurrentAnchor = anchor;
            IsAnchored = true;

            // The anchor reacts first, which may hide its GameObject; the object's own event
            // follows, and only then does the move tween start.
            anchor.Anchor(this);
            ThrowOnAnchoredEvent(anchor);

            ParentToAnchor(anchor);
        }

        /// <summary>
        /// Leaves position and parent as they are; no tween runs.
        /// </summary>
        public void OnUnAnchor(InteractiveAnchor anchor)
        {
            CurrentAnchor = null;
            IsAnchored = false;

            anchor.UnAnchor(this);
            ThrowOnUnAnchoredEvent(anchor);
        }

        protected void SaveOriginalParent()
        {
            _originalParent = transform.parent;
        }

        protected void RestoreOriginalParent()
        {
            // Cancels this object's tweens through TweenManager, then reparents to the parent
            // saved by SaveOriginalParent. If no parent was saved, the parent is null and the
            // object goes to the scene root.
            Singleton<TweenManager>.Instance.CancelTweensOnGameObject(gameObject, true);
            Singleton<ParentManager>.Instance.SetParent(transform, _originalParent, true);
        }

        /// <summary>
        /// Makes the same choice as HoverClosestAnchor without changing any hover state; returns
        /// null when no anchor is both free and in reach.
        /// </summary>
        public InteractiveAnchor ClosestValidAnchor()
        {
            if (!AnchorTargets.Any())
                return null;

            return GetAvailableAnchorsWithinReach()
                .OrderBy(t => Vector3.Distance(transform.position, t.transform.position))
                .FirstOrDefault();
        }

        protected List<InteractiveAnchor> GetAvailableAnchorsWithinReach()
        {
            _availableAnchorTargets.Clear();

            foreach (InteractiveAnchor anchor in AnchorTargets)
            {
                float distance = Vector3.Distance(transform.position, anchor.transform.position);
                // Each anchor uses its own range: with AnchorRange 0.5, an anchor 0.4 away
                // qualifies and one 0.6 away does not.
                bool isWithinRange = distance <= anchor.AnchorRange;

                // Anchors that are inactive, have CanAnchor off or already hold an object are
                // skipped.
                if (anchor.gameObject.activeInHierarchy && anchor.CanAnchor && isWithinRange && !anchor.HasAnchoredObject)
                {
                    _availableAnchorTargets.Add(anchor);
                }
            }

            return _availableAnchorTargets;
        }

        public void ParentToAnchor(InteractiveAnchor anchor)
        {
            // Without parenting, the object first returns to its saved original parent and then
            // tweens to the anchor.
            if (!anchor.ParentObjectToAnchor)
            {
                RestoreOriginalParent();
            }

            MoveToAnchor(anchor);   
        }

        protected void MoveToAnchor(InteractiveAnchor anchor)
        {
            // Both tweens use the anchor's AnchorSnapSpeed and an OutExpo ease, and rotation is
            // tweened in either case.
            Vector3 destination = anchor.transform.position;
            Vector3 globalDestinationRotation = anchor.transform.eulerAngles;

            if (anchor.ParentObjectToAnchor)
            {
                Singleton<TweenManager>.Instance.MoveToThenReparent
                    (
                        gameObject,
                        anchor.transform,
                        destination,
                        anchor.AnchorSnapSpeed,
                        0f,
                        Ease.OutExpo
                    );
            }
            else
            {
                Singleton<TweenManager>.Instance.MoveTo
                    (
                        gameObject,
                        destination,
                        anchor.AnchorSnapSpeed,
                        0f,
                        Ease.OutExpo
                    );
            }
            

            Singleton<TweenManager>.Instance.RotateTo
                (
                    gameObject,
                    globalDestinationRotation,
                    anchor.AnchorSnapSpeed,
                    0f,
                    Ease.OutExpo
                );
        }

        /// <summary>
        /// Subclasses must implement this; the base class never calls it.
        /// </summary>
        public abstract void ForceDeselect();

        #region Events

        /// <summary>
        /// Public, so subclasses and other code can raise the events; each one checks for
        /// subscribers first.
        /// </summary>
        public void ThrowOnSelectedEvent()
        {
            if (OnSelectedEvent != null)
            {
                OnSelectedEvent();
            }
        }

        public void ThrowOnDeselectedEvent()
        {
            if (OnDeselectedEvent != null)
            {
                OnDeselectedEvent();
            }
        }

        public void ThrowOnAnchoredEvent(InteractiveAnchor anchor)
        {
            if (OnAnchoredEvent != null)
            {
                OnAnchoredEvent(anchor);
            }
        }

        public void ThrowOnUnAnchoredEvent(InteractiveAnchor anchor)
        {
            if (OnUnAnchoredEvent != null)
            {
                OnUnAnchoredEvent(anchor);
            }
        }

        #endregion

        /// <summary>
        /// Does nothing here; overriding is the only way to give it behaviour.
        /// </summary>
        public virtual void OnCanSelectChanged(bool newStateCanSelect)
        {
            
        }
    }
}
