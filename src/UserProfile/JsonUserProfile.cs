/*
 * Declares a class implementing IUserProfile with no members.
 */
using WelmeLin.Database.Models;

namespace WelmeLin.UserProfile
{
    public class JsonUserProfile : IUserProfile
    {
    }
}
