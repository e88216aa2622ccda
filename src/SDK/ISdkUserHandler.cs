/*
 * Lists the possible user sign-in outcomes and declares the login, default-user, change, check and
 * reset operations on the current user.
 */
namespace SDK
{
	public enum UserStatus { UserSignIn, UserSignOut, NoChanges, Fail }

	public interface ISdkUserHandler
	{
		void LoginIfNeeded();
		void InitDefaultUser();
		void ChangeUser();
		void CheckUser();
		void ResetCurrentUser();
	}
}
