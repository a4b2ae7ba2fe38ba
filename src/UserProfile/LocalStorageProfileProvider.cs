/*
 * Declares a class implementing IUserProfileProvider with no members.
 */
using WelmeLin.Database;
using WelmeLin.Utils;
using UnityEngine;

namespace WelmeLin.UserProfile
{
    public class LocalStorageProfileProvider : IUserProfileProvider
    {
    }
}
