/*
 * Gives an anchor visual and audio feedback. On hover every listed renderer gets the hover
 * material, and on unhover the materials saved in Awake come back. Each of the four events plays
 * its clip, if one is set, at this object's position through AudioSource.PlayClipAtPoint. The
 * materials are saved only once, in Awake, so later material changes on those renderers are lost
 * on the next unhover.
 */
using System.Collections.Generic;
using UnityEngine;

namespace WelmeLin.InteractiveObjects
{
	public class InteractiveAnchorHoverEffect : MonoBehaviour
	{
		[System.Serializable]
		public class HoverSubobject
		{
			public Renderer Renderer;

			[HideInInspector]
			public Material OriginalMaterial;
			[HideInInspector]
			public Vector3 OriginalGlobalScale;
		}

		[SerializeField]
		private Material _hoverMaterial;
		[SerializeField]
		private Vector3 _originalGlobalScale;
		[SerializeField]
		private AudioClip _hoveredAudioClip;
		[SerializeField]
		private AudioClip _unHoveredAudioClip;
		[SerializeField]
		private AudioClip _anchoredAudioClip;
		[SerializeField]
		private AudioClip _unAnchoredAudioClip;
		[SerializeField]
		private List<HoverSubobject> _hoverSubobjects = new List<HoverSubobject>();

		private void Awake()
		{
			// Must run before any hover so that RestoreOriginalMaterials has something to put
			// back.
			SaveMaterials();
		}

		public void OnHover()
		{
			if (_hoverMaterial != null)
	        {
				ChangeMaterials(_hoverMaterial);
			}

			if (_hoveredAudioClip != null)
	        {
				AudioSource.PlayClipAtPoint(_hoveredAudioClip,transform.position);
	        }
		}

		public void OnUnHover()
		{
			// Restores only when a hover material exists, matching OnHover, which swaps materials
			// only in that case.
			if (_hoverMaterial != null)
			{
				RestoreOriginalMaterials();
			}

			if (_unHoveredAudioClip != null)
			{
				AudioSource.PlayClipAtPoint(_unHoveredAudioClip, transform.position);
			}
		}

		public void OnObjectAnchored()
	    {
			if (_anchoredAudioClip != null)
			{
				AudioSource.PlayClipAtPoint(_anchoredAudioClip, transform.position);
			}
		}

		public void OnObjectUnAnchored()
		{
			if (_unAnchoredAudioClip != null)
			{
				AudioSource.PlayClipAtPoint(_unAnchoredAudioClip, transform.position);
			}
		}

		private void SaveMaterials()
		{
			foreach (HoverSubobject hoverSubobject in _hoverSubobjects)
			{
				// Reading Renderer.material gives the renderer its own material instance, and that
				// instance is what gets restored.
				hoverSubobject.OriginalMaterial = hoverSubobject.Renderer.material;
			}
		}

		private void ChangeMaterials(Material material)
		{
			foreach (HoverSubobject hoverSubobject in _hoverSubobjects)
			{
				hoverSubobject.Renderer.material = material;
			}
		}

		private void RestoreOriginalMaterials()
		{
			foreach (HoverSubobject hoverSubobject in _hoverSubobjects)
			{
				hoverSubobject.Renderer.material = hoverSubobject.OriginalMaterial;
			}
		}
	}
}
