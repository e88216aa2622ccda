/*
 * Declares an early sign-in step returned as an IEnumerator, so it can run as a Unity coroutine.
 */
using System.Collections;

namespace SDK
{
	public interface ISdkEarlySignIn
	{
		IEnumerator SignIn();
	}
}
