/*
 * Holds the difficulty settings for selfie training: points for perfect and middle hits, the
 * target score, the number of attempts, the marker's travel time, ranges for zone size and start
 * position, and the middle-zone scale. The serialized defaults apply until Deserialize overwrites
 * every field from a dictionary keyed by the string constants. Read-only properties give the
 * controller access to each value.
 */
using CoreFramework.Json;
using System;
using CoreFramework;
using UnityEngine;

namespace JaldaZa
{
	[Serializable]
	public sealed class TrainSelfieData : TrainingDifficultyData
	{
		//--------------------------------------------------
		// Constants and variables
		//--------------------------------------------------

		private const string k_keyPerfectPoints = "PerfectPoints";
		private const string k_keyMiddlePoints = "MiddlePoints";
		private const string k_keyTargetPoints = "TargetPoints";
		private const string k_keyAttempts = "Attempts";
		private const string k_keyTravelTime = "TravelTime";
		private const string k_keySizeMin = "SizeMin";
		private const string k_keySizeMax = "SizeMax";
		private const string k_keyPosMin = "PosMin";
		private const string k_keyPosMax = "PosMax";
		private const string k_keyMiddleScale = "MiddleScale";

		/// <summary>
		/// Added to the score when the snap lands in the perfect zone.
		/// </summary>
		[SerializeField] private int m_perfectPoints = 10;
		[SerializeField] private int m_middlePoints = 5;
		/// <summary>
		/// Divisor for performance: with the defaults, ten perfect snaps of 10 points reach exactly
		/// 100, a performance of 1.
		/// </summary>
		[SerializeField] private int m_targetPoints = 100;
		[SerializeField] private int m_attempts = 10;

		/// <summary>
		/// Seconds for the marker to sweep once from 0 to 1 across the track.
		/// </summary>
		[SerializeField] private float m_travelTime = 0.75f;
		
		/// <summary>
		/// Bounds for the perfect zone's width as a fraction of the track.
		/// </summary>
		[SerializeField] private float m_sizeMin = 0.05f;
		[SerializeField] private float m_sizeMax = 0.1f;
		
		/// <summary>
		/// Bounds for the perfect zone's left edge; with PosMax 0.8 and SizeMax 0.1 the right edge
		/// reaches at most 0.9, so the defaults stay on the track.
		/// </summary>
		[SerializeField] private float m_posMin = 0.1f;
		[SerializeField] private float m_posMax = 0.8f;
		
		/// <summary>
		/// Middle-zone width as a multiple of the perfect-zone width, split equally on both sides.
		/// </summary>
		[SerializeField] private float m_middleScale = 3f;
		
		public int PerfectPoints
		{
			get
			{
				return m_perfectPoints;
			}
		}
		
		public int MiddlePoints
		{
			get
			{
				return m_middlePoints;
			}
		}
		
		public int TargetPoints
		{
			get
			{
				return m_targetPoints;
			}
		}
		
		public int Attempts
		{
			get
			{
				return m_attempts;
			}
		}
		
		public float TravelTime
		{
			get
			{
				return m_travelTime;
			}
		}
		
		public float SizeMin
		{
			get
			{
				return m_sizeMin;
			}
		}
		
		public float SizeMax
		{
			get
			{
				return m_sizeMax;
			}
		}
		
		public float PosMin
		{
			get
			{
				return m_posMin;
			}
		}
		
		public float PosMax
		{
			get
			{
				return m_posMax;
			}
		}
		
		public float MiddleScale
		{
			get
			{
				return m_middleScale;
			}
		}
		
		//--------------------------------------------------
		// Methods
		//--------------------------------------------------

		public override void Deserialize(object data)
		{
			// Every field is assigned here, so the inspector defaults remain only while
			// Deserialize has not been called.
			var dict = data.AsDictionary();
			
			m_perfectPoints = dict.GetInt(k_keyPerfectPoints);
			m_middlePoints = dict.GetInt(k_keyMiddlePoints);
			m_targetPoints = dict.GetInt(k_keyTargetPoints);
			m_attempts= dict.GetInt(k_keyAttempts);
			
			m_travelTime= dict.GetFloat(k_keyTravelTime);
			
			m_sizeMin = dict.GetFloat(k_keySizeMin);
			m_sizeMax = dict.GetFloat(k_keySizeMax);
			
			m_posMin = dict.GetFloat(k_keyPosMin);
			m_posMax = dict.GetFloat(k_keyPosMax);
			
			m_middleScale = dict.GetFloat(k_keyMiddleScale);
		}
		
	} // class TrainSelfieData
} // namespace JaldaZa
