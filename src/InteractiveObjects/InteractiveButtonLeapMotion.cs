/*
 * Button equivalent that adds nothing beyond the base class's Awake.
 */
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
    public class InteractiveButtonLeapMotion : InteractiveButtonEquivalent
    {
    }
}
