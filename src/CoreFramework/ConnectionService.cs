using System;

namespace CoreFramework
{
	/// <summary>
	/// The connection to the game's server. Connect signs the device in and fetches the player's saved
	/// data; only then is the service connected, and the callbacks queued with CallWhenConnected run,
	/// in the order they were queued.
	/// </summary>
	public class ConnectionService : ConnectedService
	{
		public void Connect()
		{
			var loginService = GlobalDirector.Service<LoginService>();
			loginService.Login(() =>
				GlobalDirector.Service<ServerDataService>().LoadPlayerData(loginService.m_playFabID, OnConnected));
		}
	}
}
