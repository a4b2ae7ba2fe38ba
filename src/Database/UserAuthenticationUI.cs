/*
 * On a login press, the username and password field texts go unchanged to
 * UserDataManager.RequestLogin, and the bool it returns is not used here.
 */
using WelmeLin.Http;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.Database
{
    public class UserAuthenticationUI : MonoBehaviour
    {
        [SerializeField]
        private InputField _usernameInputField;

        [SerializeField]
        private InputField _passwordInputField;

        [SerializeField]
        private Button _loginButton;

        public void OnPressedLogin()
        {
            UserDataManager.Instance.RequestLogin(_usernameInputField.text, _passwordInputField.text);
        }
    }
}
