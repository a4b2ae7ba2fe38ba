/*
 * Pulls the particles of the ParticleSystem on this object toward a target, and each frame it
 * places the emitter at the source. Nothing happens until both transforms are assigned.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace WelmeLin.Effects
{
    public class ParticleAttractor : MonoBehaviour
    {
        private ParticleSystem _particleSystem;
        private ParticleSystem.Particle[] _particles;

        public Transform Source;
        public Transform Target;

        [SerializeField]
        private float _speed = 10f;

        // Start is called before the first frame update
        void Start()
        {
            _particleSystem = GetComponent<ParticleSystem>();
        }

        // Update is called once per frame
        void Update()
        {
            if (Source == null || Target == null)
            {
                return;
            }

            transform.position = Source.position;

            // The array is resized to the live particle count every frame, so GetParticles and
            // SetParticles cover every particle.
            _particles = new ParticleSystem.Particle[_particleSystem.particleCount];
            _particleSystem.GetParticles(_particles);

            // Creates velocity toward target
            for (int i = 0; i < _particles.Length; i++)
            {
                // Speed grows with both particle age and distance to the target: a particle aged
                // 0.5 s, with speed 10 and 2 units away, moves at 0.5 × 10 × 2 = 10 units per
                // second.
                float durationDuringTargetMotion =
                    (_particles[i].startLifetime - _particles[i].remainingLifetime) *
                    (_speed * Vector3.Distance(Target.position, _particles[i].position));

                _particles[i].velocity =
                    (Target.position - _particles[i].position).normalized * durationDuringTargetMotion;
            }

            // Apply the particle changes to the Particle System
            _particleSystem.SetParticles(_particles, _particles.Length);
        }
    }
}
