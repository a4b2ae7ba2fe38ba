/*
 * Declares a class implementing IUserProfileProvider with no members.
 */
using WelmeLin.Database;
using WelmeLin.Utils;

namespace WelmeLin.UserProfile
{
    public class DatabaseProfileProvider : IUserProfileProvider
    {
    }
}
