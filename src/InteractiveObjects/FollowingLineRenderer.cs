/*
 * Draws a two-point, world-space line from a source transform to a target transform and moves both
 * ends to follow them every frame. Setup must run first. It adds the LineRenderer, builds a
 * material from the shader named by the string, and sets the flag that Update waits for. The line
 * is shown only while the target's GameObject is active in the hierarchy.
 */
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
    public class FollowingLineRenderer : MonoBehaviour
    {
        private Transform _source;
        private Transform _target;
        private LineRenderer _lineRenderer;
        private bool _isSetup;

        public void Setup(Transform source, Transform target, float width, Color color, string shader)
        {
            _source = source;
            _target = target;
            _lineRenderer = gameObject.AddComponent<LineRenderer>();
            _lineRenderer.enabled = _target.gameObject.activeInHierarchy;
            _lineRenderer.material = new Material(Shader.Find(shader));
            _lineRenderer.startColor = color;
            _lineRenderer.endColor = color;
            _lineRenderer.startWidth = width;
            _lineRenderer.endWidth = width;
            _lineRenderer.useWorldSpace = true;
            _lineRenderer.SetPosition(0, _source.position);
            _lineRenderer.SetPosition(1, _target.position);
            _isSetup = true;
        }

        private void Update()
        {
            // Until Setup has run there is no LineRenderer and no transforms to read, so the frame
            // is skipped.
            if (!_isSetup)
                return;

            _lineRenderer.enabled = _target.gameObject.activeInHierarchy;

            _lineRenderer.SetPosition(0, _source.position);
            _lineRenderer.SetPosition(1, _target.position);
        }
    }
}
