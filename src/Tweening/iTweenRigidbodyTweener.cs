/*
 * Writes supplied positions and Euler-angle rotations straight to the Rigidbody on this
 * GameObject, which is looked up once in Awake.
 */
using UnityEngine;

namespace WelmeLin.Tweening
{
    public class iTweenRigidbodyTweener : MonoBehaviour
    {
        private Rigidbody _rigidBody;
        
        private void Awake()
        {
            _rigidBody = GetComponent<Rigidbody>();
        }

        public void TweenPosition(Vector3 value)
        {
            _rigidBody.position = value;
        }

        public void TweenRotation(Vector3 value)
        {
            // Euler angles in degrees become a quaternion before assignment.
            _rigidBody.rotation = Quaternion.Euler(value);
        }
    }
}
