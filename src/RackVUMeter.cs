/*
 * Lights a column of lights from one channel's signal level while the studio plays. On enable it
 * attaches a BrainEffectReader to both the A and B audio sources and removes them on disable. Each
 * frame it reads the current source's samples, sums their squares, clamps the sum to 1.1, scales
 * it by channel volume, and lights each light whose threshold it reaches.
 */
using UnityEngine;

public class RackVUMeter : MonoBehaviour {

	public RackSoundboardChannel soundboardChannel;
	int channel;

	public GameObject[] lights;

	float[] samples;
	float lightIncrement;
	int numSamples;
	float sum;
	float rmsValue;

	BrainEffectReader effectReaderA;
	BrainEffectReader effectReaderB;

	void Start() {
		channel = soundboardChannel.channel;
		// Each light covers an equal share of full scale; e.g. 5 lights give thresholds 0.2 up to
		// 1.0.
		lightIncrement = 1f/lights.Length;
		numSamples = BrainConnectionLine.dataLength;
	}

	void OnEnable() {

		// Re-read here because OnEnable runs before Start on first enable.
		channel = soundboardChannel.channel;

		if(UnitySynthTest.SingletonExists()) {
			effectReaderA = UnitySynthTest.singleton.audioSourcesA[channel].gameObject.AddComponent<BrainEffectReader>();
			effectReaderA.clearSamples = false;
			effectReaderB = UnitySynthTest.singleton.audioSourcesB[channel].gameObject.AddComponent<BrainEffectReader>();
			effectReaderB.clearSamples = false;
		}
	}

	void OnDisable() {
		Destroy(effectReaderA);
		Destroy(effectReaderB);
	}

	void Update () {
		if(StudioManager.singleton.isPlaying) {

			if(UnitySynthTest.singleton.audioSources[channel] == UnitySynthTest.singleton.audioSourcesA[channel]) {
				samples = effectReaderA.filterData;
			} else {
				samples = effectReaderB.filterData;
			}

			sum = 0;
			for (int i = 0; i < numSamples; i++) {
				sum += samples[i] * samples[i];
			}
			
			for(int i=0; i<lights.Length; i++) {
				// With five lights, sum 0.5 at volume 1 lights the first two: 0.5 reaches 0.2 and
				// 0.4 but not 0.6.
				lights[i].SetActive(
					Mathf.Clamp(sum, 0, 1.1f)*UnitySynthTest.singleton.songData.channels[channel].volume >= (i+1)*lightIncrement
				);
			}
		} else {
			for(int i=0; i<lights.Length; i++) {
				lights[i].SetActive(false);
			}
		}

	}
}
