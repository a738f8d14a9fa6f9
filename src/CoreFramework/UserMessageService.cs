using System;
using System.Collections.Generic;

namespace CoreFramework
{
	/// <summary>
	/// The player's news from the game's server, fetched once connected and shown one at a time in the
	/// news popup. Each message may carry an amount, handed to the caller when its popup is dismissed.
	/// </summary>
	public class UserMessageService : Service
	{
		private List<Backends.GameServerStub.Message> m_messages = new List<Backends.GameServerStub.Message>();

		public override void OnCompleteInitialisation()
		{
			GlobalDirector.Service<ConnectionService>().CallWhenConnected(() =>
				Backends.GameServerStub.FetchNews(news => m_messages.AddRange(news)));
		}

		public bool HasNews()
		{
			return m_messages.Count > 0;
		}

		public void DisplayFirstMessage(Action<int> onDismissed)
		{
			var message = m_messages[0];
			m_messages.RemoveAt(0);

			var popup = GlobalDirector.Service<PopupService>().QueuePopup(PopupIdentifiers.k_popupGameNews);
			popup.SetHeaderText(message.m_title);
			popup.SetBodyText(message.m_body);
			popup.OnPopupDismissed += view => onDismissed.SafeInvoke(message.m_amount);
		}
	}
}
