/*
 * Holds the body, hair and suit indexes a character wears, and converts them to and from a JSON
 * dictionary under the keys Body, Hair and Suit. On deserialising, a missing key gives 0. The
 * class also builds id strings by joining the type name and index, for example "Suit4", and
 * resource paths under Outfits/, for example "Outfits/Suit4". Clone copies the three indexes into
 * a new model.
 */
using System.Collections.Generic;

using CoreFramework.Json;

namespace JaldaZa
{
	public sealed class OutfitModel : ISerializable
	{
		const string k_keyBody = "Body";
		const string k_keyHair = "Hair";
		const string k_keySuit = "Suit";

		const string k_IDFormat = "{0}{1}";
		/// <summary>
		/// Path strings are the id prefixed with "Outfits/", so index 4 of Suit gives
		/// "Outfits/Suit4".
		/// </summary>
		static readonly string k_pathFormat = "Outfits/{0}{1}";

		public int m_bodyIndex;
		public int m_hairIndex;
		public int m_suitIndex;

		public OutfitModel()
		{
		}

		public OutfitModel Clone()
		{
			return new OutfitModel { m_bodyIndex = this.m_bodyIndex, m_hairIndex = this.m_hairIndex, m_suitIndex = this.m_suitIndex };
		}

		#region Serialization

		public object Serialize()
		{
			return new JsonDictionary
			{
				{ OutfitModel.k_keyBody, m_bodyIndex },
				{ OutfitModel.k_keyHair, m_hairIndex },
				{ OutfitModel.k_keySuit, m_suitIndex },
			};
		}

		public void Deserialize(object data)
		{
			var jsonData = JsonWrapper.AsDictionary(data);

			// Each part falls back to 0 when its key is missing, so a partial save still produces
			// a full outfit.
			m_bodyIndex = JsonWrapper.AsInt(jsonData.GetValueOrDefault(OutfitModel.k_keyBody, 0));
			m_hairIndex = JsonWrapper.AsInt(jsonData.GetValueOrDefault(OutfitModel.k_keyHair, 0));
			m_suitIndex = JsonWrapper.AsInt(jsonData.GetValueOrDefault(OutfitModel.k_keySuit, 0));
		}

		#endregion

		#region Outfit Strings

		public string GetBodyID()
		{
			return string.Format(OutfitModel.k_IDFormat, OutfitModel.k_keyBody, m_bodyIndex);
		}

		public string GetBodyPath()
		{
			return string.Format(OutfitModel.k_pathFormat, OutfitModel.k_keyBody, m_bodyIndex);
		}

		public string GetHairID()
		{
			return string.Format(OutfitModel.k_IDFormat, OutfitModel.k_keyHair, m_hairIndex);
		}

		public string GetHairPath()
		{
			return string.Format(OutfitModel.k_pathFormat, OutfitModel.k_keyHair, m_hairIndex);
		}

		public string GetSuitID()
		{
			return string.Format(OutfitModel.k_IDFormat, OutfitModel.k_keySuit, m_suitIndex);
		}

		public string GetSuitPath()
		{
			return GetSuitPath(m_suitIndex);
		}

		public static string GetSuitPath(int suitIndex)
		{
			return string.Format(OutfitModel.k_pathFormat, OutfitModel.k_keySuit, suitIndex);
		}

		/// <summary>
		/// This overload inserts a name in place of a number, so "Gold" gives "Outfits/SuitGold".
		/// </summary>
		public static string GetSuitPath(string suitName)
		{
			return string.Format(OutfitModel.k_pathFormat, OutfitModel.k_keySuit, suitName);
		}

		#endregion
	}
}
