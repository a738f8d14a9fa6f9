/*
 * Creates the toybox controller once a connection is available, and holds static values that other
 * scenes set before switching here.
 */
using UnityEngine;

using CoreFramework;
using FrameworkOverlay;

namespace JaldaZa
{
	public sealed class ToyboxLocalDirector : LocalDirector
	{
		//--- Static Members ---//
		public static string s_exitSceneID;
		/// <summary>
		/// -1 means nothing is pending; CreateCharacter applies a value of 0 or more once, then
		/// sets it back to -1.
		/// </summary>
		public static int s_hairIndex = -1;
		public static int s_suitIndex = -1;

		//--- Members ---//
		[SerializeField]
		private ToyboxView m_view;

		//----- Methods -----//
		public ToyboxLocalDirector() { }

		protected override void OnRegisteringLocalServices() { }

		protected override void StartInitialisedState()
		{
			CoreFramework.GlobalDirector.Service<ConnectionService>().CallWhenConnected(() =>
			{
				ToyboxController controller = new ToyboxController(this, m_view);
				// A set exit scene is applied once, then cleared.
				if (s_exitSceneID != null)
				{
					controller.SetExitScene(s_exitSceneID);
					s_exitSceneID = null;
				}
			});
		}
	}
}
