/*
 * Sequence step that sets the scene's ambient light intensity through RenderSettings to a
 * serialized value and then finishes. Skipping applies the same value.
 */
using System;
using UnityEngine;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/Environment/Toggle Scene Lighting")]
    public class ToggleSceneLighting : SequenceAction
    {
        /// <summary>
        /// An absolute intensity level, not an on/off flag.
        /// </summary>
        [SerializeField] private float _intensity;
        
        public override void InternalPlay()
        {
            RenderSettings.ambientIntensity = _intensity;
            
            Finish();
        }

        public override void Skip()
        {
            RenderSettings.ambientIntensity = _intensity;
            
            Finish();
        }
    }
}
