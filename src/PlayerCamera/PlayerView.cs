/*
 * Pairs a name with a camera set in the Inspector, describing one player rig for
 * PlayerViewsManager.
 */
using UnityEngine;

namespace WelmeLin.PlayerCamera
{
    public class PlayerView : MonoBehaviour
    {
        [SerializeField] private string _name;
        [SerializeField] private Camera _camera;

        public string Name { get { return _name; } }
        public Camera Camera { get { return _camera; } }
    }
}
