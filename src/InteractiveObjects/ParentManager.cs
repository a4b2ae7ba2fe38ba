/*
 * Singleton wrapper that reparents a transform with Transform.SetParent, passing
 * worldPositionStays through.
 */
using UnityEngine;
using WelmeLin.Utils;

namespace WelmeLin.InteractiveObjects
{
    public class ParentManager : Singleton<ParentManager>
    {
        public void SetParent(Transform transform, Transform newParent, bool worldPositionStays)
        {
            transform.SetParent(newParent, worldPositionStays);
        }
    }
}
