/*
 * Declares an empty MonoBehaviour with no fields or behaviour.
 */
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.UI
{
    public class RadialWorldSpaceMenu : MonoBehaviour
    {
        
    }
}
