/*
 * Declares a MonoBehaviour with no fields or behaviour.
 */
using WelmeLin.Database;
using UnityEngine;
using WelmeLin.Utils;

namespace WelmeLin.UserProfile
{
    public class UserProfileManager : MonoBehaviour
    {

    }
}
