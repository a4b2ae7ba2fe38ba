/*
 * Keeps the first instance in a static field and destroys later copies. After each
 * SceneLoadedEvent it waits a frame, then forces a canvas update and toggles every canvas active
 * in the hierarchy off and on again.
 */
using System.Collections;
using System.Linq;
using WelmeLin.ApplicationUtils;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.UI
{
    public class PersistentCanvas : MonoBehaviour
    {
        public static PersistentCanvas instance;

        private void Awake()
        {
            if (instance == null) { instance = this; }
            else { Destroy (gameObject); } // destroy duplicate

            Singleton<SceneManager>.Instance.SceneLoadedEvent += OnSceneLoaded;
        }

        private void OnDestroy()
        {
            // Unsubscribes only while the SceneManager instance still exists.
            if (Singleton<SceneManager>.Instance != null) { Singleton<SceneManager>.Instance.SceneLoadedEvent -= OnSceneLoaded; }
        }

        private void OnSceneLoaded() { StartCoroutine (UpdateCanvases()); }

        private IEnumerator UpdateCanvases()
        {
            // Waits one frame after the scene-loaded event before looking up canvases.
            yield return 1;

            // FindObjectsOfTypeAll also returns inactive canvases and assets, not only those in
            // the open scenes; only the active ones are toggled.
            var allCanvases = (Resources.FindObjectsOfTypeAll (typeof (Canvas)) as Canvas[]).ToList();

            foreach (var canvas in allCanvases)
            {
                if (!canvas.gameObject.activeInHierarchy) { continue; }

                Canvas.ForceUpdateCanvases();
                // Two flips return each canvas to its original active state. They run back to back
                // inside the same frame.
                canvas.gameObject.SetActive (!canvas.gameObject.activeSelf);
                canvas.gameObject.SetActive (!canvas.gameObject.activeSelf);
            }
        }
    }
}
