/*
 * Base for draggable objects that show a guide line and an optional target hologram while
 * selected. Start launches the subclass's DelayedStart coroutine, which must assign Proxy and
 * subscribe the three handlers; OnDestroy removes them again when Proxy was set. Selecting shows
 * the hologram and draws a line; deselecting puts the object back at the line's start and hides
 * the hologram and lines.
 */
using System.Collections;

using UnityEngine;

using WelmeLin.InteractiveObjects;

namespace WelmeLin.FirstAid
{
    public abstract class DragObject : MonoBehaviour
    {
        [HideInInspector]
        public InteractiveObjectProxy   Proxy;
        
        [SerializeField]
        protected GameObject            _targetHologram;
        [SerializeField]
        protected Transform             _customLineStart;
        [SerializeField]
        protected Transform             _customLineEnd;
        [SerializeField]
        protected Transform             _effector;
        [SerializeField]
        protected Transform             _endPos;


        /// <summary>
        /// The line end that OnSelected uses: the custom end when assigned, otherwise _endPos.
        /// </summary>
        public Transform EndPos
        {
            get 
            { 
                if (_customLineEnd != null) return _customLineEnd; 
                return _endPos;
            }
        }
       
        protected virtual void Start()
        {
            StartCoroutine(DelayedStart());
        }

        protected virtual void OnDestroy()
        {
            if (Proxy != null)
            {
                Proxy.OnUnhoveredEvent -= OnUnhovered;
                Proxy.OnSelectedEvent -= OnSelected;
                Proxy.OnDeselectedEvent -= OnDeselected;
            }
        }        
        
        public virtual void OnUnhovered(InteractiveObjectProxy proxy)
        {
            proxy.ToggleTargetLines(false);
        }

        public virtual void OnSelected(InteractiveObjectProxy proxy)
        {
            ToggleTargetHologram(true);

            // Each end of the line takes its custom transform when one is assigned, falling back
            // to _effector for the start and _endPos for the end. The four branches cover every
            // combination, so with only _customLineEnd set the line runs from _effector to that
            // custom end.
            if(_customLineStart != null && _customLineEnd != null)
            {
                proxy.CreateLine(_customLineStart, _customLineEnd);
            }
            else if(_customLineStart == null && _customLineEnd == null)
            {
                proxy.CreateLine(_effector, _endPos);
            }
            else if(_customLineStart != null && _customLineEnd == null)
            {
                proxy.CreateLine(_customLineStart, _endPos);
            }
            else if (_customLineStart == null && _customLineEnd != null)
            {
                proxy.CreateLine(_effector, _customLineEnd);
            }
        }

        public virtual void OnDeselected(InteractiveObjectProxy proxy)
        {
            proxy.InteractiveObject.ForceDeselect();
            MoveBackToEffector();
            ToggleTargetHologram(false);
            proxy.ToggleTargetLines(false);
        }

        protected virtual void MoveBackToEffector()
        {
            // Uses the same start point that OnSelected chose for the line.
            if (_customLineStart == null)
            {
                transform.position = _effector.position;
            }
            else
            {
                transform.position = _customLineStart.position;
            }
        }
        
        private void ToggleTargetHologram(bool state)
        {
            if (_targetHologram != null)
            {
                _targetHologram.SetActive(state);
            }
        }

        protected abstract IEnumerator DelayedStart();
    }
}
