/*
 * Holds a captured set of render, fog, flare and lightmap settings and writes them into Unity's
 * global RenderSettings and LightmapSettings when the component is enabled in play mode. Because
 * those settings are global, enabling this component overrides whatever values were in effect
 * before. Edit mode leaves the editor's settings untouched.
 */
using UnityEngine;
using UnityEngine.Rendering;

[ExecuteInEditMode]
public class SetRenderSettingsForAdditiveLevel : MonoBehaviour {

	public Material skybox;
	public AmbientMode ambientMode;
	public Color flatAmbientColor;
	public Color ambientEquatorColor;
	public Color ambientGroundColor;
	public Color ambientSkyColor;
	public float ambientIntensity;
	public SphericalHarmonicsL2 ambientProbe;
	public DefaultReflectionMode reflectionMode;
	public Cubemap customReflection;
	public float reflectionIntensity;
	public int reflectionBounces;
	public int reflectionResolution;

	//~ Fog
	public bool fogEnabled;
	public FogMode fogMode;
	public Color fogColor;
	public float fogStartDistance;
	public float fogEndDistance;
	public float fogDensity;

	//~ Flare
	public float flareFadeSpeed;
	public float flareStrength;
	public float haloStrength;

	//~ Lightmaps
	public LightmapsMode lightMapsMode;
	public LightmapData lightMap; // This is basically deprecated, do not set, use lightmaps array instead
	public LightmapData[] lightmaps;
	public LightProbes lightProbes;

	private void OnEnable () {
		// ExecuteInEditMode makes OnEnable run in the editor too, and this check keeps it from
		// overwriting the edited scene's settings there.
		if ( Application.isPlaying ) {
			RenderSettings.skybox = skybox;
			RenderSettings.ambientMode = ambientMode;
			// Only the colors the chosen mode uses are applied. In Skybox mode, neither the flat
			// color nor the three gradient colors are written.
			if ( ambientMode == AmbientMode.Flat ) {
				RenderSettings.ambientLight = flatAmbientColor;
			}
			else if ( ambientMode == AmbientMode.Trilight ) {
				RenderSettings.ambientEquatorColor = ambientEquatorColor;
				RenderSettings.ambientGroundColor = ambientGroundColor;
				RenderSettings.ambientSkyColor = ambientSkyColor;
			}
			RenderSettings.ambientIntensity = ambientIntensity;
			RenderSettings.ambientProbe = ambientProbe;
			RenderSettings.defaultReflectionMode = reflectionMode;
			// A custom cubemap is assigned only when the reflection mode is Custom; otherwise any
			// existing one is left in place.
			if ( reflectionMode == DefaultReflectionMode.Custom ) {
				RenderSettings.customReflection = customReflection;
			}
			RenderSettings.reflectionIntensity = reflectionIntensity;
			RenderSettings.reflectionBounces = reflectionBounces;
			RenderSettings.defaultReflectionResolution = reflectionResolution;
			RenderSettings.fog = fogEnabled;
			if ( fogEnabled ) {
				RenderSettings.fogMode = fogMode;
				// Linear fog uses the start and end distances, while the exponential modes use
				// density instead.
				if ( fogMode == FogMode.Linear ) {
					RenderSettings.fogStartDistance = fogStartDistance;
					RenderSettings.fogEndDistance = fogEndDistance;
				}
				else {
					RenderSettings.fogDensity = fogDensity;
				}
			}
			RenderSettings.flareFadeSpeed = flareFadeSpeed;
			RenderSettings.flareStrength = flareStrength;
			RenderSettings.haloStrength = haloStrength;
			LightmapSettings.lightmapsMode = lightMapsMode;
			LightmapSettings.lightmaps = lightmaps;
			LightmapSettings.lightProbes = lightProbes;
		}
	}

}
