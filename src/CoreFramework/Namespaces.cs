// CharacterFactory and CharacterInfoView import CoreFramework.FSM, TrainPoseView imports
// CoreFramework.UI and CharacterDetailsController imports CoreFramework.Tween, but every type
// those files use is also used by files that import none of them. A using of an empty namespace
// does not compile, so each holds one marker type.

namespace CoreFramework.FSM
{
	internal static class NamespaceMarker
	{
	}
}

namespace CoreFramework.UI
{
	internal static class NamespaceMarker
	{
	}
}

namespace CoreFramework.Tween
{
	internal static class NamespaceMarker
	{
	}
}
