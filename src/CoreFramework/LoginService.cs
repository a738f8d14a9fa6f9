using System;

namespace CoreFramework
{
	/// <summary>
	/// Signs the device in to the game's server; m_playFabID is the player's id once signed in.
	/// </summary>
	public class LoginService : Service
	{
		public string m_playFabID = string.Empty;

		public void Login(Action onLoggedIn)
		{
			Backends.GameServerStub.SignInWithDevice(playerID =>
			{
				m_playFabID = playerID;
				onLoggedIn.SafeInvoke();
			});
		}
	}
}
