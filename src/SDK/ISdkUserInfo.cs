/*
 * Exposes the current user's numeric id, string UID, validity and sign-in state, a user object
 * cast to a class type, and the user name.
 */
namespace SDK
{
	public interface ISdkUserInfo
	{
		int CurrentUserId { get; }
		string CurrentUserUID { get; }

		bool IsCurrentUserValid { get; }
		bool IsCurrentUserSignedIn { get; }

		T GetCurrentUser<T>() where T : class;

		string GetUserName();
	}
}
