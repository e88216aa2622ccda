/*
 * Declares window open and close animations, where closing takes a callback to run when the close
 * animation ends.
 */
using System;

namespace Windows.Core.Abstractions
{
	public interface IWindowAnimation
	{
		void OnOpen();
		void OnClose(Action endAnimationCallback);
	}
}
