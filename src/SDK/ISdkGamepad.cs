/*
 * Declares a boolean gamepad check supplied by the SDK layer.
 */
namespace SDK
{
	public interface ISdkGamepad
	{
		bool CheckGamepad();
	}
}
