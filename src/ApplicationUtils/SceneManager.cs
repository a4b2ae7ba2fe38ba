/*
 * Each load runs as a coroutine. With fading on, it fades out and waits the fade duration before
 * loading, then records in _fadeInOnLoad whether to fade back in. Unity's sceneLoaded callback,
 * subscribed in Awake, reads and clears that flag and raises SceneLoadedEvent.
 */
using System.Collections;
using WelmeLin.UI;
using WelmeLin.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace WelmeLin.ApplicationUtils
{
    /// <summary>
    /// Loads scenes through Unity's scene manager, fading out and in with the FadeManager when asked, and
    /// stays across loads.
    /// </summary>
    public class SceneManager : Singleton<SceneManager>
    {
        [SerializeField] private float _fadeDuration = 1.0f;
        [SerializeField] private Color _fadeColor = Color.black;

        private bool _fadeInOnLoad;

        public event System.Action SceneLoadedEvent;

        private void Awake()
        {
            DontDestroyOnLoad(gameObject);
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
        }

        public void LoadScene(string sceneName, bool fade, bool additive)
        {
            // Fading is used only if a FadeManager exists at call time.
            StartCoroutine(Load(sceneName, fade && FadeManager.Instance != null, additive));
        }

        private IEnumerator Load(string sceneName, bool fade, bool additive)
        {
            if (fade)
            {
                FadeManager.Instance.FadeOut(_fadeColor, _fadeDuration);
                // WaitForSeconds counts scaled time, so this wait does not end while
                // Time.timeScale is 0.
                yield return new WaitForSeconds(_fadeDuration);
            }

            // Set just before LoadScene so that the sceneLoaded callback for this load sees it.
            _fadeInOnLoad = fade;
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName, additive ? LoadSceneMode.Additive : LoadSceneMode.Single);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (_fadeInOnLoad && FadeManager.Instance != null)
            {
                FadeManager.Instance.FadeIn(_fadeColor, _fadeDuration);
            }

            // Cleared after every load, so later loads started elsewhere do not fade in.
            _fadeInOnLoad = false;

            if (SceneLoadedEvent != null)
            {
                SceneLoadedEvent();
            }
        }
    }
}
