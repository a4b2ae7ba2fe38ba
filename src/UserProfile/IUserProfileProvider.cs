/*
 * Empty interfaces for a user profile provider and a user profile model.
 */
namespace WelmeLin.UserProfile
{
    public interface IUserProfileProvider
    {
    }
}

namespace WelmeLin.Database.Models
{
    public interface IUserProfile
    {
    }
}
