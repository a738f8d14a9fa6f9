/*
 * Names the layout modes a background can take.
 */
namespace CoreFramework
{
	public enum BackgroundType
	{
		Stretch,
		Tiled,
		Fill,
		Fit
	}
}
