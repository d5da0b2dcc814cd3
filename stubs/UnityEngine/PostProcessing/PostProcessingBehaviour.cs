// Stand-in for Unity's Post-processing Stack v1 (absent): a behaviour that is only switched on and off; no image effect runs.
namespace UnityEngine.PostProcessing {
	public class PostProcessingBehaviour : MonoBehaviour { }
}
