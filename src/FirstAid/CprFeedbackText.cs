/*
 * Shows a randomly chosen feedback line, optionally each time the object is enabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.FirstAid
{
    public class CprFeedbackText : MonoBehaviour
    {
        [SerializeField]
        private Text _textComponent;

        [SerializeField]
        private bool _changeTextOnEnable = true;

        [SerializeField]
        private List<string> _feedbackTexts = new List<string>();

        private string _lastText  = string.Empty;

        private System.Random _random = new System.Random();

        private void OnEnable()
        {
            if (_changeTextOnEnable)
            {
                ChangeFeedbackText();
            }
        }

        public void ChangeFeedbackText()
        {
            // Every entry equal to the last shown text is excluded. With a single text that
            // matches the last one, the list is empty, Next(0) returns 0, and the text becomes
            // null.
            var validTexts = _feedbackTexts.Where(t => t != _lastText).ToList(); // Don't repeat the same text twice

            var newText = validTexts.Skip(_random.Next(validTexts.Count)).FirstOrDefault();

            _lastText = newText;

            _textComponent.text = newText;
        }
    }
}
