/*
 * Sequence step that enables or disables every listed SkinnedMeshRenderer to one serialized state
 * and then finishes at once. Skipping applies the same state.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/GameObjects/Toggle Skinned Mesh Renderers")]
    public class ToggleSkinnedMeshRenderers : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<SkinnedMeshRenderer> _skinnedMeshRenderers = new List<SkinnedMeshRenderer>();
        
        public override void InternalPlay()
        {
            foreach (var skinnedMeshRenderer in _skinnedMeshRenderers)
            {
                // Only the renderer is switched, so the mesh stops or starts drawing while its
                // GameObject and any animation on it stay active.
                skinnedMeshRenderer.enabled = _state;
            }
            
            Finish();
        }

        public override void Skip()
        {
            foreach (var skinnedMeshRenderer in _skinnedMeshRenderers)
            {
                skinnedMeshRenderer.enabled = _state;
            }
            
            Finish();
        }
    }
}
