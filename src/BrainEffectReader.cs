/*
 * Copies the first channel of each audio buffer into filterData, up to dataLength frames, for the
 * line drawing, and can silence the buffer.
 */
using UnityEngine;

public class BrainEffectReader : MonoBehaviour
{
	/// <summary>
	/// The filter data.
	/// </summary>
	[HideInInspector]
	public float[] filterData;
	
	public bool clearSamples = true;

	void OnEnable () {
		filterData = new float[BrainConnectionLine.dataLength];
	}

	void OnAudioFilterRead(float[] data, int channels){	
		int filterDataIndex = 0;

		for(int i = 0; i < data.Length; i++){
			// With two channels, samples 0, 2, 4 and so on fill entries 0, 1, 2 and so on.
			if(i%channels==0 && filterDataIndex < BrainConnectionLine.dataLength){
				filterData[filterDataIndex] = data[i];
				filterDataIndex++;
			}

			if (clearSamples) {
				data[i] = 0;
			}
		}
	}
}
