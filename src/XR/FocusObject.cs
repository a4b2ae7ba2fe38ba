using UnityEngine;

namespace WelmeLin.XR
{
    /// <summary>
    /// An object that can be drawn to the player's attention: focusing shows its highlight.
    /// </summary>
    public class FocusObject : MonoBehaviour
    {
        [SerializeField] private GameObject _highlight;

        public void Focus()
        {
            _highlight.SetActive(true);
        }

        public void UnFocus()
        {
            _highlight.SetActive(false);
        }
    }
}
