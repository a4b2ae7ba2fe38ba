/*
 * Forwards each press of this button, with its serialized character and type, to its assigned
 * KeyPad; unassigned presses do nothing.
 */
using UnityEngine;

namespace WelmeLin.Interactions
{
	public class KeyButton : MonoBehaviour
	{
		[SerializeField]
		private char _character;
		[SerializeField]
		private KeyButtonType _type;

		public KeyPad KeyPad { get; set; }
		public char Character { get { return _character; } }
		public KeyButtonType Type { get { return _type; } }

		public void OnButtonPressed()
		{
			if (KeyPad != null)
			{
				KeyPad.OnButtonPressed(this);
			}
		}
	}
}
