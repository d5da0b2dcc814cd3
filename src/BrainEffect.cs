/*
 * One selectable tag in an effect sphere: it shows an effect type as text and recolours its pedal
 * meshes to that type's colour. Coloured meshes are cached in a static dictionary keyed by type
 * name and child object name, so all tags share one mesh per pair. A click while the owning sphere
 * is open is passed to the sphere's RotateToTag.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BrainEffect : ObjectInputManager {
	public string type = "none";

	public TextMesh label;

	public BrainEffectSphere sphere;
	public Transform myTransform;

	public MeshFilter[] meshesToVertexColor;
	public EffectColor[] effectColors;

	public static Dictionary <string, Mesh> vertexColoredMeshes;

	[Serializable]
	public struct EffectColor
	{
		public EffectsManager.EffectType effectType;
		public Color color;
	}

	void Awake()
	{
		if (vertexColoredMeshes == null) {
			vertexColoredMeshes = new Dictionary<string, Mesh>();
		}

		myTransform = transform;

		if (label == null) {
			label = GetComponentInChildren <TextMesh>();
		}

		label.text = type;
	}

	void OnEnable()
	{
		OnClick += this.Clicked;
	}

	void OnDisable()
	{
		OnClick -= this.Clicked;
	}

	public void SetType (string effectType, BrainEffectSphere effectSphere)
	{
		type = effectType;
		sphere = effectSphere;

		label.text = type;

		if (effectType == "none") {
			SetPedalColor(Color.gray, effectType);
		} else {
			// Every matching entry sets the colour, so the last match wins; with no match, the
			// meshes keep their previous colour.
			for (int i = 0; i < effectColors.Length; i++) {
				EffectColor effectColor = effectColors [i];
				if (effectColor.effectType.ToString() == effectType) {
					SetPedalColor (effectColor.color, effectType);
				}
			}
		}
	}

	void SetPedalColor(Color color, string effectType){  
		for (int i = 0; i < meshesToVertexColor.Length; i++) {
			MeshFilter mf = meshesToVertexColor [i];

			Mesh newMesh;

			string key = effectType + " " + mf.gameObject.name;

			// The first tag that needs a given type and child clones that child's current mesh and
			// recolours it; later tags reuse the clone.
			if (!vertexColoredMeshes.TryGetValue (key, out newMesh)) {
				newMesh = Instantiate (mf.mesh);
				
				newMesh.name = key;
				GlobalUtils.ChangeVertColor (newMesh, color);
				
				vertexColoredMeshes.Add (effectType + " " + mf.gameObject.name, newMesh);
			}

			mf.mesh = newMesh;
		}
	}

	public void SetType(EffectsManager.EffectType effectType, BrainEffectSphere effectSphere){
		SetType(effectType.ToString(), effectSphere);
	}

	public void Clicked(TouchableObject sender){
		if (sphere != null && sphere.isOpen) {
			sphere.RotateToTag (gameObject);
		}
	}
}
