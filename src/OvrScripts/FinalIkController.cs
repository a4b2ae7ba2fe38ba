/*
 * An empty MonoBehaviour with no fields and no behaviour.
 */
using UnityEngine;

namespace WelmeLin.OvrScripts
{
    public class FinalIkController : MonoBehaviour
    {
    }
}
