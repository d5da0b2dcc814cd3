using System.IO;
using UnityEngine;

/// <summary>
/// Writes AudioClips as WAV files.
/// </summary>
public static class SavWav
{
	/// <summary>
	/// Writes the first sampleCount samples (per channel) of the clip as 16-bit PCM.
	/// </summary>
	public static void Save(string filepath, AudioClip clip, int sampleCount)
	{
		sampleCount = Mathf.Clamp(sampleCount, 0, clip.samples);
		float[] samples = new float[sampleCount * clip.channels];
		clip.GetData(samples, 0);

		int dataBytes = samples.Length * 2;
		using (BinaryWriter w = new BinaryWriter(File.Create(filepath)))
		{
			w.Write(System.Text.Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + dataBytes);
			w.Write(System.Text.Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16);
			w.Write((short)1); // PCM
			w.Write((short)clip.channels);
			w.Write(clip.frequency);
			w.Write(clip.frequency * clip.channels * 2);
			w.Write((short)(clip.channels * 2));
			w.Write((short)16);
			w.Write(System.Text.Encoding.ASCII.GetBytes("data"));
			w.Write(dataBytes);
			for (int i = 0; i < samples.Length; i++)
			{
				w.Write((short)(Mathf.Clamp(samples[i], -1f, 1f) * short.MaxValue));
			}
		}
	}
}
