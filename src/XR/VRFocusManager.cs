/*
 * Keeps one arrow over the current focus item, moving it every frame to the item's position plus
 * the offset; highlighting another item replaces the current one, and unhighlighting clears it and
 * hides the arrow.
 */
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.XR
{
    /// <summary>
    /// Points the focus arrow at one item at a time, held above it while it moves.
    /// </summary>
    public class VRFocusManager : Singleton<VRFocusManager>
    {
        [SerializeField] private GameObject _focusArrow;
        [SerializeField] private Vector3 _arrowOffset = new Vector3(0.0f, 0.2f, 0.0f);

        private Transform _currentFocusItem;

        public void HighlightFocusItem(Transform item)
        {
            _currentFocusItem = item;
            _focusArrow.SetActive(true);
            // Places the arrow at once, so it is in the right spot before it is next drawn even if
            // this manager's Update has already run this frame.
            FollowCurrentFocusItem();
        }

        public void UnhighlightCurrentFocusItem()
        {
            _currentFocusItem = null;
            _focusArrow.SetActive(false);
        }

        private void Update()
        {
            FollowCurrentFocusItem();
        }

        private void FollowCurrentFocusItem()
        {
            if (_currentFocusItem != null)
            {
                _focusArrow.transform.position = _currentFocusItem.position + _arrowOffset;
            }
        }
    }
}
