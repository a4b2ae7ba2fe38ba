/*
 * Tracks progress through one set of compressions. StartCounting resets the target and subscribes
 * to the input stream. Each compression copies the stream's TotalCompressions into the on-screen
 * count, and reaching the target raises OnRequiredCompressionsReached and then unsubscribes.
 */
using System;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    public class CprTouchscreenCompressionCounter : MonoBehaviour
    {
        [SerializeField] private Text _compressionCounterText;
    
        private int _requiredCompressions;
        private int _currentCompressions;

        public event Action OnRequiredCompressionsReached;
    
        public void StartCounting(int requiredCompressions)
        {
            _compressionCounterText.text = "START COMPRESSIONS";
            _requiredCompressions = requiredCompressions;
            _currentCompressions = 0;
            
            CprTouchscreenManager.Instance.CprCompressionInputStream.OnCompressedEvent += OnCompressionsChanged;
        }
    
        public void OnCompressionsChanged()
        {
            // Reads the stream's total rather than counting on its own, so it depends on
            // StartStream having zeroed that total. With a target of 30, the 30th tap shows "30/30
            // compressions" and finishes the set.
            _currentCompressions = CprTouchscreenManager.Instance.CprCompressionInputStream.TotalCompressions;
            UpdateCompressionText(_currentCompressions,_requiredCompressions);    
            CheckCompressions();
        }

        public void UpdateCompressionText(int currentCompressions,int requiredCompressions)
        {
            _compressionCounterText.text = currentCompressions + "/" + requiredCompressions + " compressions";
        }
        
        private void CheckCompressions()
        {
            if (_currentCompressions >= _requiredCompressions)
            {
                Finished();
            }
        }
    
        private void Finished()
        {
            // Listeners run before the unsubscribe, so anything they do to the stream happens
            // while this handler is still attached.
            OnRequiredCompressionsReached?.Invoke();
         
            CprTouchscreenManager.Instance.CprCompressionInputStream.OnCompressedEvent -= OnCompressionsChanged;
        
        }
    }
}
