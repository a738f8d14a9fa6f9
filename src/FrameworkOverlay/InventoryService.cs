using CoreFramework;

namespace FrameworkOverlay
{
	/// <summary>
	/// The player's inventory. The game registers it but keeps its items in its own services.
	/// </summary>
	public sealed class InventoryService : Service
	{
	}
}
