/*
 * Declares a platform SDK whose Init takes the parent controller and a request callback and
 * returns success, plus nickname, ID, update, destroy and quit calls.
 */
using UnityEngine;
using System;

namespace SDK
{
	public interface ISdk
	{
		bool Init(SdkController parent, Action onRequestReceived);
		string Nickname();
		string ID();
		void Update();
		void Destroy();
		void Quit();
	}
}
