using UnityEngine;

namespace WelmeLin.Utils
{
    /// <summary>
    /// Marks an object that sequence toggles may turn off but never on.
    /// </summary>
    public class DontAllowSetActiveTrue : MonoBehaviour
    {
    }
}
