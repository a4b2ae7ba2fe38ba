using AchievementSystem;
using PlayFab;
using PlayFab.AdminModels;
using PlayFab.DataModels;
using PlayFab.ProfilesModels;
using RoboRyanTron.Unite2017.Events;
using RoboRyanTron.Unite2017.Variables;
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
