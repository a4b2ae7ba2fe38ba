/*
 * Drives the visual response to each compression. StartCpr subscribes OnCompressed to the input
 * stream, and every tap restarts a 0.2 s coroutine that zeroes CompressionPercentage, plays the
 * attached Animation and sets _isAnimating. While that flag is set, Update passes
 * CompressionPercentage to the blood flow, the chest blend shape and the hands animator. StopCpr
 * stops the reaction and unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using JetBrains.Annotations;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenCompressionDepthAnalyser : MonoBehaviour
    {
        [SerializeField] private CprBloodFlow _cprBloodFlow;
        [SerializeField] private Animator _interlockedHandsAnimator;
        [SerializeField] private SkinnedMeshRenderer _chestCompressionMeshRenderer;
        
        /// <summary>
        /// Reset to 0 at the start of each compression. No code in this class raises it, and Update
        /// only reads it.
        /// </summary>
        [HideInInspector]
        public float CompressionPercentage = 0f;
        
        private bool _isMonitoring;
        private bool _isAnimating;

        private Animation _animation;
        private Coroutine _animationCoroutine;

        public SkinnedMeshRenderer ChestCompressionMeshRenderer
        {
            get => _chestCompressionMeshRenderer;
            set => _chestCompressionMeshRenderer = value;
        }

        private void Awake()
        {
            _animation = this.GetComponent<Animation>();
        }

        public void OnCompressed()
        {
            if (!_isMonitoring)
            {
                return;
            }
            
            // Stopping the running coroutine keeps its last step from clearing _isAnimating in the
            // middle of the new compression's window.
            if (_animationCoroutine != null)
            {
                StopCoroutine(_animationCoroutine);
            }

            _animationCoroutine = StartCoroutine(AnimateCompression());
        }

        public IEnumerator AnimateCompression()
        {
            CompressionPercentage = 0f;
            
            _animation.Play();
            _isAnimating = true;
            
            yield return new WaitForSeconds(0.2f);

            _isAnimating = false;
        }

        private void Update()
        {
            if (_isAnimating)
            {
                float animationPercentage = CompressionPercentage;

                PumpBloodVisuals(animationPercentage);
                AnimatePatient(animationPercentage);
                AnimateInterlockedHands(animationPercentage);
            }
        }

        private void PumpBloodVisuals(float compressionPercentage)
        {
            if (_cprBloodFlow != null)
            {
                _cprBloodFlow.OnCompress(compressionPercentage);
            }
        }

        private void AnimatePatient(float compressionPercentage)
        {
            // Example: a value of 0.6 gives blend shape 0 a weight of 60.
            _chestCompressionMeshRenderer.SetBlendShapeWeight(0, compressionPercentage * 100);
        }

        private void AnimateInterlockedHands(float compressionPercentage)
        {
            if (_interlockedHandsAnimator.gameObject.activeInHierarchy)
            {
                _interlockedHandsAnimator.SetFloat("CompressedPercentage", compressionPercentage);
            }
        }

        public void StartCpr()
        {
            // Each call adds another subscription, so calls must be paired with StopCpr or every
            // tap will be handled twice.
            _isMonitoring = true;
            CprTouchscreenManager.Instance.CprCompressionInputStream.OnCompressedEvent += OnCompressed;
        }

        public void StopCpr()
        {
            _isMonitoring = false;
            // The null checks let this run even when the manager or its stream is already gone.
            if (CprTouchscreenManager.Instance != null && CprTouchscreenManager.Instance.CprCompressionInputStream != null)
            {
                CprTouchscreenManager.Instance.CprCompressionInputStream.OnCompressedEvent -= OnCompressed;   
            }
        }
    }
}
