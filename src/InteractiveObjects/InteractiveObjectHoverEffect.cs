/*
 * Gives an interactive object visual feedback for hover, select and deselect, called by the
 * interaction code. On VR, or when _generateSphere is off, it saves each listed subobject's
 * material, swaps in the hover or selected material, and later puts the saved one back. Otherwise
 * it shows a small sphere with no collider, parented to the first subobject's renderer, and gives
 * it the hover or selected material. Selecting also replays a one-shot "bloop" object and hides
 * the idle bloops that Start turned on.
 */
using System.Collections.Generic;
using WelmeLin.Platforms;
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
    /// <summary>
    /// Provides the hover material effect and the sphere effect. The sphere effect doesn't render well in VR
    /// </summary>
    public class InteractiveObjectHoverEffect : MonoBehaviour
    {
        /// <summary>
        /// Start creates the sphere in every mode, and AddSphere parents it to entry [0]'s
        /// renderer, so this list needs at least one entry with a renderer.
        /// </summary>
        [SerializeField] private List<HoverSubobject> _hoverSubobjects = new List<HoverSubobject>();
        [SerializeField] private Material _hoverMaterial;

        [SerializeField] private Material _selectedMaterial;
        [SerializeField] private Vector3 _originalGlobalScale;

        [SerializeField] private float _scaleMultiplier = 1.1f;
        public GameObject _BloopOnClick;
        public List<GameObject> _idleBloops = new List<GameObject>();

        private GameObject _instantiatedSphere;

        [SerializeField] private bool _generateSphere;

        [SerializeField] private Vector3 _sphereScale = new Vector3(0.1f, 0.1f, 0.1f);
        [SerializeField] private Vector3 _sphereOffset = Vector3.zero;

        /// <summary>
        /// The sphere is created hidden before any hover, so the first hover only has to activate
        /// it and set its material.
        /// </summary>
        private void Start()
        {
            if (_instantiatedSphere == null)
            {
                AddSphere();
                ToggleSphere(false);
            }
            
            if (_idleBloops.Count > 0)
            {
                foreach (GameObject bloop in _idleBloops)
                    bloop.SetActive(true);
            }
        }

        public void OnHover()
        {
            ChangeMaterials(_hoverMaterial);
        }

        public void OnUnHover()
        {
            RestoreOriginalMaterials();
        }

        public void OnSelect()
        {
            if (_selectedMaterial != null)
                ChangeMaterials(_selectedMaterial);

            if (_BloopOnClick != null)
            {
                // Deactivating and then reactivating restarts the object, so its
                // OnDisable/OnEnable run again and its effect replays on every click, even if it
                // is still active.
                _BloopOnClick.SetActive(false);
                _BloopOnClick.SetActive(true);
            }

            if (_idleBloops.Count > 0)
            {
                foreach (GameObject bloop in _idleBloops)
                    bloop.SetActive(false);
            }
        }

        public void OnDeselect()
        {
            // Without a selected material, OnSelect swapped nothing, so deselect leaves the
            // current look alone.
            if (_selectedMaterial != null)
                RestoreOriginalMaterials();
        }

        /// <summary>
        /// Called just before each swap. Each swap saves again, so a second swap with no restore in
        /// between would record the first swap's material as the original. This is why callers such
        /// as the touchscreen object call OnUnHover before OnSelect.
        /// </summary>
        private void SaveMaterials()
        {
            if (PlatformManager.IsVr || !_generateSphere)
            {
                foreach (HoverSubobject hoverSubobject in _hoverSubobjects)
                {
                    hoverSubobject.OriginalMaterial = hoverSubobject.Renderer.material;
                }
            }
        }

        /// <summary>
        /// The same VR-or-no-sphere test decides the path here and in SaveMaterials and
        /// RestoreOriginalMaterials, so the three stay consistent.
        /// </summary>
        private void ChangeMaterials(Material material)
        {
            if (PlatformManager.IsVr || !_generateSphere)
            {
                SaveMaterials();
                foreach (HoverSubobject hoverSubobject in _hoverSubobjects)
                {
                    hoverSubobject.Renderer.material = material;
                }
            } else
            {
                ToggleSphere(true);
                HighlightSphere(material);
            }
        }

        private void RestoreOriginalMaterials()
        {
            if (PlatformManager.IsVr || !_generateSphere)
            {
                foreach (HoverSubobject hoverSubobject in _hoverSubobjects)
                {
                    hoverSubobject.Renderer.material = hoverSubobject.OriginalMaterial;
                }
            } else
            {
                ToggleSphere(false);
            }
        }

        #region Sphere

        private void AddSphere()
        {
            if (_instantiatedSphere != null)
                return;

            _instantiatedSphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
            // The primitive comes with a collider. Removing it keeps the sphere from catching
            // mouse clicks and raycasts aimed at the object itself.
            Destroy(_instantiatedSphere.GetComponent<SphereCollider>());
            _instantiatedSphere.transform.localScale = _sphereScale;
            // Scale is set before parenting, and assigning transform.parent keeps the world
            // transform, so _sphereScale becomes the sphere's world size. The offset is set after
            // parenting, so it is measured in the renderer's local space.
            _instantiatedSphere.transform.parent = _hoverSubobjects[0].Renderer.transform;
            _instantiatedSphere.transform.localPosition = _sphereOffset;
        }

        private void HighlightSphere(Material material)
        {
            _instantiatedSphere.GetComponent<Renderer>().material = material;
        }

        private void ToggleSphere(bool state)
        {
            // Creates the sphere on demand, so toggling works even when it is called before Start
            // has run.
            if (_instantiatedSphere == null)
                AddSphere();

            _instantiatedSphere.SetActive(state);
        }

        #endregion

        /// <summary>
        /// Serializable so the list can be edited in the inspector. OriginalMaterial is hidden
        /// because it is filled at runtime by SaveMaterials.
        /// </summary>
        [System.Serializable]
        public class HoverSubobject
        {
            public Renderer Renderer;
            [HideInInspector] public Material OriginalMaterial;
        }
    }
}
