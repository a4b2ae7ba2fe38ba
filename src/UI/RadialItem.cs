/*
 * Holds inspector references for one radial menu entry: label, icon image, font-icon text, swipe
 * handler and button proxy. It also stores a local rotation that this class never sets.
 */
using WelmeLin.InteractiveObjects;
using WelmeLin.UI;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    public class RadialItem : MonoBehaviour
    {
        public Text                   Name;
        public Image                  Icon;
        public Text                   FontIcon;
        public RadialItemSwipe        Swipe;
        public InteractiveButtonProxy Button;

        [HideInInspector] public Vector3 OriginalLocalEulerAngles;
    }
}
