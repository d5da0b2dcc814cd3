// Stand-in for Unity's Post-processing Stack v1 (absent): the behaviour keeps its profile; no image effect runs.
namespace UnityEngine.PostProcessing {
	public class PostProcessingProfile : ScriptableObject { }

	public class PostProcessingBehaviour : MonoBehaviour {
		public PostProcessingProfile profile;
	}
}
