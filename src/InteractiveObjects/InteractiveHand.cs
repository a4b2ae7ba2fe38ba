/*
 * Declares a component with no fields or methods of its own.
 */
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
    public class InteractiveHand : MonoBehaviour
    {   
    }
}
