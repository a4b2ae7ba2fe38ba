/*
 * Collects typed characters from child KeyButtons into a string capped at _maxCharacters and shows
 * it on a Text label. On Enter it raises OnEnterPressed when the entry matches the expected string
 * set by StartKeyPad, or when no string is expected. Awake links every child button, inactive ones
 * included, back to this pad, and hides every listed keyboard except the default. Presses that
 * come closer together than _minimumSecondsBetweenPresses are dropped.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine.UI;
using UnityEngine;

namespace WelmeLin.Interactions
{
	public class KeyPad : MonoBehaviour
	{	
		[SerializeField]
		private Text _uiText;
		[SerializeField]
		private GameObject _defaultKeyboard;
		[SerializeField]
		private GameObject _backspaceButton;

		public event Action<string> OnEnterPressed;

		private List<KeyButton> _keyButtons = new List<KeyButton>();

		// KeyButton queries
		private string _activeString = string.Empty;
		private string _expectedString = string.Empty;
		[SerializeField]
		private bool _resetOnEnter = true;
		private DateTime _lastKeyPressedTime = DateTime.MinValue;
		[SerializeField]
		private float _minimumSecondsBetweenPresses = 0.2f;

		// Numberpad variants
		[SerializeField]
		private List<GameObject> _allKeyboards = new List<GameObject>();
		[SerializeField]
		private int _maxCharacters = 3;
		string _defaultText = "ENTER NUMBER:";

		private void Awake()
		{
			_keyButtons = GetComponentsInChildren<KeyButton>(true).ToList();
			foreach (KeyButton keyButton in _keyButtons)
			{
				keyButton.KeyPad = this;
			}

			// Deactivate all others
			foreach (GameObject variantKeyboard in _allKeyboards)
			{
				if (variantKeyboard != _defaultKeyboard)
					variantKeyboard.SetActive(false);
			}
		}

		public void StartKeyPad()
		{
			_expectedString = string.Empty;
		}

		public void StartKeyPad(string expectedString)
		{
			_expectedString = expectedString;
		}

		public void Reset()
		{
			_activeString = string.Empty;
			_expectedString = string.Empty;
			UpdateUI(_defaultText);
		}

		public void OnButtonPressed(KeyButton keyButton)
		{
			// Debounce example: with 0.2 seconds and a press accepted at 10.0 s, a press at 10.2 s
			// or earlier is dropped and one at 10.25 s is taken. Because the timer starts at
			// MinValue, the first press always passes.
			if (DateTime.UtcNow <= _lastKeyPressedTime.AddSeconds(_minimumSecondsBetweenPresses))
			{
				return;
			}

			if (keyButton.Type == KeyButtonType.Character)
			{
				// Characters beyond the cap are ignored, but the press still restarts the debounce
				// timer below.
				if (_activeString.Length < _maxCharacters)
				{
					_activeString += keyButton.Character;
					UpdateUI(_activeString);
				}
			}
			else if (keyButton.Type == KeyButtonType.Enter)
			{
				EnterPressed();
			}
			else if (keyButton.Type == KeyButtonType.Backspace)
			{
				if (_activeString.Length > 0)
				{
					_activeString = _activeString.Substring(0, _activeString.Length - 1);
					// Deleting the last character brings the prompt back instead of leaving the
					// label empty.
					if (!string.IsNullOrEmpty(_activeString))
					{
						UpdateUI(_activeString);
					}
					else
                    {
						UpdateUI(_defaultText);
                    }
				}
			}
			else if (keyButton.Type == KeyButtonType.Back)
			{
			}

			_lastKeyPressedTime = DateTime.UtcNow;
		}

		private void UpdateUI(string text)
		{
			if (_uiText != null)
			{
				_uiText.text = text;
				// The backspace button shows only while typed text, not the prompt, is on the
				// label; nothing changes when no label is assigned.
				_backspaceButton.SetActive(text != _defaultText);
			}
		}

		private void EnterPressed()
		{
			// Wrong entries clear only the typed string; the expected string stays until a match.
			if (_expectedString == _activeString || _expectedString == string.Empty)
			{
				OnEnterPressed?.Invoke(_activeString);

				if (_resetOnEnter)
				{
					Reset();
				}
			}
			else
			{
				ShowInvalid();
			}
		}

		private void ShowInvalid()
		{
			_activeString = string.Empty;
			UpdateUI(_defaultText);
		}
	}
}
