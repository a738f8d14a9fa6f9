/*
 * Answers questions about trainings: whether one is unlocked or available, which difficulties the
 * player may choose, and how a performance value becomes a rank, training points and credits, with
 * k_maxPerformance of 1 giving the maximum. Metadata loaders supply training and league data, and
 * the progress service supplies unlock state and saving. OnCompleteInitialisation must run before
 * any other method, since it fetches all three.
 */
using CoreFramework;
using System.Collections.Generic;
using UnityEngine;

namespace JaldaZa
{
	public sealed class TrainingService : Service
	{
		public static readonly string k_defaultDifficulty = TrainingIdentifiers.k_easy;

		private const float k_maxPerformance = 1f;

		private GameProgressService m_gameProgressService = null;

		private TrainingDataLoader m_trainingDataLoader = null;
		private LeagueDataLoader m_leagueDataLoader = null;

		/// <summary>
		/// Last difficulty chosen for each training ID, held only in this dictionary.
		/// </summary>
		private Dictionary<string, string> m_lastChosenDifficulty = new Dictionary<string, string>();

		public override void OnCompleteInitialisation()
		{
			m_gameProgressService = GlobalDirector.Service<GameProgressService>();

			MetadataService metadataService = GlobalDirector.Service<MetadataService>();
			m_trainingDataLoader = metadataService.GetLoader<TrainingData>() as TrainingDataLoader;
			m_leagueDataLoader = metadataService.GetLoader<LeagueData>() as LeagueDataLoader;
		}

		public bool IsTrainingUnlocked(TrainingData trainingData)
		{
			return m_gameProgressService.IsTrainingUnlocked(trainingData.m_id);
		}

		public bool IsTrainingAvailable(TrainingData trainingData)
		{
			// Availability depends on the training's league being unlocked, separately from
			// IsTrainingUnlocked.
			return m_gameProgressService.IsLeagueUnlocked(trainingData.m_league);
		}

		public void UnlockTraining(string trainingID)
		{
			m_gameProgressService.SetTrainingUnlocked(trainingID);
			m_gameProgressService.RequestSave();
		}

		/// <summary>
		/// Falls back to easy when no choice is stored or when the stored choice is not among the
		/// difficulties available now.
		/// </summary>
		public string GetChosenDifficulty(string trainingID)
		{
			List<string> availableDifficulties = GetAvailableDifficulties(trainingID);
			string chosenDifficulty = m_lastChosenDifficulty.GetValueOrDefault(trainingID, k_defaultDifficulty);
			return availableDifficulties.Contains(chosenDifficulty) ? chosenDifficulty : k_defaultDifficulty;
		}

		public void SetChosenDifficulty(string trainingID, string difficulty)
		{
			m_lastChosenDifficulty.AddOrUpdate(trainingID, difficulty);
		}

		public List<string> GetAvailableDifficulties(string trainingID)
		{
			TrainingData trainingData = m_trainingDataLoader.GetItem(trainingID);
			return GetAvailableDifficulties(trainingData);
		}

		public int GetMaxTrainingPoints(LeagueData leagueData, string trainingID, string difficulty)
		{
			return GetTrainingPoints(leagueData, trainingID, difficulty, k_maxPerformance);
		}

		public int GetTrainingPoints(string leagueID, string trainingID, string difficulty, float performance)
		{
			LeagueData leagueData = m_leagueDataLoader.GetItem(leagueID);
			return GetTrainingPoints(leagueData, trainingID, difficulty, performance);
		}
			
		/// <summary>
		/// Scales the league's base points for the difficulty by the threshold of the rank reached,
		/// not by raw performance. For example, thresholds [0.5, 0.8, 1], performance 0.6 and base
		/// 40 give rank 1 and ceil(40 × 0.8) = 32.
		/// </summary>
		public int GetTrainingPoints(LeagueData leagueData, string trainingID, string difficulty, float performance)
		{
			TrainingData trainingData = m_trainingDataLoader.GetItem(trainingID);
			int index = GetRankIndex(trainingData, performance);
			return Mathf.CeilToInt(leagueData.m_trainingPoints[difficulty] * trainingData.m_thresholds[index]);
		}

		public int GetMaxCredits(string trainingID, string difficulty)
		{
			return GetCredits(trainingID, difficulty, k_maxPerformance);
		}

		/// <summary>
		/// Credits scale linearly with performance and round up. A difficulty missing from the
		/// rewards uses 50, so performance 0.61 gives ceil(30.5) = 31.
		/// </summary>
		public int GetCredits(string trainingID, string difficulty, float performance)
		{
			TrainingData trainingData = m_trainingDataLoader.GetItem(trainingID);
			return Mathf.CeilToInt(performance * trainingData.m_rewards.GetValueOrDefault(difficulty, 50));
		}

		/// <summary>
		/// Returns the index of the first threshold that is at least the performance. The match is
		/// inclusive, so 0.8 against [0.5, 0.8, 1] gives 1. When no threshold qualifies or the list
		/// is empty, the result is 0.
		/// </summary>
		public int GetRankIndex(TrainingData trainingData, float performance)
		{
			int index = 0;
			for (int i = 0; i < trainingData.m_thresholds.Count; ++i)
			{
				if (performance <= trainingData.m_thresholds[i])
				{
					index = i;
					break;
				}
			}
			return index;
		}

		public string GetRank(TrainingData trainingData, float performance)
		{
			int index = GetRankIndex(trainingData, performance);
			// Rankings are indexed in step with thresholds.
			return trainingData.m_rankings[index];
		}

		/// <summary>
		/// Converts performance to points using the character's league and lets the character turn
		/// them into HP. It then counts the training on both the character's stats and the global
		/// stats, saves, and returns the HP gained.
		/// </summary>
		public int TrainCharacter(CharacterModel characterModel, string trainingID, string difficulty, float performance)
		{
			int points = GetTrainingPoints(characterModel.m_league, trainingID, difficulty, performance);
			int gainedHP = characterModel.TrainHP(trainingID, points);

			characterModel.Stats.AddTraining();
			m_gameProgressService.Stats.AddTraining();
			m_gameProgressService.RequestSave();

			return gainedHP;
		}

		private List<string> GetAvailableDifficulties(TrainingData trainingData)
		{
			// Easy is always offered first. Other difficulties are added when their mapped league
			// is unlocked, and AddUnique prevents a second easy entry.
			var difficulties = new List<string>() { TrainingIdentifiers.k_easy };
			foreach (var item in trainingData.m_difficulties)
			{
				if (m_gameProgressService.IsLeagueUnlocked(item.Value))
				{
					difficulties.AddUnique(item.Key);
				}
			}

			return difficulties;
		}
	}
}
