/*
 * Sequence step that activates or deactivates each listed GameObject and then finishes; skipping
 * runs the same loop. Activation is refused for any object that carries a DontAllowSetActiveTrue
 * component, while deactivation applies to every object.
 */
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.Utils;

namespace WelmeLin.Sequences
{
    [AddComponentMenu("Sequence Actions/GameObjects/Toggle GameObjects")]
    public class ToggleGameObjects : SequenceAction
    {
        [SerializeField] private bool _state;
        [SerializeField] private List<GameObject> _gameObjects = new List<GameObject>();

        public override void InternalPlay()
        {
            foreach (var gameObject in _gameObjects)
            {
                // Example: with _state true, an object that has DontAllowSetActiveTrue matches
                // neither branch and keeps its current active state. With _state false, the
                // else-if branch deactivates it anyway.
                if (_state && gameObject.GetComponent<DontAllowSetActiveTrue>() == null)
                {
                    gameObject.SetActive(_state);
                }
                else if (!_state)
                {
                    gameObject.SetActive(_state);
                }
            }
            
            Finish();
        }

        public override void Skip()
        {
            foreach (var gameObject in _gameObjects)
            {
                if (_state && gameObject.GetComponent<DontAllowSetActiveTrue>() == null)
                {
                    gameObject.SetActive(_state);
                }
                else if (!_state)
                {
                    gameObject.SetActive(_state);
                }
            }
            
            Finish();
        }
    }
}
