/*
 * Marks a spot that an InteractiveObject can snap into. An anchor accepts one hovering object at a
 * time and, while it holds an anchored object, ignores hover changes until UnAnchor clears it.
 * Anchor and UnAnchor notify the optional InteractiveAnchorHoverEffect on the same GameObject and
 * raise the matching event. When _turnOffGameObjectWhenAnchored is set, they also hide or show
 * this GameObject. InteractiveObject reads the range, snap speed and parenting flag when it
 * chooses an anchor and moves to it.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
    public class InteractiveAnchor : MonoBehaviour
    {
        public InteractiveObject CurrentlyHoveringObject { get; set; }
        public InteractiveObject CurrentlyAnchoredObject { get; set; }

        public bool CanAnchor = true;
        public bool IsHovered { get; set; }
        public bool HasAnchoredObject => CurrentlyAnchoredObject != null;

        public bool CanUnAnchor = false;
        public float AnchorRange = 0.5f;
        public AnimationCurve AnchorSnapCurve;
        public float AnchorSnapSpeed = 0.5f;

        [SerializeField] private bool _turnOffGameObjectWhenAnchored = true;

        public bool IsPhysicalAnchor = false;
        public bool ParentObjectToAnchor = false;

        private InteractiveAnchorHoverEffect _interactiveAnchorHoverEffect;

        // Bloop objects to turn off when we switch
        public List<GameObject> bloopsToTurnOff = new List<GameObject>();

        public event Action<InteractiveObject> OnObjectAnchoredEvent;
        public event Action<InteractiveObject> OnObjectUnAnchoredEvent;

        private void Awake()
        {
            _interactiveAnchorHoverEffect = GetComponent<InteractiveAnchorHoverEffect>();

            // Setup stops with an exception naming the GameObject when no snap curve is assigned.
            if (AnchorSnapCurve == null )
            {
                throw new Exception("No animation curve set for " + gameObject.name);
            }
        }

        public void Hover(InteractiveObject interactiveObject)
        {
            if (HasAnchoredObject)
            {
                return;
            }

            // A second hovering object is ignored while one is recorded.
            if (IsHovered)
            {
                return;
            }

            CurrentlyHoveringObject = interactiveObject;
            IsHovered = true;

            if (_interactiveAnchorHoverEffect != null)
            {
                _interactiveAnchorHoverEffect.OnHover();
            }
        }

        public void UnHover(InteractiveObject interactiveObject)
        {
            if (HasAnchoredObject)
            {
                return;
            }

            // UnHover clears the hover no matter which object calls it; the argument is never
            // compared with CurrentlyHoveringObject.
            if (!IsHovered)
            {
                return;
            }

            CurrentlyHoveringObject = null;
            IsHovered = false;

            if (_interactiveAnchorHoverEffect != null)
            {
                _interactiveAnchorHoverEffect.OnUnHover();
            }
        }

        /// <summary>
        /// Does not check CanAnchor or an existing anchored object; those conditions are filtered
        /// by GetAvailableAnchorsWithinReach in InteractiveObject.
        /// </summary>
        public void Anchor(InteractiveObject interactiveObject)
        {
            CurrentlyAnchoredObject = interactiveObject;

            if (_interactiveAnchorHoverEffect != null)
            {
                _interactiveAnchorHoverEffect.OnObjectAnchored();
            }

            if (OnObjectAnchoredEvent != null)
            {
                OnObjectAnchoredEvent(interactiveObject);
            }

            // Handlers run before the GameObject is hidden, and a hidden anchor then fails the
            // activeInHierarchy test when objects look for anchors.
            if (_turnOffGameObjectWhenAnchored)
            {
                gameObject.SetActive(false);

                // Do some disabling stuff
                if (bloopsToTurnOff.Count > 0)
                {
                    foreach(GameObject bloop in bloopsToTurnOff)
                    {
                        bloop.SetActive(false);
                    }
                }
            }
        }

        public void UnAnchor(InteractiveObject interactiveObject)
        {
            CurrentlyAnchoredObject = null;
            // Also clears the object's CurrentAnchor; the listed bloop objects are not switched
            // back on here.
            interactiveObject.CurrentAnchor = null;

            if (_interactiveAnchorHoverEffect != null)
            {
                _interactiveAnchorHoverEffect.OnObjectUnAnchored();
            }

            if (OnObjectUnAnchoredEvent != null)
            {
                OnObjectUnAnchoredEvent(interactiveObject);
            }

            if (_turnOffGameObjectWhenAnchored)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
