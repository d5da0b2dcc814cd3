/*
 * Central singleton for modular robots. It builds one object pool and one lookup entry per
 * configured body type, hands out pooled robot instances, and saves, loads or deletes robot data
 * as protobuf files under the robot data path. The LoadRobot overloads that take data by ref first
 * replace it with the saved file when a robot name is set, then repair a missing or unknown body
 * type and style. Name lookups use the dictionary filled in OnEnable, so OnEnable must run before
 * them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Utils;

/// <summary>
/// Because of this attribute, OnEnable also runs in the editor, so the pools and the lookup
/// dictionary are rebuilt there as well.
/// </summary>
[ExecuteInEditMode]
public class ModularRobotsManager : MonoBehaviorSingleton<ModularRobotsManager> {
	[SerializeField]
	BodyTypeStructs bodyTypeStructs;

	Dictionary<string, BodyType> bodyTypeDict;

	[Header("Mod Rob Data")]
	[SerializeField]
	ModRobCustomizableParts customizablePartData;
	
	public ModRobParentData parentData;

	public Dictionary<string, PoolManager> bodyPools;

	[Header("Robot Assets")]
	public GameObject modRobPrefab;
	public PoolManager modRobPrefabPool;
	
	public TextAsset[] defaultModRobots;

    /// <summary>
    /// Used only by SaveRobot, to make sure the save folder exists.
    /// </summary>
    public string robotSaveFullPath { get { return Application.persistentDataPath + Path.DirectorySeparatorChar + GameManager.robotDataPath; } }

	protected override void OnEnable () {
		base.OnEnable ();

		bodyPools = new Dictionary<string, PoolManager>();
		bodyTypeDict = new Dictionary<string, BodyType>();
		
		// Dictionary.Add throws on a repeated key, so each body type name in the list must be
		// unique.
		for (int i = 0; i < bodyTypeStructs.bodyTypes.Count; i++) {
			bodyPools.Add (bodyTypeStructs.bodyTypes [i].name, new PoolManager (bodyTypeStructs.bodyTypes[i].prefab));
			bodyTypeDict.Add (bodyTypeStructs.bodyTypes[i].name, bodyTypeStructs.bodyTypes[i]);
		}

		modRobPrefabPool = new PoolManager (modRobPrefab);
	}

	public void LoadRobot (ModularRobot modRob, CustomModRobData customData) {
		modRob.LoadRobot (customData);
	}

	public ModularRobot LoadRobot (CustomModRobData customData) {
		GameObject newRobot = modRobPrefabPool.GetObjectFromPool ();

		ModularRobot modRob = newRobot.GetComponent<ModularRobot>();

		modRob.LoadRobot (customData);

		return modRob;
	}

	/// <summary>
	/// When robotName is set, the passed data is discarded and replaced by the loaded file, so only
	/// the name matters; a null result is handled by the check below.
	/// </summary>
	public ModularRobot LoadRobot (ref CustomModRobData customData) {
		if (!string.IsNullOrEmpty (customData.robotName)) {
			customData = GlobalUtils.LoadProtoBuf<CustomModRobData> (GameManager.robotDataPath + GlobalUtils.SanitizeFileName (customData.robotName), fileExtension: false);
		}

		// Fallback is a fresh record with the first key enumerated from bodyPools, and the caller
		// sees this replacement through the ref parameter.
		if (customData == null || string.IsNullOrEmpty (customData.bodyType) || !bodyPools.ContainsKey (customData.bodyType)) {
			customData = new CustomModRobData ();
			customData.bodyType = bodyPools.First ().Key;
		}

		// The style must be one listed for the chosen type; otherwise that type's default style is
		// written back into the data.
		if (string.IsNullOrEmpty (customData.bodyStyle) || !bodyTypeDict [customData.bodyType].styles.Contains (customData.bodyStyle)) {
			customData.bodyStyle = bodyTypeDict [customData.bodyType].defaultStyle;
		}

		GameObject newRobot = modRobPrefabPool.GetObjectFromPool ();

		ModularRobot modRob = newRobot.GetComponent<ModularRobot>();

		modRob.LoadRobot (customData);

		return modRob;
	}

    /// <summary>
    /// Runs the same checks as the overload above, but fills the given robot instead of taking one
    /// from the pool.
    /// </summary>
    public ModularRobot LoadRobot (ModularRobot modRob, ref CustomModRobData customData) {
        if (!string.IsNullOrEmpty (customData.robotName)) {
            customData = GlobalUtils.LoadProtoBuf<CustomModRobData> (GameManager.robotDataPath + GlobalUtils.SanitizeFileName (customData.robotName), fileExtension: false);
        }

        if (customData == null || string.IsNullOrEmpty (customData.bodyType) || !bodyPools.ContainsKey (customData.bodyType)) {
            customData = new CustomModRobData ();
            customData.bodyType = bodyPools.First ().Key;
        }

        if (string.IsNullOrEmpty (customData.bodyStyle) || !bodyTypeDict [customData.bodyType].styles.Contains (customData.bodyStyle)) {
            customData.bodyStyle = bodyTypeDict [customData.bodyType].defaultStyle;
        }

        modRob.LoadRobot (customData);

        return modRob;
    }

    /// <summary>
    /// Returns null for an empty name without touching the robot; otherwise the name alone drives
    /// the load from file.
    /// </summary>
    public ModularRobot LoadRobot (ModularRobot modRob, string robotNameToLoad) {
        if (!string.IsNullOrEmpty (robotNameToLoad)) {
            CustomModRobData data = new CustomModRobData (robotNameToLoad);

            return LoadRobot (modRob, ref data);
        } else {
            return null;
        }
    }

	/// <summary>
	/// Data with an empty name is never written, and the save folder is created on first use.
	/// </summary>
	public void SaveRobot (CustomModRobData customData) {
        Utils.GlobalUtils.DebugLog(customData.robotName);
		if (string.IsNullOrEmpty (customData.robotName)) {
			return;
		}
		if (!System.IO.Directory.Exists (robotSaveFullPath)) {
			System.IO.Directory.CreateDirectory (robotSaveFullPath);
		}

		// The file name is sanitized here, as the load methods do.
		GlobalUtils.SaveProtoBuf (customData, GameManager.robotDataPath + GlobalUtils.SanitizeFileName (customData.robotName), fileExtension: false);
	}

	public void DeleteRobot (string name) {
		File.Delete(GlobalUtils.GetXMLSavePath(GameManager.robotDataPath + GlobalUtils.SanitizeFileName(name)));
	}

	public ModRobCustomizableParts.customizableParts GetCustomizablePartByIndex (int partIndex) {
		return customizablePartData.parts[partIndex];
	}



	public int GetCustomizablePartIndex (string partName) {
		return Array.FindIndex (customizablePartData.parts, (ModRobCustomizableParts.customizableParts p) => p.name == partName);
	}

	public int GetNumberOfCustomizableParts () {
		return customizablePartData.parts.Length;
	}

	public string GetBodyTypeNameByIndex (int typeIndex) {
		return bodyTypeStructs.bodyTypes[typeIndex].name;
	}

	/// <summary>
	/// An unknown name maps to the last type instead of -1: with three types, an unmatched name
	/// gives 2. Only an empty list yields -1.
	/// </summary>
	public int GetTypeIndex (string type) {
		int i = bodyTypeStructs.bodyTypes.FindIndex ((BodyType t) => t.name == type);

		return (i == -1 ? GetNumberOfTypes () - 1 : i);
	}

	public int GetNumberOfTypes () {
		return bodyTypeStructs.bodyTypes.Count;
	}

	public string GetBodyStyleNameByIndex (int typeIndex, int styleIndex) {
		return bodyTypeStructs.bodyTypes[typeIndex].styles[styleIndex];
	}

	/// <summary>
	/// Looks the type up by name and returns -1 when the style is not in its list.
	/// </summary>
	public int GetStyleIndex (int typeIndex, string style) {
		return bodyTypeDict [GetBodyTypeNameByIndex(typeIndex)].styles.IndexOf(style);
	}

	public int GetNumberOfStyles (int typeIndex) {
		return bodyTypeStructs.bodyTypes[typeIndex].styles.Count;
	}

	public string GetDefaultStyle (int typeIndex) {
		return bodyTypeStructs.bodyTypes[typeIndex].defaultStyle;
	}

	public void RandomizeModularRobot (ref CustomModRobData data, bool randomizeColor = false) {
		// Clearing the name means a later SaveRobot call skips this data until a name is given.
		data.robotName = String.Empty;

		if (data.bodyType == null || GetTypeIndex (data.bodyType) == -1) {
			// Random.Range with int arguments excludes the upper bound, so any index from 0 to
			// count minus one can be picked.
			data.bodyType = GetBodyTypeNameByIndex(UnityEngine.Random.Range (0, GetNumberOfTypes ()));
		}
		data.bodyStyle = GetBodyStyleNameByIndex (GetTypeIndex (data.bodyType), UnityEngine.Random.Range (0, GetNumberOfStyles (GetTypeIndex (data.bodyType))));
		
		data.partParentStyleDictionary = null;

		// Each customizable part draws one random style of the body type and applies it to every
		// part parent it lists, so those parents always match.
		for (int i = 0; i < MonoBehaviorSingleton<ModularRobotsManager>.singleton.GetNumberOfCustomizableParts (); i++) {
			string p = GetBodyStyleNameByIndex (GetTypeIndex (data.bodyType), UnityEngine.Random.Range (0, GetNumberOfStyles (GetTypeIndex (data.bodyType))));


			foreach (string partParent in GetCustomizablePartByIndex(i).partParentsToChange) {
				data.SetPartStyle (partParent, p);
			}
		}

		if (randomizeColor) {
			data.color = ColorUtil.getRandomColor();
		}
	}
}
