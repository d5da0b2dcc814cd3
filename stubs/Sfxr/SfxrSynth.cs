// Stands in for usfxr's synthesiser (SfxrSynth): sfxr's generator (square, saw, sine or noise wave,
// attack/sustain/decay envelope, frequency slide, vibrato, arpeggio, duty sweep, repeat, low/high-pass
// filters and phaser, 8x supersampled) writing 44100 Hz mono float samples.
using System;
using System.Collections.Generic;

internal static class SfxrSynth
{
	public const int SampleRate = 44100;

	public static float[] Generate(USfxrParams p)
	{
		var g = new Gen(p);
		var output = new List<float>();
		while (!g.finished && output.Count < SampleRate * 10) output.Add(g.Next());
		return output.ToArray();
	}

	class Gen
	{
		readonly USfxrParams p;
		readonly Random rnd;
		public bool finished;
		double period, maxPeriod, slide, deltaSlide, duty, dutySweep, changeAmount;
		int changeTime, changeLimit, repeatTime, repeatLimit;
		double lpPos, lpDeltaPos, lpCutoff, lpDeltaCutoff, lpDamping, hpPos, hpCutoff, hpDeltaCutoff;
		bool lpOn;
		double vibPhase, vibSpeed, vibAmp;
		readonly double[] envLength = new double[3];
		int envStage;
		double envTime, phaserOffset, phaserDelta;
		int phase, phaserPos;
		readonly double[] phaserBuffer = new double[1024];
		readonly double[] noise = new double[32];

		public Gen(USfxrParams p)
		{
			this.p = p;
			// The fixed seed makes every noise sound come out the same each time it is generated;
			// sfxr draws its noise from an unseeded random source, so its noise differs from play
			// to play.
			rnd = new Random(0);
			Reset(false);
		}

		void Reset(bool restart)
		{
			period = 100.0 / (p.startFrequency * p.startFrequency + 0.001);
			maxPeriod = 100.0 / (p.minFrequency * p.minFrequency + 0.001);
			slide = 1.0 - Math.Pow(p.slide, 3) * 0.01;
			deltaSlide = -Math.Pow(p.deltaSlide, 3) * 0.000001;
			duty = 0.5 - p.squareDuty * 0.5;
			dutySweep = -p.dutySweep * 0.00005;
			changeAmount = p.changeAmount > 0 ? 1 - p.changeAmount * p.changeAmount * 0.9 : 1 + p.changeAmount * p.changeAmount * 10;
			changeTime = 0;
			changeLimit = p.changeSpeed >= 1 ? 0 : (int)((1 - p.changeSpeed) * (1 - p.changeSpeed) * 20000 + 32);
			if (restart) return;
			phase = 0;
			lpPos = lpDeltaPos = 0;
			lpCutoff = Math.Pow(p.lpFilterCutoff, 3) * 0.1;
			lpDeltaCutoff = 1 + p.lpFilterCutoffSweep * 0.0001;
			lpDamping = Math.Min(0.8, 5.0 / (1 + p.lpFilterResonance * p.lpFilterResonance * 20) * (0.01 + lpCutoff));
			lpOn = p.lpFilterCutoff != 1;
			hpPos = 0;
			hpCutoff = p.hpFilterCutoff * p.hpFilterCutoff * 0.1;
			hpDeltaCutoff = 1 + p.hpFilterCutoffSweep * 0.0003;
			vibPhase = 0;
			vibSpeed = p.vibratoSpeed * p.vibratoSpeed * 0.01;
			vibAmp = p.vibratoDepth * 0.5;
			envLength[0] = p.attackTime * p.attackTime * 100000;
			envLength[1] = p.sustainTime * p.sustainTime * 100000;
			envLength[2] = p.decayTime * p.decayTime * 100000 + 10;
			envStage = 0;
			envTime = 0;
			phaserOffset = p.phaserOffset * p.phaserOffset * 1020 * Math.Sign(p.phaserOffset);
			phaserDelta = p.phaserSweep * p.phaserSweep * Math.Sign(p.phaserSweep);
			phaserPos = 0;
			Array.Clear(phaserBuffer, 0, phaserBuffer.Length);
			FillNoise();
			repeatTime = 0;
			repeatLimit = p.repeatSpeed == 0 ? 0 : (int)((1 - p.repeatSpeed) * (1 - p.repeatSpeed) * 20000 + 32);
		}

		void FillNoise()
		{
			for (int i = 0; i < noise.Length; i++) noise[i] = rnd.NextDouble() * 2 - 1;
		}

		public float Next()
		{
			if (repeatLimit != 0 && ++repeatTime >= repeatLimit) { repeatTime = 0; Reset(true); }
			if (changeLimit != 0 && ++changeTime >= changeLimit) { changeLimit = 0; period *= changeAmount; }
			slide += deltaSlide;
			period *= slide;
			if (period > maxPeriod) { period = maxPeriod; if (p.minFrequency > 0) finished = true; }
			double periodTemp = period;
			if (vibAmp > 0) { vibPhase += vibSpeed; periodTemp = period * (1 + Math.Sin(vibPhase) * vibAmp); }
			int iperiod = Math.Max(8, (int)periodTemp);
			duty = Math.Max(0, Math.Min(0.5, duty + dutySweep));
			if (++envTime > envLength[envStage]) {
				envTime = 0;
				if (++envStage == 3) { finished = true; return 0f; }
			}
			double env = envStage == 0 ? envTime / Math.Max(1, envLength[0])
				: envStage == 1 ? 1 + (1 - envTime / Math.Max(1, envLength[1])) * 2 * p.sustainPunch
				: 1 - envTime / envLength[2];
			phaserOffset += phaserDelta;
			int phaserInt = Math.Min(1023, Math.Abs((int)phaserOffset));
			if (hpDeltaCutoff != 1) hpCutoff = Math.Max(0.00001, Math.Min(0.1, hpCutoff * hpDeltaCutoff));
			double total = 0;
			for (int j = 0; j < 8; j++) {
				if (++phase >= iperiod) { phase %= iperiod; if (p.waveType == 3) FillNoise(); }
				double pos = phase / (double)iperiod, s;
				switch (p.waveType) {
					case 0: s = pos < duty ? 0.5 : -0.5; break;
					case 1: s = 1 - pos * 2; break;
					case 2: s = Math.Sin(pos * 2 * Math.PI); break;
					default: s = noise[phase * 32 / iperiod]; break;
				}
				double lpOld = lpPos;
				lpCutoff = Math.Max(0, Math.Min(0.1, lpCutoff * lpDeltaCutoff));
				if (lpOn) { lpDeltaPos += (s - lpPos) * lpCutoff; lpDeltaPos -= lpDeltaPos * lpDamping; }
				else { lpPos = s; lpDeltaPos = 0; }
				lpPos += lpDeltaPos;
				hpPos += lpPos - lpOld;
				hpPos -= hpPos * hpCutoff;
				s = hpPos;
				phaserBuffer[phaserPos & 1023] = s;
				s += phaserBuffer[(phaserPos - phaserInt + 1024) & 1023];
				phaserPos++;
				total += s;
			}
			double outS = p.masterVolume * p.masterVolume * env * total / 8;
			return (float)Math.Max(-1, Math.Min(1, outS));
		}
	}
}
