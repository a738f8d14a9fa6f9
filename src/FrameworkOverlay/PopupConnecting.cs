using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// The popup shown while the game signs in and connects; the startup dismisses it.
	/// </summary>
	public class PopupConnecting : PopupView
	{
	}
}
