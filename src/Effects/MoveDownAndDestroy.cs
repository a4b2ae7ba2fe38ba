/*
 * Moves the object down along its local axis at speed units per second and destroys it timeToDie
 * seconds after Start.
 */
using UnityEngine;

namespace WelmeLin.Effects
{
    public class MoveDownAndDestroy : MonoBehaviour
    {
        public float timeToDie;
        public float speed;

        void Start()
        {
            Invoke("Die", timeToDie);
        }

        void Update()
        {
            transform.Translate(Vector3.down * speed * Time.deltaTime);
        }

        void Die()
        {
            Destroy(gameObject);
        }
    }
}
