/*
 * Static readonly string keys for music tracks, sound effects, the two sound types and the
 * button-press sound, so callers refer to a field instead of repeating the literal value.
 */
namespace FrameworkOverlay
{
	public class AudioIdentifiers
	{
		public static readonly string k_musicMenu        		= "MenuTheme";
		public static readonly string k_musicMinigame			= "MinigameTheme";
		public static readonly string k_musicFight				= "FightTheme";
		public static readonly string k_sfxAppear        		= "Appear";
		public static readonly string k_sfxStarburst			= "Starburst";
		public static readonly string k_sfxRewardReveal  		= "RewardReveal";
		public static readonly string k_sfxCameraFlash 			= "CameraFlash";
		public static readonly string k_sfxConfidenceBoosted 	= "ConfidenceBoosted"; 
		public static readonly string k_sfxConfidenceMaxed 		= "ConfidenceMaxed";
		public static readonly string k_sfxOutfitReveal			= "OutfitReveal";
		public static readonly string k_pipOn					= "PipOn";

		public static readonly string k_sfxMinigamePoseCorrect  = "MinigamePoseCorrect";
		public static readonly string k_sfxMinigamePoseIncorrect= "MinigamePoseIncorrect";
		public static readonly string k_sfxMinigameWalkTap		= "MinigameWalkTap";
		public static readonly string k_sfxMinigameWalkStumble	= "MinigameWalkStumble";

		/// <summary>
		/// The values Music and SFX match the k_music and k_sfx prefixes of the clip fields above.
		/// Unlike those fields, these two name no single clip.
		/// </summary>
		public static readonly string k_typeMusic        = "Music";
		public static readonly string k_typeSFX          = "SFX";

		public static readonly string k_buttonPressed	 = "ButtonPressed";
	}
}
