using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// Resource loading service. The game registers it but loads through ResourceUtils.
	/// </summary>
	public sealed class ResourceService : Service
	{
	}
}
