using UnityEngine;

namespace WelmeLin.Utils
{
    /// <summary>
    /// The one instance of a manager in the scene, found on first use; null while there is none.
    /// </summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                }

                return _instance;
            }
        }
    }
}
