/*
 * These are the string names of the three outfit types, used to filter and look up outfit
 * metadata.
 */
namespace JaldaZa
{
	public sealed class OutfitIdentifiers
	{
		public const string k_typeBody = "Body";
		public const string k_typeHair = "Hair";
		public const string k_typeSuit = "Suit";

		public OutfitIdentifiers()
		{
		}
	}
}
