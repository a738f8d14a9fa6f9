/*
 * String keys whose values all start with Tutorial_, covering points from game start and the menu
 * through fights, fight results, leagues, confidence and outfits. As static readonly fields they
 * are read at run time, so callers get a changed value without being recompiled.
 */
namespace JaldaZa
{
	public sealed class FirstEncountersIdentifiers 
	{
		public static readonly string k_gameStarted		   = "Tutorial_StartGame";
		public static readonly string k_menu			   = "Tutorial_Menu";
		public static readonly string k_characterDetails   = "Tutorial_CharacterDetails";
		public static readonly string k_firstTraining	   = "Tutorial_FirstTraining";
		public static readonly string k_newSuit 		   = "Tutorial_NewSuit";
		public static readonly string k_makeover 		   = "Tutorial_Makeover";
		public static readonly string k_fight 			   = "Tutorial_Fight";
		public static readonly string k_fightIconWin	   = "Tutorial_FightIconWin";
		public static readonly string k_fightIconLose	   = "Tutorial_FightIconLose";
		public static readonly string k_leagues			   = "Tutorial_Leagues";
		public static readonly string k_fullConfidence     = "Tutorial_FullConfidence";
		public static readonly string k_changeOutfit	   = "Tutorial_ChangeOutfit";
	}
}
