using UnityEngine;

public class BrainConnectionLine : MonoBehaviour {

	public GameObject myGameObject;

	public BrainEffectReader brainEffectReader;

	/// <summary>
	/// The number of data points that will be used to draw the waveform. [NOTE: More resolution = More draw calls.]
	/// </summary>
	public static int dataLength = 256;

	/// <summary>
	/// The line.
	/// </summary>
	public LineRenderer line;

	public AudioSource audioSource;

	public Transform startPos;
	public Transform endPos;

	float distance;

	int waveMul = 2;

	public float tubulenceMax = 0.025f;

	public bool audioSourceIsPlaying;

	/// <summary>
	/// Caches this object and its line and audio components on every enable, so pooled lines reused
	/// later still refer to themselves.
	/// </summary>
	void OnEnable(){
		myGameObject = gameObject;

		// Initialize the line renderer component
		line = GetComponent<LineRenderer>();
		audioSource = GetComponent<AudioSource>();
	}

	public void Reset(){
		if (brainEffectReader != null) {
			brainEffectReader.filterData = new float[dataLength];
		}

		SetStraightLine ();
	}

	public void SetPositions(Transform start, Transform end, float width = 0.1f){
		startPos = start;
		endPos = end;

		distance = Vector3.Distance (startPos.position, endPos.position);


		line.SetWidth(width, width);
		SetStraightLine ();
	}

	/// <summary>
	/// Both ends are pulled 0.01 toward the camera on z so the line draws in front of the nodes it
	/// joins.
	/// </summary>
	void SetStraightLine(){
		line.SetVertexCount(2);

		line.SetPosition (0, new Vector3 (startPos.position.x, startPos.position.y, startPos.position.z - 0.01f));
		line.SetPosition (1, new Vector3 (endPos.position.x, endPos.position.y, endPos.position.z - 0.01f));
	}

	public void AddBrainEffectReader(){
		// Initialize the effect readers
		brainEffectReader = myGameObject.AddComponent<BrainEffectReader>();
	}

	float sumVal;

	// Once per frame
	void Update ()
	{
		audioSourceIsPlaying = audioSource.isPlaying;

		// While audio is off the line stays straight, with no noise and no waveform.
		if (MonoBehaviorSingleton <UnitySynthTest>.singleton.playAudio) {
			// Update the distance since the transforms can move around
			distance = Vector3.Distance (startPos.position, endPos.position);

			line.SetVertexCount (dataLength);

			// Get the start and end positions of the line
			Vector3 startLinePosition = new Vector3 (startPos.position.x, startPos.position.y, startPos.position.z - 0.01f);
			Vector3 endLinePosition = new Vector3 (endPos.position.x, endPos.position.y, endPos.position.z - 0.01f);

			line.SetPosition (0, startLinePosition);

			// For each data point, plot the waveform
			for (int i = 1; i < dataLength - 2; i++) {
				if (audioSource.isPlaying && brainEffectReader != null) {
					float tubulence = 0;

					// Spacing is distance / dataLength, so with 256 points and a distance of 2.56
					// each step is 0.01; the samples, doubled by waveMul, offset the y position.
					line.SetPosition (i, new Vector3 (startLinePosition.x + distance / dataLength * i,
						startLinePosition.y + brainEffectReader.filterData [i] * waveMul + tubulence, startLinePosition.z));

					line.SetPosition (i + 1, new Vector3 (startLinePosition.x + distance / dataLength * (i + 1),
						startLinePosition.y + brainEffectReader.filterData [i + 1] * waveMul + tubulence, startLinePosition.z));
				} else {
					// With no reader, or a silent source, the points jitter by at most
					// tubulenceMax on either side.
					line.SetPosition (i, new Vector3 (startLinePosition.x + distance / dataLength * i,
						startLinePosition.y + Random.Range (-tubulenceMax, tubulenceMax), startLinePosition.z));

					line.SetPosition (i + 1, new Vector3 (startLinePosition.x + distance / dataLength * (i + 1),
						startLinePosition.y + Random.Range (-tubulenceMax, tubulenceMax), startLinePosition.z));
				}
			}

			line.SetPosition (dataLength - 1, endLinePosition);
		} else {
			SetStraightLine ();
		}
	}
}
