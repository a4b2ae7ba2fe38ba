/*
 * Drives the in-game menu on PC. Start wires each button to its handler and OnDestroy unwires
 * them. Show and Hide open or close the panel while pausing or resuming through PauseManager, and
 * the other handlers open links, change scene or sign out. On VR the object destroys itself in
 * Awake. Sign-out clears stored login state through the AuthenticationManager looked up by tag in
 * Awake.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using WelmeLin.ApplicationUtils;
using WelmeLin.InteractiveObjects;
using WelmeLin.Platforms;
using WelmeLin.Utils;

namespace WelmeLin.WelmeLin
{
    public class Menu : MonoBehaviour
    {
        [SerializeField]
        private string _myAccountUrl;

        [SerializeField]
        private string _helpUrl;

        [SerializeField]
        private string _FeedbackUrl;

        [SerializeField]
        private GameObject _menuPanel;

        [SerializeField]
        private Button _menuButton;

        [SerializeField]
        private Button _closeMenuButton;

        [SerializeField]
        private Button _myAccountButton;

        [SerializeField]
        private Button _topicSelectionButton;

        [SerializeField]
        private Button _helpButton;

        [SerializeField]
        private Button _feedbackButton;

        [SerializeField]
        private Button _signOutButton;
        
        private AuthenticationManager authManager;

        public bool IsShowing;
        
        private void Awake()
        {
            // An object tagged APICalls must exist, or this line throws; the lookup runs before
            // the VR check, so that holds on VR as well.
            authManager = GameObject.FindGameObjectWithTag("APICalls").GetComponent<AuthenticationManager>();
            // Because we can't guarantee if user will always start "before" the VRRigs, we add this at least, across Splash and Login scenes
            if (PlatformManager.IsVr)
            {
                Destroy(gameObject);
            }
        }

        private void Start()
        {
            _menuButton.onClick.AddListener(Show);
            _closeMenuButton.onClick.AddListener(Hide);
            _myAccountButton.onClick.AddListener(OnClickedMyAccount);
            _topicSelectionButton.onClick.AddListener(OnClickedTopicSelection);
            _helpButton.onClick.AddListener(OnClickedHelp);
            _feedbackButton.onClick.AddListener(OnClickedFeedback);
            _signOutButton.onClick.AddListener(OnClickedSignOut);
        }

        private void OnDestroy()
        {
            // Each check skips buttons already destroyed, since Unity's null test is true for
            // destroyed objects.
            if (_menuButton != null)
            {
                _menuButton.onClick.RemoveListener(Show);
            }
            
            if (_closeMenuButton != null)
            {
                _closeMenuButton.onClick.RemoveListener(Hide);
            }
            
            if (_myAccountButton != null)
            {
                _myAccountButton.onClick.RemoveListener(OnClickedMyAccount);
            }
            
            if (_topicSelectionButton != null)
            {
                _topicSelectionButton.onClick.RemoveListener(OnClickedTopicSelection);
            }

            if (_helpButton != null)
            {
                _helpButton.onClick.RemoveListener(OnClickedHelp);
            }
            
            if (_feedbackButton != null)
            {
                _feedbackButton.onClick.RemoveListener(OnClickedFeedback);
            }
            
            if (_signOutButton != null)
            {
                _signOutButton.onClick.RemoveListener(OnClickedSignOut);
            }
        }

        public void Show()
        {
            Toggle(true);
        }

        public void Hide()
        {
            Toggle(false);
        }

        /// <summary>
        /// The only place that sets IsShowing; opening pauses and closing resumes, and the menu and
        /// close buttons swap visibility so only one shows at a time.
        /// </summary>
        private void Toggle(bool state)
        {
            IsShowing = state;
            
            _menuPanel.SetActive(state);
            
            if (state)
            {
                PauseManager.Instance.Pause();
            }
            else
            {
                PauseManager.Instance.Resume();
            }

            _menuButton.gameObject.SetActive(!state);
            _closeMenuButton.gameObject.SetActive(state);
        }

        public void OnClickedMyAccount()
        {
            Application.OpenURL(_myAccountUrl);
        }

        public void OnClickedTopicSelection()
        {
            // Hide closes the panel and resumes first; the buttons' interactable flags are then
            // restored before the scene load.
            Hide();

            _menuButton.interactable = true;
            _closeMenuButton.interactable = false;
            
            PauseManager.Instance.Resume();
            
            SceneManager.Instance.LoadScene("topicselection", false, false);
        }

        public void OnClickedHelp()
        {
            Application.OpenURL(_helpUrl);
        }
        
        public void OnClickedFeedback()
        {
            // _FeedbackUrl holds a mail address; the mailto: prefix makes the platform open a mail
            // client with it.
            Application.OpenURL("mailto:" + _FeedbackUrl);
        }

        public void OnClickedSignOut()
        {
            // Marks the player as logged out in PlayerPrefs and calls Write with two empty strings
            // and WriteDRSABCDStatus with one before leaving for the logout scene.
            PlayerPrefs.SetInt("LoggedOut", 1);
            PlayerPrefs.SetInt("HasLoggedInBefore", 0);
            authManager.Write(string.Empty, string.Empty);
            authManager.WriteDRSABCDStatus(string.Empty);
            Hide();

            _menuButton.interactable = true;
            _closeMenuButton.interactable = false;
            
            PauseManager.Instance.Resume();
            
            SceneManager.Instance.LoadScene("logout", false, false);
        }

        /// <summary>
        /// Sets all seven buttons non-interactable; OnClickedTopicSelection and OnClickedSignOut
        /// turn only the menu button back on and keep the close button off.
        /// </summary>
        private void DisableAllButtons()
        {
            _menuButton.interactable = false;
            _closeMenuButton.interactable = false;
            _myAccountButton.interactable = false;
            _topicSelectionButton.interactable = false;
            _helpButton.interactable = false;
            _feedbackButton.interactable = false;
            _signOutButton.interactable = false;
        }
    }
}
