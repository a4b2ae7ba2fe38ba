/*
 * Plays feedback sounds through one shared AudioSource for every registered
 * InteractiveObjectProxy, by subscribing to its hover, unhover, select, deselect and anchor
 * events. Each handler swaps the source's clip, so a new event cuts off whatever was playing, and
 * the hover sound loops until an unhover stops it. Deregistering removes the same five
 * subscriptions.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using WelmeLin.Utils;
using WelmeLin.Tweening;

namespace WelmeLin.InteractiveObjects
{
	public class InteractionsManager : Singleton<InteractionsManager>
	{
		[SerializeField]
		private AudioSource _audioSource;
		[SerializeField]
		private AudioClip _objectHoverAudio;
		[SerializeField]
		private AudioClip _objectGrabAudio;
		[SerializeField]
		private AudioClip _objectReleaseAudio;
		[SerializeField]
		private AudioClip _objectAnchorAudio;

		private List<InteractiveObjectProxy> _interactiveObjectProxies = new List<InteractiveObjectProxy>();

		public void RegisterInteractiveObjectProxy(InteractiveObjectProxy proxy)
		{
			// Proxies that are already registered are skipped, so their events never reach a
			// handler twice.
			if (_interactiveObjectProxies.Contains(proxy))
			{
				return;
			}

			proxy.OnHoveredEvent += OnHoveredObject;
			proxy.OnUnhoveredEvent += OnUnhoveredObject;
			proxy.OnSelectedEvent += OnSelectedObject;
			proxy.OnDeselectedEvent += OnDeselectedObject;
			proxy.OnAnchoredEvent += OnAnchoredObject;

			_interactiveObjectProxies.Add(proxy);
		}

		public void DeregisterInteractiveObjectProxy(InteractiveObjectProxy proxy)
		{
			// Unknown proxies are skipped, leaving the list and subscriptions unchanged.
			if (!_interactiveObjectProxies.Contains(proxy))
			{
				return;
			}

			proxy.OnHoveredEvent -= OnHoveredObject;
			proxy.OnUnhoveredEvent -= OnUnhoveredObject;
			proxy.OnSelectedEvent -= OnSelectedObject;
			proxy.OnDeselectedEvent -= OnDeselectedObject;
			proxy.OnAnchoredEvent -= OnAnchoredObject;

			_interactiveObjectProxies.Remove(proxy);
		}

		public void OnHoveredObject(InteractiveObjectProxy proxy)
		{
			_audioSource.clip = _objectHoverAudio;
			_audioSource.loop = true;
			_audioSource.Play();
		}

		public void OnUnhoveredObject(InteractiveObjectProxy proxy)
		{
			// Stops the source whatever clip it holds, so an unhover right after a grab also
			// silences the grab sound.
			_audioSource.loop = false;
			_audioSource.Stop();
		}

		public void OnSelectedObject(InteractiveObjectProxy proxy)
		{
			_audioSource.clip = _objectGrabAudio;
			_audioSource.loop = false;
			_audioSource.Play();
		}

		public void OnDeselectedObject(InteractiveObjectProxy proxy)
		{
			_audioSource.clip = _objectReleaseAudio;
			_audioSource.loop = false;
			_audioSource.Play();
		}

		public void OnAnchoredObject(InteractiveObjectProxy proxy)
		{
			_audioSource.clip = _objectAnchorAudio;
			_audioSource.loop = false;
			_audioSource.Play();
		}
	}
}
