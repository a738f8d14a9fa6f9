/*
 * Holds one difficulty setting for the walking mini-game: tap and drift speeds, background scroll
 * speed, timing of zone changes, range of zone positions and sizes, session length and walk
 * animation variant. Inspector values give the defaults. Deserialize replaces every field from a
 * JSON dictionary, and the controller reads the values only through the getters.
 */
using CoreFramework;
using CoreFramework.Json;
using System.Collections.Generic;
using UnityEngine;

namespace JaldaZa
{
	[System.Serializable]
	public sealed class TrainWalkData : TrainingDifficultyData
	{
		private const string k_keyWalkSpeed = "WalkSpeed";
		private const string k_keyIdleSpeed = "IdleSpeed";
		private const string k_keyParallaxSpeed = "ParallaxSpeed";
		private const string k_keyChangeIntervals = "ChangeIntervals";
		private const string k_keyChangeDuration = "ChangeDuration";
		private const string k_keySafeSizeMin = "SafeSizeMin";
		private const string k_keySafeSizeMax = "SafeSizeMax";
		private const string k_keySafePosMin = "SafePosMin";
		private const string k_keySafePosMax = "SafePosMax";
		private const string k_keyTrainingTime = "TrainingTime";
		private const string k_keyWalkVariant = "WalkVariant";

		/// <summary>
		/// Added to the 0..1 player position on each tap.
		/// </summary>
		[SerializeField] private float m_walkSpeed = 0.1f;
		/// <summary>
		/// Subtracted per second, scaled by frame time, whenever no tap happened.
		/// </summary>
		[SerializeField] private float m_idleSpeed = 0.4f;
		[SerializeField] private float m_parallaxSpeed = 2.0f;
		/// <summary>
		/// Seconds between starts of zone changes. ChangeDuration is how long each change takes to
		/// tween.
		/// </summary>
		[SerializeField] private float m_changeIntervals = 3.0f;
		[SerializeField] private float m_changeDuration = 2.0f;
		
		/// <summary>
		/// Zone width is drawn from SafeSizeMin..SafeSizeMax and its lower edge from
		/// SafePosMin..SafePosMax. The sum is clamped to 1, so a zone starting late can end up
		/// narrower than SafeSizeMin.
		/// </summary>
		[SerializeField] private float m_safeSizeMin = 0.25f;
		[SerializeField] private float m_safeSizeMax = 0.45f;
		[SerializeField] private float m_safePosMin = 0.0f;
		[SerializeField] private float m_safePosMax = 0.75f;

		[SerializeField] private float m_trainingTime = 20.0f;

		[SerializeField] private int m_walkVariant = 0;

		public float WalkSpeed { get { return (m_walkSpeed); } }
		public float IdleSpeed { get { return (m_idleSpeed); } }
		/// <summary>
		/// Returned negated, so the configured value can be positive while the parallax layers
		/// receive a negative speed: 2.0 becomes -2.0.
		/// </summary>
		public float ParallaxSpeed { get { return (-m_parallaxSpeed); } }
		public float ChangeIntervals { get { return (m_changeIntervals); } }
		public float SafeSizeMin { get { return (m_safeSizeMin); } }
		public float SafeSizeMax { get { return (m_safeSizeMax); } }
		public float SafePosMin { get { return (m_safePosMin); } }
		public float SafePosMax { get { return (m_safePosMax); } }
		public float TrainingTime { get { return (m_trainingTime); } }
		public float ChangeDuration { get { return (m_changeDuration); } }
		public int WalkVariant { get { return (m_walkVariant); } }

		public override void Deserialize(object data)
		{
			// The JSON must be an object. Each key below overwrites its field, so the record takes
			// its values from the payload, not the inspector defaults.
			Dictionary<string, object> dictionary = JsonWrapper.AsDictionary(data);

			m_walkSpeed = dictionary.GetFloat(k_keyWalkSpeed);
			m_idleSpeed = dictionary.GetFloat(k_keyIdleSpeed);
			m_parallaxSpeed = dictionary.GetFloat(k_keyParallaxSpeed);
			m_changeIntervals = dictionary.GetFloat(k_keyChangeIntervals);
			m_safeSizeMin = dictionary.GetFloat(k_keySafeSizeMin);
			m_safeSizeMax = dictionary.GetFloat(k_keySafeSizeMax);
			m_safePosMin = dictionary.GetFloat(k_keySafePosMin);
			m_safePosMax = dictionary.GetFloat(k_keySafePosMax);
			m_trainingTime = dictionary.GetFloat(k_keyTrainingTime);
			m_changeDuration = dictionary.GetFloat(k_keyChangeDuration);

			m_walkVariant = dictionary.GetInt(k_keyWalkVariant);
		}
	}
}
