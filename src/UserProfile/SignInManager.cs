/*
 * Drives the sign-in and sign-up screens. It reads the form fields, hands credentials to an
 * APICalls component found by tag, and shows an error panel on failure. Sign-in checks for empty
 * fields and network reachability before calling RequestAuthenticationPassword. GetToken validates
 * the sign-up form and requests a client token, and SignUp posts the customer only when
 * apiCalls.accessToken is non-empty. Public result handlers re-enable buttons, fill the error
 * panel or raise OnSignedIn, and a successful sign-up signs in with the same credentials.
 * AutoSignIn reads a PlayerPrefs flag to start a sign-in with stored credentials.
 */
using System;
using WelmeLin.Database;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace WelmeLin.UserProfile
{
    public class SignInManager : Singleton<SignInManager>
    {
        UserDataManager                     userDataManager;

        [SerializeField] private InputField _emailInputField;
        [SerializeField] private InputField _passwordInputField;
        [SerializeField] private InputField _SignUpEmailInputField;
        [SerializeField] private InputField _SignUpPasswordInputField;
        [SerializeField] private InputField _SignUpFirstName;
        [SerializeField] private InputField _SignUpLastName;

        public Animator signInWindow;

        public Animator signUpWindow;

        public Animator tsAndCsWindow;

        private APICalls apiCalls;

        public GameObject ErrorWindow;

        public Text     ErrorReason;
        public Text     typeOfError;
        public Animator signinFailedAnimator;

        public GameObject arrow;
        public GameObject loadingCircle;

        public GameObject arrow_SignUp;
        public GameObject loadingCircle_SignUp;

        public Button signUpButton;
        public Button signInButton;
        public Button goToSignUpButton;
        public Button goToSignInButton;
        private AuthenticationManager authManager;

        public GameObject autoSignInScreen;

        /// <summary>
        /// Messages written into ErrorReason by the validation and connection branches. As public
        /// fields, their text comes from the inspector.
        /// </summary>
        public string noConnection_Error = "No Internet Connection. Please reconnect and try again.";
        public string usernameOrPassword_Error = "Your username or Password is Incorrect. Please Try again.";
        public string sessionTimeOut_Error = "Your session has timed out. Please login.";
        public string accountAlreadyExists_Error = "An account with this email already exists. Please Sign In.";

        /// <summary>
        /// Headlines for typeOfError. Each Unsuccessfull method writes its own headline, so every
        /// sign-up failure ends with the sign-up headline even where the branch did not set it.
        /// </summary>
        public string typeOfError_SignIn = "SIGN IN FAILED";
        public string typeOfError_SignUp = "REGISTER FAILED";

        public event System.Action OnSignedIn;
        
        private void Awake()
        {
            // Both components are fetched from the object tagged APICalls. That object must exist
            // with AuthenticationManager and APICalls attached before Awake runs.
            authManager = GameObject.FindGameObjectWithTag ("APICalls").GetComponent<AuthenticationManager>();
            
            // The error, sign-in and sign-up panels start inactive; OpenSignInWindow and
            // OpenSignUpWindow activate their windows.
            ErrorWindow.SetActive(false);
            signInWindow.gameObject.SetActive (false);
            signUpWindow.gameObject.SetActive (false);
            apiCalls = GameObject.FindGameObjectWithTag ("APICalls").GetComponent<APICalls>();
        }

        private void Update() { }

        public void AttemptSignIn()
        {
            // Only exact emptiness is checked, so whitespace passes. An empty field shows the
            // credentials error and sends no request.
            if(_emailInputField.text == string.Empty || _passwordInputField.text == string.Empty)
            {
                ErrorReason.text = usernameOrPassword_Error;
                typeOfError.text = typeOfError_SignIn;
                SignInUnsuccessfull();
            }
            else 
            {
                // SignIn copies the same fields again, so calling SignIn directly has the same
                // effect apart from this empty check.
                apiCalls.AUTH_userNameInput = _emailInputField.text;
                apiCalls.AUTH_passwordInput = _passwordInputField.text;
                SignIn();
                
            }
        }

        public void SignIn()
        {
            // The button stays disabled until SignInUnsuccessfull re-enables it; nothing in this
            // class re-enables it on success.
            signInButton.interactable = false;
            // Any other reachability value counts as offline. internetReachability reports the
            // network type available, not whether the server answers.
            if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                apiCalls.AUTH_userNameInput = _emailInputField.text;
                apiCalls.AUTH_passwordInput = _passwordInputField.text;
                apiCalls.RequestAuthenticationPassword();
            }

            else{
                ErrorReason.text = noConnection_Error;
                typeOfError.text = typeOfError_SignIn;
                SignInUnsuccessfull();
            }
            
        }

        public void SignUp()
        {
            // Disabled here and re-enabled only by SignUpUnsuccessfull.
            signUpButton.interactable = false;
            if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork || Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
            {
                // With an empty access token no branch runs, so no request is made, no error
                // shows, and the button stays disabled.
                if(apiCalls.accessToken != string.Empty)
                {
                    // The post goes ahead only when every field has text.
                    if(_SignUpEmailInputField.text != string.Empty && _SignUpFirstName.text != string.Empty && _SignUpLastName.text != string.Empty && _SignUpPasswordInputField.text != string.Empty)
                    {
                        apiCalls.PostCustomer(_SignUpFirstName.text, _SignUpLastName.text, _SignUpEmailInputField.text, _SignUpPasswordInputField.text);
                    }
                    else
                    {   
                        // typeOfError is filled by SignUpUnsuccessfull.
                        ErrorReason.text = usernameOrPassword_Error;
                        SignUpUnsuccessfull();
                    }
                }
            }
            else{
                ErrorReason.text = noConnection_Error;
                typeOfError.text = typeOfError_SignUp;
                SignUpUnsuccessfull();
            }
        }
        /// <summary>
        /// Validates all four sign-up fields before requesting a client token. It does not check
        /// reachability.
        /// </summary>
        public void GetToken()
        {
            if(_SignUpEmailInputField.text == string.Empty || _SignUpPasswordInputField.text == string.Empty || _SignUpFirstName.text == string.Empty || _SignUpLastName.text == string.Empty)
            {
                ErrorReason.text = usernameOrPassword_Error;
                typeOfError.text = typeOfError_SignUp;
                SignUpUnsuccessfull();
            }
            else{
                apiCalls.RequestAuthenticationClient();
            }
        }

        public void SignInSuccessfull()
        {
            // OnSignedIn is raised before the sign-up and terms windows slide out.
            if(OnSignedIn != null)
            {
                OnSignedIn();
            }
                signUpWindow.Play("SlideOut");
                tsAndCsWindow.Play("SlideOut");
                
        }

        public void SignInUnsuccessfull()
        {
            // Re-enables the button that SignIn disabled and slides in the shared error panel.
            signInButton.interactable = true;
            typeOfError.text = typeOfError_SignIn;
            ErrorWindow.SetActive(true);
            signinFailedAnimator.Play("Slidein");
        }

        public void SignUpSuccessfull()
        {
            // Signs in with the new account: SignIn reads the sign-in form's fields, so they take the sign-up ones.
            _emailInputField.text = _SignUpEmailInputField.text;
            _passwordInputField.text = _SignUpPasswordInputField.text;
            // SignIn assigns these again from the same fields.
            apiCalls.AUTH_userNameInput = _emailInputField.text;
            apiCalls.AUTH_passwordInput = _passwordInputField.text;
            SignIn();
            
            
        }       
        public void SignUpUnsuccessfull()
        {
            // Re-enables the button that SignUp disabled and slides in the same error panel as
            // sign-in failures.
            signUpButton.interactable = true;
            typeOfError.text = typeOfError_SignUp;
            ErrorWindow.SetActive(true);
            signinFailedAnimator.Play("Slidein");
        }

        public void OpenSignUpWindow()
        {
            // The window is activated before its animation plays. The sign-in window is animated
            // out but never deactivated here.
            signUpWindow.gameObject.SetActive (true);
            signInWindow.Play ("SlideOut");
            signUpWindow.Play ("SlideIn");

            // Invoke finds the method by name one second later, so renaming turnOffSignInWindow
            // would stop the call without any error.
            Invoke ("turnOffSignInWindow", 1f);
        }

        public void OpenSignInWindow()
        {
            signInWindow.gameObject.SetActive (true);
            signInWindow.Play ("SlideIn");
            signUpWindow.Play ("SlideOut");
            Invoke ("turnOffSignUpWindow", 1f);
        }

        public void slideOutFailWindow()
        {
            // Swaps both loading indicators back to their arrows before the panel slides out.
            // Invoke deactivates the panel one second later.
            loadingCircle.SetActive(false);
            arrow.SetActive(true);

            loadingCircle_SignUp.SetActive(false);
            arrow_SignUp.SetActive(true);
            
            signinFailedAnimator.Play("SlideOut");

            Invoke ("turnOffFailWindow", 1f);
        }

        void turnOffFailWindow()
        {
            ErrorWindow.SetActive(false);
        }

        /// <summary>
        /// Re-enables both navigation buttons; turnOffSignUpWindow does the same, whichever window
        /// opened.
        /// </summary>
        void turnOffSignInWindow()
        {
            goToSignInButton.interactable = true;
            goToSignUpButton.interactable = true;
        }

        void turnOffSignUpWindow()
        {
            goToSignInButton.interactable = true;
            goToSignUpButton.interactable = true;
        }

        public void AutoSignIn()
        {
            // A value of 1 starts an automatic sign-in and locks both buttons. A value of 0 hides
            // the auto sign-in screen, and PlayerPrefs also returns 0 when the key is missing. Any
            // other value changes nothing.
            if(PlayerPrefs.GetInt("HasLoggedInBefore") == 1) //to see if the user has logged in before.
            {
                AuthenticationManager.Read ();
                // RequestAuthPassword is run as a coroutine on this component, so it stops if this
                // object is disabled or destroyed.
                StartCoroutine(apiCalls.RequestAuthPassword (AuthenticationManager.Read().user,AuthenticationManager.Read().pass));
                Debug.Log (AuthenticationManager.Read().user);
                autoSignInScreen.SetActive(true);

                signInButton.interactable = false;
                signUpButton.interactable = false;
            }
            else if(PlayerPrefs.GetInt("HasLoggedInBefore") == 0)
            {
                autoSignInScreen.SetActive(false);
            }
        }
    }
}
