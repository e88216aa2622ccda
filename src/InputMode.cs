/// <summary>
/// Enumerates input device kinds, with NONE first, so it is the enum's default zero value.
/// </summary>
public enum InputMode
{
	NONE,
	KeyboardAndMouse,
	Gamepad,
	XBoxController,
	PSController
}
