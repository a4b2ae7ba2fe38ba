/*
 * Lights one group of renderers at a time to show blood moving. Start gathers the renderers under
 * each configured Transform, and OnCompress turns rises in a compression value into progress that
 * picks the single group given the full material. Update feeds it the public AnimatedFlowRate
 * every frame while the attached Animation plays.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprBloodFlow : MonoBehaviour
    {
        [SerializeField] private Material _fullMaterial;
        [SerializeField] private Material _emptyMaterial;

        [SerializeField] private List<Transform> _bloodFlowGroups = new List<Transform>();
        /// <summary>
        /// Fraction of each rise in compression value that becomes progress.
        /// </summary>
        [SerializeField] private float _flowRate = 0.2f;

        private float _currentPercentage;
        private float _lastCompressionPercentage;

        public float AnimatedFlowRate;
        private Animation _animation;

        public class BloodFlowGroupRenderers
        {
            public List<Renderer> Renderers = new List<Renderer>();

            public BloodFlowGroupRenderers(List<Renderer> renderers)
            {
                Renderers = renderers;
            }
        }

        private List<BloodFlowGroupRenderers> _rendererGroups = new List<BloodFlowGroupRenderers>();

        private void Start()
        {
            // Update uses this without a null check, so an Animation component must be on the same
            // GameObject.
            _animation = GetComponent<Animation>();

            foreach (Transform bloodFlowGroup in _bloodFlowGroups)
            {
                List<Renderer> renderers = bloodFlowGroup.GetComponentsInChildren<Renderer>().ToList();
                _rendererGroups.Add(new BloodFlowGroupRenderers(renderers));
            }
        }

        private void Update()
        {
            if (_animation.isPlaying)
            {
                OnCompress(AnimatedFlowRate);
            }
        }

        public void OnCompress(float compressionPercentage)
        {
            // Only rises count: going from 0.2 to 0.7 with _flowRate 0.2 adds 0.5 × 0.2 = 0.1,
            // while a fall adds nothing but still becomes the new baseline.
            float compressionDiffPercentage = compressionPercentage - _lastCompressionPercentage;

            if (compressionDiffPercentage > 0)
            {
                _currentPercentage += compressionDiffPercentage * _flowRate;
            }

            // Wrapping at 1 restarts at the first group and stops the index reaching Count, which
            // would match no group.
            if (_currentPercentage >= 1f)
            {
                _currentPercentage = 0f;
            }

            _lastCompressionPercentage = compressionPercentage;

            // Worked example: with 5 groups and _currentPercentage 0.3, FloorToInt(0.3 * 5) gives 1,
            // so group index 1 is filled; 0 up to 1 runs through every group from the first.
            int groupIndexToFill = Mathf.FloorToInt(_currentPercentage * _rendererGroups.Count);

            // Exactly one group is full after each call; with no groups nothing changes.
            for (int i = 0; i < _rendererGroups.Count; i++)
            {
                if (groupIndexToFill == i)
                {
                    ChangeMaterials(_rendererGroups[i], _fullMaterial);
                }
                else
                {
                    ChangeMaterials(_rendererGroups[i], _emptyMaterial);
                }
            }
        }

        private void ChangeMaterials(BloodFlowGroupRenderers rendererGroup, Material material)
        {
            foreach (Renderer t in rendererGroup.Renderers)
            {
                t.material = material;
            }
        }
    }
}
