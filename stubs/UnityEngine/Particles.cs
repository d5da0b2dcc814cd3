// Stand-in for UnityEngine (engine absent): ParticleSystem keeps its play state; no particles are simulated.
namespace UnityEngine {
	public class ParticleSystem : Component {
		bool playing;
		public bool isPlaying => playing;
		public void Play() => Play(true);
		public void Play(bool withChildren) { foreach (var p in Systems(withChildren)) p.playing = true; }
		public void Stop() => Stop(true);
		public void Stop(bool withChildren) { foreach (var p in Systems(withChildren)) p.playing = false; }
		ParticleSystem[] Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
	}

	public class ParticleSystemRenderer : Renderer { }
}
