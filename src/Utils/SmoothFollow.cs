using UnityEngine;

namespace WelmeLin.Utils
{
    /// <summary>
    /// Eases its object toward the target's world position plus the offset.
    /// </summary>
    public class SmoothFollow : MonoBehaviour
    {
        [SerializeField] private float _speed = 10.0f;

        public Transform Target;
        public Vector3 Offset;

        private void LateUpdate()
        {
            if (Target == null)
                return;

            transform.position = Vector3.Lerp(transform.position, Target.position + Offset, _speed * Time.deltaTime);
        }
    }
}
