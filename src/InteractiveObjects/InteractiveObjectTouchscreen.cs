/*
 * Mouse or touch version of an interactive object. Pressing on its collider starts a drag, and the
 * object follows the pointer across a plane that holds the world origin, its start position and
 * the drag target. As it nears the target, it turns from its start rotation toward the target's
 * rotation. On release it goes to OnAnchor with the closest valid anchor, or returns to its
 * original parent if there is none, and then clears the selection and hides the anchors. The hover
 * effect is kept in step with each state, and select and deselect are reported through the events
 * the proxy subscribes to.
 */
using WelmeLin.PlayerCamera;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
    public class InteractiveObjectTouchscreen : InteractiveObject
    {
        [SerializeField] private Collider _collider;

        public float DragHeightOffset { get; set; }

        private Vector3 _originPosition;
        private Quaternion _originRotation;

        private Plane _plane;
        private float _dragDistance;
        private bool _isDragging;

        private void Awake()
        {
            _interactiveObjectHoverEffect = GetComponent<InteractiveObjectHoverEffect>();
            _collider = GetComponent<Collider>();
            // OnMouseDown/Drag/Up are Unity messages that fire only for objects with a collider,
            // so without one the object can never be dragged.
            if (_collider == null)
                Debug.LogError("No collider on InteractiveObjectTouchscreen object " + gameObject.name);

            SaveOriginalParent();
        }

        protected override void Update()
        {
            base.Update();
        }

        #region Interface Methods
        /// <summary>
        /// OnMouseDown is called by Unity on a press over the collider. The drag callbacks below
        /// act only after OnBeginDrag has set _isDragging.
        /// </summary>
        public void OnMouseDown()
        {
            if (!CanSelect)
                return;

            OnBeginDrag();
        }

        public void OnMouseDrag()
        {
            if (!_isDragging)
                return;

            OnDrag();
        }

        public void OnMouseUp()
        {
            if (!_isDragging)
                return;

            OnEndDrag();
        }

        /// <summary>
        /// The order matters. The plane is built from the position before the object moves. The
        /// hover material is restored before the selected one is applied, so the saved original is
        /// correct. The start pose and distance are recorded before the first SetDragPosition.
        /// _isDragging is set last, so any early return leaves mouse drag events ignored.
        /// </summary>
        public void OnBeginDrag()
        {
            if (!CanSelect)
                return;

            if (IsSelected)
                return;

            CalculateDragPlane();

            IsSelected = true;
            ThrowOnSelectedEvent();
            ToggleAnchors(true);

            if (_interactiveObjectHoverEffect != null)
                _interactiveObjectHoverEffect.OnUnHover();

            if (_interactiveObjectHoverEffect != null)
                _interactiveObjectHoverEffect.OnSelect();

            _originPosition = transform.position;
            _originRotation = transform.rotation;

            // This start distance is the denominator of the rotation progress in SetDragRotation.
            _dragDistance = Vector3.Distance(_originPosition, Proxy.DragTargetPosition);

            SetDragPosition();
            SetDragRotation();

            _isDragging = true;
        }

        /// <summary>
        /// A cross product is perpendicular to both of its inputs, so a plane with distance 0 and
        /// this normal passes through the origin, the object and the target. Which side of the
        /// target the object is on, on screen, flips the normal's sign. If either point is at the
        /// world origin, or both lie on one line through it, the normal is zero.
        /// </summary>
        private void CalculateDragPlane()
        {
            Vector3 pos = transform.position;
            Vector3 screenPos = Singleton<PlayerViewsManager>.Instance.ActiveCamera.WorldToScreenPoint(pos);
            Vector3 endPos = Singleton<PlayerViewsManager>.Instance.ActiveCamera.WorldToScreenPoint(Proxy.DragTargetPosition);

            bool screenPosIsLeft = screenPos.x < endPos.x;

            Vector3 normal;
            if (screenPosIsLeft)
                normal = Vector3.Cross(Proxy.DragTargetPosition, pos);
            else
                normal = Vector3.Cross(pos, Proxy.DragTargetPosition);

            _plane = new Plane(normal, 0);
        }

        /// <summary>
        /// Draws a plane outline and its normal with Debug lines, which show only in the Scene
        /// view. It takes an in-plane vector as long as the normal and rotates it 90° about the
        /// normal to get the corners. It switches to up when the normal points along forward,
        /// because the cross product with forward would then be zero.
        /// </summary>
        private void DrawPlane(Vector3 position, Vector3 normal)
        {
            Vector3 v3;

            if (normal.normalized != Vector3.forward)
                v3 = Vector3.Cross(normal, Vector3.forward).normalized * normal.magnitude;
            else
                v3 = Vector3.Cross(normal, Vector3.up).normalized * normal.magnitude;

            var corner0 = position + v3;
            var corner2 = position - v3;
            var q = Quaternion.AngleAxis(90.0f, normal);
            v3 = q * v3;
            var corner1 = position + v3;
            var corner3 = position - v3;

            Debug.DrawLine(corner0, corner2, Color.green);
            Debug.DrawLine(corner1, corner3, Color.green);
            Debug.DrawLine(corner0, corner1, Color.green);
            Debug.DrawLine(corner1, corner2, Color.green);
            Debug.DrawLine(corner2, corner3, Color.green);
            Debug.DrawLine(corner3, corner0, Color.green);
            Debug.DrawRay(position, normal, Color.red);
        }

        public void OnDrag()
        {
            if (!CanSelect)
                return;

            if (!IsSelected)
                return;

            SetDragPosition();
            SetDragRotation();
        }

        public void OnEndDrag()
        {
            OnEndDrag(false);
        }

        /// <summary>
        /// _isDragging is cleared before the guards, so mouse drag and up events stop even when the
        /// rest is skipped. A forced end, from ForceDeselect, does the same cleanup but does not
        /// raise the deselect event.
        /// </summary>
        public void OnEndDrag(bool forced = false)
        {
            _isDragging = false;

            if (!CanSelect)
                return;

            if (!IsSelected)
                return;

            if (ClosestValidAnchor() != null)
            {
                OnAnchor(ClosestValidAnchor());

                if (_interactiveObjectHoverEffect != null)
                    _interactiveObjectHoverEffect.OnDeselect();
            }
            else
            {
                // With no valid anchor, the object goes back to the parent saved in Awake, and the
                // hover look is shown again because the pointer is still on it.
                RestoreOriginalParent();

                if (_interactiveObjectHoverEffect != null)
                    _interactiveObjectHoverEffect.OnHover();
            }

            IsSelected = false;

            if (!forced)
                ThrowOnDeselectedEvent();

            ToggleAnchors(false);
        }
        #endregion //Interface Methods

        private void SetDragPosition()
        {
            // The ray starts from the current pointer position. If it misses the plane or runs
            // parallel to it, Raycast returns false and the object stays where it was this frame.
            Ray ray = Singleton<PlayerViewsManager>.Instance.ActiveCamera.ScreenPointToRay(Input.mousePosition);
            
            if (_plane.Raycast(ray, out float distance))
            {
                Vector3 point = ray.GetPoint(distance);

                transform.position = point;
            }
        }

        private void SetDragRotation()
        {
            float currentDist = Vector3.Distance(transform.position, Proxy.DragTargetPosition);
            // Example: start 0.4 away, now 0.1 away gives progress 0.75; Lerp clamps progress, so
            // moving farther than the start keeps the original rotation. A drag that starts on
            // the target counts as arrived.
            float progress = _dragDistance > 0 ? 1 - (currentDist / _dragDistance) : 1;

            transform.rotation = Quaternion.Lerp(_originRotation, Proxy.DragTargetRotation, progress);
        }

        public override void ForceDeselect()
        {
            OnEndDrag(true);
        }

        /// <summary>
        /// Becoming selectable shows the hover look. Losing it calls OnDeselect, which restores
        /// materials only when a selected material is configured.
        /// </summary>
        public override void OnCanSelectChanged(bool newStateCanSelect)
        {
            base.OnCanSelectChanged(newStateCanSelect);

            if (newStateCanSelect)
            {
                if (_interactiveObjectHoverEffect != null)
                    _interactiveObjectHoverEffect.OnHover();
            }
            else
            {
                if (_interactiveObjectHoverEffect != null)
                    _interactiveObjectHoverEffect.OnDeselect();
            }
        }
    }
}
