/*
 * Exposes whether a pointer is held down on this UI element. It is set on pointer down and cleared
 * on pointer up, enable and disable.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    public class TouchscreenButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        public bool IsPressed { get; set; }

        private void OnEnable() { IsPressed = false; }

        private void OnDisable() { IsPressed = false; }

        public void OnPointerDown (PointerEventData eventData) { IsPressed = true; }

        public void OnPointerUp (PointerEventData eventData) { IsPressed = false; }
    }
}
