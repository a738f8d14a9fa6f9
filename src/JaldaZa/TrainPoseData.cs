/*
 * Holds the pose minigame's tuning values. They start from serialized defaults, Deserialize
 * replaces them from a JSON object keyed by the constant names, and the properties expose them
 * read-only.
 */
using System;
using CoreFramework;
using CoreFramework.Json;
using UnityEngine;

namespace JaldaZa
{
	[Serializable]
	public sealed class TrainPoseData : TrainingDifficultyData
	{
		private const string k_keyButtonAmount = "ButtonAmount";
		private const string k_keyTargetPoints = "TargetPoints";
		private const string k_keyChangeIntervalMin = "ChangeIntervalMin";
		private const string k_keyChangeIntervalMax = "ChangeIntervalMax";
		private const string k_keyValidTouch = "ValidTouch";
		private const string k_keyMistakeTouch = "MistakeTouch";
		private const string k_keyTrainingTime = "TrainingTime";

		[SerializeField]
		private int m_buttonAmount = 3;
		[SerializeField]
		private int m_targetPoints = 5;

		/// <summary>
		/// Bounds in seconds for the random delay before the highlighted button changes.
		/// </summary>
		[SerializeField]
		private float m_changeIntervalMin = 0.5f;
		[SerializeField]
		private float m_changeIntervalMax = 2f;
		/// <summary>
		/// Signed progress steps on a 0 to 1 scale: by default a correct tap adds 0.15 and a
		/// mistake subtracts 0.15.
		/// </summary>
		[SerializeField]
		private float m_validTouch = 0.15f;
		[SerializeField]
		private float m_mistakeTouch = -0.15f;
		/// <summary>
		/// Round length in seconds.
		/// </summary>
		[SerializeField]
		private float m_trainingTime = 30f;

		public int ButtonAmount { get { return m_buttonAmount; } }
		public int TargetPoints { get { return m_targetPoints; } }
		public float ChangeIntervalMin { get { return m_changeIntervalMin; } }
		public float ChangeIntervalMax { get { return m_changeIntervalMax; } }
		public float ValidTouch { get { return m_validTouch; } }
		public float MistakeTouch { get { return m_mistakeTouch; } }
		public float TrainingTime { get { return m_trainingTime; } }

		/// <summary>
		/// Reads all seven values under their keys, so each default is replaced by whatever GetInt
		/// or GetFloat returns for that key.
		/// </summary>
		public override void Deserialize(object data)
		{
			var json = data.AsDictionary(true);
			m_buttonAmount = json.GetInt(k_keyButtonAmount);
			m_targetPoints = json.GetInt(k_keyTargetPoints);
			m_changeIntervalMin = json.GetFloat(k_keyChangeIntervalMin);
			m_changeIntervalMax = json.GetFloat(k_keyChangeIntervalMax);
			m_validTouch = json.GetFloat(k_keyValidTouch);
			m_mistakeTouch = json.GetFloat(k_keyMistakeTouch);
			m_trainingTime = json.GetFloat(k_keyTrainingTime);
		}
	}
}
