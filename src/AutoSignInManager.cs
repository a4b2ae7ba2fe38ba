/*
 * Signs in automatically on enable unless a "LoggedOut" flag was set, in which case it only clears
 * the flag.
 */
using WelmeLin.UserProfile;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AutoSignInManager : MonoBehaviour
{
    public SignInManager signInManager;

    void OnEnable()
    {
        // A missing key reads as 0, so a first launch also signs in automatically.
        if (PlayerPrefs.GetInt("LoggedOut") == 0)
        {           
            signInManager.AutoSignIn();
        }
        else
        {
            PlayerPrefs.SetInt("LoggedOut", 0);
        }
    }
}
