/*
 * Collects the scene names the game uses as static readonly strings, so scene code can refer to
 * one shared field rather than repeat a literal. Because the fields are static readonly and not
 * const, their values are read from this class at run time instead of being copied into each
 * caller when it compiles.
 */
namespace FrameworkOverlay
{
    public class SceneIdentifiers
    {
        public static readonly string k_mainMenu = "MainMenu";
        public static readonly string k_shop = "Shop";
        public static readonly string k_settings = "Settings";
        public static readonly string k_characterDetails = "CharacterDetails";
        public static readonly string k_spin = "Spin";
        public static readonly string k_leagues = "Leagues";
        public static readonly string k_leagueDone = "LeagueDone";
        public static readonly string k_newJob = "NewJob";
        public static readonly string k_toybox = "Toybox";
        public static readonly string k_trophies = "Trophies";
        public static readonly string k_fightChoice = "FightChoice";
        public static readonly string k_fight = "Fight";
        public static readonly string k_training = "Training";
        public static readonly string k_customise = "Customise";
        public static readonly string k_rewards = "Rewards";
        public static readonly string k_reviewAI = "Debug_AI";
        public static readonly string k_overlay = "FrameworkOverlay";
        public static readonly string k_startup = "Startup";
    }
}
