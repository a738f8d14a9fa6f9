/*
 * Currency IDs and bank storage keys as const strings. Their values are copied into using code at
 * compile time, so other assemblies pick up a changed value only after they are rebuilt.
 */
namespace FrameworkOverlay
{
	public class OverlayBankIdentifiers
	{		
		public const string k_realMoney       = "RM";
		public const string k_currencyPremium = "premium";
		public const string k_currencyTrainingToken = "trainingToken";
		public const string k_currencyTrainingPoints = "trainingPoints";
		public const string k_currencyAP = "AP";
		public const string k_currencyCredits = "credits";
		public const string k_currencyPotential = "potential";
		
		public const string k_overlayBank   = "OverlayBank";
		public const string k_keyConversion = "Conversion";
		public const string k_keyBank 		= "Bank";
	}
}
