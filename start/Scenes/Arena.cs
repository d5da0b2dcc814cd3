// The arena band scene's show (Bands.cs calls it for Scenes.Arena): ArenaManager with its stage lights and spotlights
// above the stage, the box the stage lights wander in, flares, smoke and lasers, as blank placeholders.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static partial class GameStart {
	static partial void BuildArenaShow(Scene scene) {
		var arena = Add<ArenaManager>("ArenaManager");
		arena.startState = new UnityEvent();
		arena.flareDuration = 2f;
		// Kept out of raycasts: only its bounds are used.
		arena.stageLightBounds = Add<BoxCollider>("StageLightBounds", arena.transform);
		arena.stageLightBounds.gameObject.layer = 2;
		arena.stageLightBounds.center = new Vector3(0.5f, 0f, 6.5f);
		arena.stageLightBounds.size = new Vector3(10f, 0f, 6f);
		arena.stageLights = new[] { HangLight("StageLight 0", arena, -4f), HangLight("StageLight 1", arena, 5f) };
		arena.spotLights = new[] { HangLight("SpotLight 0", arena, -2f), HangLight("SpotLight 1", arena, 3f) };
		arena.stageFlares = new[] { Add<ParticleSystem>("Flare 0", arena.transform), Add<ParticleSystem>("Flare 1", arena.transform) };
		arena.stageSmoke = new[] { Add<ParticleSystem>("Smoke", arena.transform) };
		arena.laserManager = Add<LaserManager>("Lasers", arena.transform);
		arena.laserManager.lasers = new[] { Blank("Laser 0", arena.laserManager.transform), Blank("Laser 1", arena.laserManager.transform) };
		arena.laserManager.StopLasers();
	}

	// A light hung above the stage with its Light and its (hidden) cone.
	static ArenaLight HangLight(string name, ArenaManager arena, float x) {
		var light = Add<ArenaLight>(name, arena.transform);
		light.transform.position = new Vector3(x, 8f, 2f);
		SetSerialized(light, "light", light.gameObject.AddComponent<Light>());
		var cone = Blank("Cone", light.transform);
		cone.SetActive(false);
		SetSerialized(light, "lightCone", cone);
		return light;
	}
}
