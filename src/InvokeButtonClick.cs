/*
 * Fires the click listeners of the Button on this GameObject from code.
 */
using UnityEngine;
using UnityEngine.UI;

public class InvokeButtonClick : MonoBehaviour
{
   private Button _button;

   private void Awake()
   {
      _button = GetComponent<Button>();
   }

   public void Invoke()
   {
      // Calls the listeners directly, even if the button is not interactable.
      _button.onClick.Invoke();
   }
}
