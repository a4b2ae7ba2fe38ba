/*
 * Deactivates its own GameObject on Awake when the active scene's name equals sceneName.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class TurnOffIfCurrentSceneIs : MonoBehaviour
{
    public string sceneName;


    private void Awake()
    {
        // Exact, case-sensitive name match, checked once per Awake.
        if (SceneManager.GetActiveScene().name == sceneName)
            gameObject.SetActive(false);
    }
}
