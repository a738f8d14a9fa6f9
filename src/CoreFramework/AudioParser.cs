/*
 * Reads an AudioSource clip's sample data in a coroutine and averages its interleaved channels
 * into one mono value per sample frame, so values can then be looked up by the source's playback
 * position. ParseAudio starts the work, and its callback runs only once averaging is done. Until
 * then every lookup returns 0. Dispose stops the parse coroutine.
 */
using System;
using System.Collections;

using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Parse audio file and provide map to the sample of the audio timestep
	/// Useful for synchronising audio with animations
	/// </summary>
	public sealed class AudioParser : IDisposable
	{
		private float[] 	m_samples 		= null;
		private AudioSource m_source		= null;

		private bool m_initialised		= false;

		private Coroutine	m_coroutine	= null;

		public AudioParser() {}

		public void Dispose()
		{
			m_coroutine.Stop();
		}

		public Coroutine ParseAudio(AudioSource audioSource, System.Action callback)
		{
			return m_coroutine = GlobalDirector.ExecuteCoroutine(ParseAudioInternal(audioSource, () =>
				{
					// The source and the flag are set only after parsing finishes, so lookups made
					// while parsing is still running return 0.
					m_source 		= audioSource;
					m_initialised 	= true;

					callback.SafeInvoke();
				}));
		}

		public float GetCurrentSample()
		{
			float sample = 0f;
			if(m_initialised)
			{
				sample = GetSample(m_source.timeSamples);
			}
			return sample;
		}

		public float GetCurrentSampleAbs()
		{
			return Mathf.Abs(GetCurrentSample());
		}

		public float GetSample(int sampleTime)
		{
			float sample = 0;
			if(m_initialised && m_samples.Length > sampleTime)
			{
				sample = m_samples[sampleTime];
			}
			return sample;
		}

		private IEnumerator ParseAudioInternal(AudioSource audioSource, System.Action callback)
		{
			float[] samples = new float[audioSource.clip.samples * audioSource.clip.channels];
			audioSource.clip.GetData(samples, 0);

			yield return null;

			m_samples = new float[audioSource.clip.samples];

			int numProcessed = 0;
			float combinedChannelAverage = 0;

			for(int i = 0; i < samples.Length; i++)
			{
				combinedChannelAverage += samples[i];

				// Samples are interleaved per frame. For stereo, i = 0 and 1 are summed, and at i
				// = 1 their mean goes into m_samples[0] before the sum resets for the next frame.
				if(((i + 1) % audioSource.clip.channels) == 0)
				{
					m_samples[numProcessed] = combinedChannelAverage / audioSource.clip.channels;
					numProcessed++;
					combinedChannelAverage = 0;
				}
			}

			callback.SafeInvoke();
		}
	}
}
