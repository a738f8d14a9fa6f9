/*
 * Holds one character's saved state: identity, league, name, index, current and maximum HP with a
 * temporary boost, stats, outfit and scale. SetCharacterData seeds these fields from a
 * CharacterData metadata record. Deserialize looks that record up by the saved ID, then overwrites
 * the seeded values with the saved ones. The increase, decrease and boost methods raise
 * OnCurrentHPChanged or OnMaxHPChanged so listeners can refresh; SetCharacterData and Deserialize
 * change HP without raising them. The pending fields are only read by the percentage getters and
 * are neither saved nor loaded.
 */
using CoreFramework;
using System;
using System.Collections.Generic;
using UnityEngine;
using CoreFramework.Json;

namespace JaldaZa
{
	public sealed class CharacterModel : ISerializable
	{
		//-----------------------------------------------
		// Constants
		//-----------------------------------------------

		private const string k_keyID         = "ID";
		private const string k_keyName       = "Name";
		private const string k_keyIndex      = "Index";
		private const string k_keyCurrentHP  = "Current";
		private const string k_keyMaxHP      = "Max";
		private const string k_keyStats      = "Stats";
		private const string k_keyOutfit     = "Outfit";
		private const string k_keyLeague     = "League";
		private const string k_keyScale      = "Scale";
		private const string k_keyBoost      = "Boost";

		private const float k_sellPercentage = 0.1f;


		//-----------------------------------------------
		// Public Properties
		//-----------------------------------------------

		public string m_id { get; set; }
		public string m_league { get; private set; }
		public string m_name { get; private set; }

		public int m_index { get; private set; }

		public int m_currentHP { get; private set; }
		public int m_maxHP { get; private set; }

		/// <summary>
		/// The percentage getters below subtract the pending amounts; nothing in this class sets
		/// them.
		/// </summary>
		public int m_pendingHP;
		public int m_pendingMaxHP;
		public int m_boostHP;

		private OutfitModel m_outfit;

		public float m_scale = 1f;

		public bool m_progressionCharacter = true;

		private StatsModel m_stats = new StatsModel();

		public CharacterData m_characterData { get; private set; }
		public StatsModel Stats { get { return m_stats; } }
		public OutfitModel Outfit { get { return m_outfit; } }

		public event Action OnCurrentHPChanged;
		public event Action OnMaxHPChanged;

		
		//-----------------------------------------------
		// Public methods
		//-----------------------------------------------
		
		public void SetCharacterData(CharacterData characterData)
		{
			// Resets identity, HP, league, name, scale and outfit from the metadata. Both HP
			// values start at m_baseHP, and m_outfit is set from Clone() of the record's default
			// outfit.
			m_characterData = characterData;

			m_id = characterData.m_id;
			m_currentHP = characterData.m_baseHP;
			m_maxHP = characterData.m_baseHP;
			m_league = characterData.m_league;
			m_name = characterData.m_name;
			m_scale = characterData.m_scale;
			m_outfit = m_characterData.m_defaultOutfit.Clone();
		}

		public void SetIndex(int index)
		{
			m_index = index;
		}

		public void SetLeague(string leagueID)
		{
			m_league = leagueID;
		}

		public void ResetBoost()
		{
			// Takes the stored boost back off both values, clamped at zero; e.g. current 30, max
			// 50, boost 10 gives 20 and 40.
			m_currentHP = Mathf.Max(0, m_currentHP - m_boostHP);
			m_maxHP = Mathf.Max(0, m_maxHP - m_boostHP);

			m_boostHP = 0;

			OnCurrentHPChanged.SafeInvoke();
			OnMaxHPChanged.SafeInvoke();
		}

		public void BoostHP(int boost)
		{
			// The boost is stored so ResetBoost can remove the same amount later; a negative boost
			// lowers both values, clamped at zero.
			m_boostHP = boost;

			m_currentHP = Mathf.Max(0, m_currentHP + m_boostHP);
			m_maxHP = Mathf.Max(0, m_maxHP + m_boostHP);

			OnCurrentHPChanged.SafeInvoke();
			OnMaxHPChanged.SafeInvoke();
		}

		public int IncreaseCurrentHP(int value = 1)
		{
			// Adds at most the gap up to the maximum and returns what was actually added; e.g. max
			// 50, current 45, value 10 adds and returns 5.
			int amountUsed = Mathf.Min(value, m_maxHP - m_currentHP);

			m_currentHP += amountUsed;

			OnCurrentHPChanged.SafeInvoke();

			return amountUsed;
		}

		public void DecreaseCurrentHP(int value = 1)
		{
			// Clamped at zero rather than going negative, so IsDepleted can test for exactly 0.
			m_currentHP -= value;

			if (m_currentHP < 0)
				m_currentHP = 0;

			OnCurrentHPChanged.SafeInvoke();
		}

		public void SetName(string newName)
		{
			m_name = newName;
		}
		
		public void IncreaseMaxHP(int value = 1)
		{
			m_maxHP += value;

			OnMaxHPChanged.SafeInvoke();
		}

		public int TrainHP(string trainingID, int value = 1)
		{
			return IncreaseCurrentHP(value);
		}

		public float GetCurrentNonBoostedPercentage()
		{
			// Like GetCurrentHPPercentage, but also removes the boost from the current value while
			// the divisor still includes it.
			return (float)(m_currentHP - m_boostHP - m_pendingHP - m_pendingMaxHP) / (m_maxHP - m_pendingMaxHP);
		}

		public float GetCurrentHPPercentage()
		{
			// Removes pending amounts from both sides; e.g. current 40, pendingHP 5, pendingMaxHP
			// 5, max 50 gives 30 / 45, about 0.67.
			return (float)(m_currentHP - m_pendingHP - m_pendingMaxHP) / (m_maxHP - m_pendingMaxHP);
		}

		public float GetPrePendingHPPercentage()
		{
			return (float)(m_currentHP - m_pendingHP) / m_maxHP;
		}

		public int GetTrainingNeeded()
		{
			return m_maxHP - m_currentHP;
		}

		public float GetTrainingNeededPercentage()
		{
			return ((float)GetTrainingNeeded() / m_maxHP);
		}

		public bool IsDepleted()
		{
			return m_currentHP == 0;
		}

		public bool IsFullyRecovered()
		{
			return m_currentHP == m_maxHP;
		}

		public bool IsMaxedOut()
		{
			return m_currentHP == m_maxHP;
		}

		public void SetOutfit(OutfitModel outfit)
		{
			m_outfit = outfit.Clone();
		}

		public object Serialize()
		{
			// Pending values and m_progressionCharacter are not written, and the outfit key is
			// added only when an outfit exists.
			JsonDictionary characterData = new JsonDictionary
			{
				{ k_keyID,        m_id },
				{ k_keyIndex,     m_index },
				{ k_keyName,      m_name },
				{ k_keyCurrentHP, m_currentHP },
				{ k_keyMaxHP,     m_maxHP },
				{ k_keyStats,     m_stats.Serialize() },
				{ k_keyLeague,    m_league },
				{ k_keyScale,     m_scale },
				{ k_keyBoost,     m_boostHP }
			};

			if (m_outfit != null)
			{
				characterData.Add(k_keyOutfit, m_outfit.Serialize());
			}

			return characterData;
		}

		public void Deserialize(object data)
		{
			Dictionary<string, object> rawData = JsonWrapper.AsDictionary(data);
			
			m_id = rawData.GetString(k_keyID);
			
			// SetCharacterData must run before the saved values are read: it seeds the defaults
			// and sets m_outfit, which the outfit key below deserializes into.
			MetadataLoader<CharacterData> characterDataLoader = GlobalDirector.Service<MetadataService>().GetLoader<CharacterData>();
			SetCharacterData(characterDataLoader.GetItem(m_id));

			m_index = rawData.GetInt(k_keyIndex);
			
			m_currentHP = rawData.GetInt(k_keyCurrentHP);
			m_maxHP = rawData.GetInt(k_keyMaxHP);

			// Defaults to 0 when the boost key is absent.
			m_boostHP = JsonWrapper.AsInt(JsonWrapper.GetValueOrDefault(rawData, k_keyBoost, 0));

			// When any of these keys is missing, the value seeded from metadata is kept.
			if (rawData.ContainsKey(k_keyName))
			{
				// Check if name has been "set"
				m_name = rawData.GetString(k_keyName);
			}
			if (rawData.ContainsKey(k_keyStats))
			{
				m_stats.Deserialize(rawData[k_keyStats]);
			}
			if (rawData.ContainsKey(k_keyScale))
			{
				m_scale = rawData.GetFloat(k_keyScale);
			}
			if (rawData.ContainsKey(k_keyOutfit))
			{
				m_outfit.Deserialize(rawData[k_keyOutfit]);
			}
			if (rawData.ContainsKey(k_keyLeague))
			{
				m_league = rawData.GetString(k_keyLeague);
			}
		}
	}
}
