/*
 * Base for platform-specific button components: Awake caches an optional hover effect, and
 * CanPress reads and writes the owning InteractiveButtonProxy's flag, so Proxy must be set first.
 */
using UnityEngine;
using UnityEngine.Events;
using WelmeLin.Tweening;
using WelmeLin.Utils;

namespace WelmeLin.InteractiveObjects
{
    public abstract class InteractiveButtonEquivalent : MonoBehaviour
    {
        protected InteractiveObjectHoverEffect _interactiveObjectHoverEffect;

        public InteractiveButtonProxy Proxy { get; set; }
        public bool CanPress { get => Proxy.CanPress; set => Proxy.CanPress = value; }

        private UnityEvent OnPress { get; set; }

        protected virtual void Awake()
        {
            _interactiveObjectHoverEffect = GetComponent<InteractiveObjectHoverEffect>();
        }
    }
}
