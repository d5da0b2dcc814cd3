// Stands in for usfxr's parameter set (USfxrParams): the 24 comma-separated sfxr settings in the order sfxr
// writes them, and a mutated copy as sfxr's "mutate" makes.
using System;
using System.Globalization;

public class USfxrParams
{
	public int waveType;
	public float attackTime, sustainTime, sustainPunch, decayTime;
	public float startFrequency, minFrequency, slide, deltaSlide;
	public float vibratoDepth, vibratoSpeed, changeAmount, changeSpeed;
	public float squareDuty, dutySweep, repeatSpeed, phaserOffset, phaserSweep;
	public float lpFilterCutoff, lpFilterCutoffSweep, lpFilterResonance, hpFilterCutoff, hpFilterCutoffSweep;
	public float masterVolume;

	static readonly Random random = new Random(7);

	public USfxrParams(string settings)
	{
		string[] v = settings.Split(',');
		Func<int, float> f = i => i < v.Length && v[i].Trim().Length > 0 ? float.Parse(v[i], CultureInfo.InvariantCulture) : 0f;
		waveType = (int)f(0);
		attackTime = f(1); sustainTime = f(2); sustainPunch = f(3); decayTime = f(4);
		startFrequency = f(5); minFrequency = f(6); slide = f(7); deltaSlide = f(8);
		vibratoDepth = f(9); vibratoSpeed = f(10); changeAmount = f(11); changeSpeed = f(12);
		squareDuty = f(13); dutySweep = f(14); repeatSpeed = f(15); phaserOffset = f(16); phaserSweep = f(17);
		lpFilterCutoff = f(18); lpFilterCutoffSweep = f(19); lpFilterResonance = f(20);
		hpFilterCutoff = f(21); hpFilterCutoffSweep = f(22); masterVolume = f(23);
	}

	// A copy with about half of the settings nudged by up to +-0.05, kept in their ranges.
	internal USfxrParams Mutated()
	{
		const float amount = 0.05f;
		var m = (USfxrParams)MemberwiseClone();
		Func<float, float, float> n = (x, min) => {
			lock (random) {
				if (random.NextDouble() < 0.5) x += (float)(random.NextDouble() * 2 - 1) * amount;
			}
			return Math.Max(min, Math.Min(1f, x));
		};
		m.attackTime = n(attackTime, 0); m.sustainTime = n(sustainTime, 0); m.sustainPunch = n(sustainPunch, 0);
		m.decayTime = n(decayTime, 0); m.startFrequency = n(startFrequency, 0); m.minFrequency = n(minFrequency, 0);
		m.slide = n(slide, -1); m.deltaSlide = n(deltaSlide, -1); m.vibratoDepth = n(vibratoDepth, 0);
		m.vibratoSpeed = n(vibratoSpeed, 0); m.changeAmount = n(changeAmount, -1); m.changeSpeed = n(changeSpeed, 0);
		m.squareDuty = n(squareDuty, 0); m.dutySweep = n(dutySweep, -1); m.repeatSpeed = n(repeatSpeed, 0);
		m.phaserOffset = n(phaserOffset, -1); m.phaserSweep = n(phaserSweep, -1); m.lpFilterCutoff = n(lpFilterCutoff, 0);
		m.lpFilterCutoffSweep = n(lpFilterCutoffSweep, -1); m.lpFilterResonance = n(lpFilterResonance, 0);
		m.hpFilterCutoff = n(hpFilterCutoff, 0); m.hpFilterCutoffSweep = n(hpFilterCutoffSweep, -1);
		return m;
	}
}
