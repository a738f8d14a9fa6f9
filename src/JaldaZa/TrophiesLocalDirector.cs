/*
 * Starts the trophies scene once a connection is available by building its controller. Any exit
 * scene is passed on once and cleared, and the requested league ID is cleared after the controller
 * has read it.
 */
using CoreFramework;
using FrameworkOverlay;
using UnityEngine;

namespace JaldaZa
{
	public sealed class TrophiesLocalDirector : LocalDirector
	{
		public static string s_leagueID = string.Empty;

		public static string s_exitSceneID = null;

		[SerializeField]
		private TrophiesView m_view = null;

		protected override void OnRegisteringLocalServices()
		{
		}

		protected override void StartInitialisedState()
		{
			ConnectionService connectionService = GlobalDirector.Service<ConnectionService>();

			connectionService.CallWhenConnected(delegate
			{
				var controller = new TrophiesController(this, m_view);

				if (s_exitSceneID != null)
				{
					controller.SetExitScene(s_exitSceneID);
					s_exitSceneID = null;
				}

				// The controller's constructor has already used s_leagueID, so clearing it makes
				// later visits fall back to the remembered index.
				s_leagueID = string.Empty;
			});
		}
	}
}
