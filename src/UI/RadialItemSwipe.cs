/*
 * Turns a completed pointer drag into swipe events. OnBeginDrag records the start point and
 * disables a button proxy for the length of the drag. OnEndDrag records the end point, classifies
 * the drag, and re-enables the proxy. On each axis the drag must exceed a fraction of the screen
 * width or height to count, and one drag can raise both a horizontal and a vertical event.
 */
using System;
using WelmeLin.InteractiveObjects;
using WelmeLin.UI;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    public class RadialItemSwipe : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
    {
        [SerializeField] private InteractiveButtonProxy _buttonToDisable;

        private Vector2 _initialDragPos = Vector2.zero;
        private Vector2 _endDragPos     = Vector2.zero;

        [SerializeField] private float _percentageXScreenThreshold = 0.2f;
        [SerializeField] private float _percentageYScreenThreshold = 0.3f;
        
        public event System.Action OnSwipedLeft;
        public event System.Action OnSwipedRight;
        public event System.Action OnSwipedUp;
        public event System.Action OnSwipedDown;
        
        public void OnBeginDrag (PointerEventData eventData)
        {
            _buttonToDisable.enabled = false;
            _initialDragPos = eventData.position;
        }

        public void OnEndDrag (PointerEventData eventData)
        {
            _endDragPos = eventData.position;
            CalculateSwipe();
            _buttonToDisable.enabled = true;
        }

        private void CalculateSwipe()
        {
            var swipeVector = _endDragPos - _initialDragPos;
            
            // A drag toward positive x raises the left event, and one toward negative x raises the
            // right event. On a 1000-pixel-wide screen with threshold 0.2, |x| must exceed 200
            // pixels.
            if (swipeVector.x > 0 && MeetsXThresholdRequirements(swipeVector.x, _percentageXScreenThreshold) )
            {
                Left();
            }
            else if (swipeVector.x < 0 && MeetsXThresholdRequirements(swipeVector.x, _percentageXScreenThreshold) )
            {
                Right();
            }

            // Checked independently of x, so a diagonal drag past both thresholds fires two
            // events. On a 1000-pixel-high screen with 0.3, |y| must exceed 300.
            if (swipeVector.y > 0 && MeetsYThresholdRequirements(swipeVector.y, _percentageYScreenThreshold))
            {
                Up();
            }
            else if (swipeVector.y < 0 && MeetsYThresholdRequirements(swipeVector.y, _percentageYScreenThreshold))
            {
                Down();
            }
        }

        /// <summary>
        /// Left empty. Unity's event system sends begin- and end-drag events only to objects that
        /// also implement IDragHandler.
        /// </summary>
        public void OnDrag (PointerEventData eventData) { }

        /// <summary>
        /// Public, so the events can also be raised without a drag. Each one does nothing when no
        /// listener is attached.
        /// </summary>
        public void Left()
        {
            if(OnSwipedLeft != null)
                OnSwipedLeft();
        }

        public void Right()
        {
            if (OnSwipedRight != null)
                OnSwipedRight();
        }

        public void Up()
        {
            if (OnSwipedUp != null)
                OnSwipedUp();
        }

        public void Down()
        {
            if (OnSwipedDown != null)
                OnSwipedDown();
        }

        private bool MeetsXThresholdRequirements(float x, float threshold)
        {
            // Strict comparison, so a drag exactly at the threshold does not count.
            return Mathf.Abs(x) > Screen.width * threshold;
        }

        private bool MeetsYThresholdRequirements(float y, float threshold)
        {
            return Mathf.Abs(y) > Screen.height * threshold;
        }
    }
}
