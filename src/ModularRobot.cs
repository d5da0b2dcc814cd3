/*
 * Builds a customizable robot from pooled body objects and styled parts, keeping a detailed copy
 * and a low-detail copy side by side. LoadRobot takes two bodies from the pool for the body type,
 * applies the body style and then any per-parent overrides, and rebuilds the LODGroup.
 * LoadInstrument must come after it, since it needs customData and both bodies. It adds an
 * instrument to each copy and hands animation control to the instrument's ModularRobotBody.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;
using System.Linq;

[ExecuteInEditMode]
public class ModularRobot : MultipleInstrumentRobot
{
    private Transform customizeTransform;

    public CustomModRobData customData;

    private LODGroup lodGroup;

    private LOD lod0;
    private LOD lod1;

    public override Transform ZoomTransform
    {
        get
        {
            // Cached after the first lookup that finds the head; while it is not found, each call
            // searches again. The cached head belongs to whichever copy FindPartByName picked at
            // that time.
            return zoomTransform = zoomTransform ?? FindPartByName("character_Head");
        }
    }

    public Transform CustomizeTransform
    {
        get
        {
            return FindPartByName("character_Spine");
        }
    }

    public ModularRobotBody bodyLOD0
    {
        get
        {
            // Throws InvalidCastException if the animator is not a ModularRobotBody. After
            // LoadInstrument, robotAnimatorLOD0 is the instrument's component, so this then
            // returns that component instead of the body's.
            return (ModularRobotBody)robotAnimatorLOD0;
        }
    }

    public ModularRobotBody bodyLOD1
    {
        get
        {
            return (ModularRobotBody)robotAnimatorLOD1;
        }
    }

    public void LoadRobot(CustomModRobData data)
    {
        customData = data;

        if((lodGroup = gameObject.GetComponent<LODGroup>()) == null)
        {
            lodGroup = gameObject.AddComponent<LODGroup>();
        }

        #region model body and set bodyDatas
        // These are two separate objects from the same pool, one for each detail level. The
        // dictionary indexer throws KeyNotFoundException for a body type that has no pool.
        var lod0Body = MonoBehaviorSingleton<ModularRobotsManager>.singleton.bodyPools[data.bodyType].GetObjectFromPool();
        var lod1Body = MonoBehaviorSingleton<ModularRobotsManager>.singleton.bodyPools[data.bodyType].GetObjectFromPool();

        gameObject.name = "modRob_" + (!string.IsNullOrEmpty(data.robotName) ? data.robotName : data.bodyType + "_" + data.bodyStyle);

        lod0Body.name = data.bodyType + "_" + data.bodyStyle + "_LOD0";
        lod1Body.name = data.bodyType + "_" + data.bodyStyle + "_LOD1";

        // Both copies sit at the root's position. Parts are later shifted by this same position
        // before they are parented.
        lod0Body.transform.SetParent(transform);
        lod1Body.transform.SetParent(transform);
        lod0Body.transform.position = transform.position;
        lod1Body.transform.position = transform.position;

        // Must be assigned before PopulateBodyStyle, which reaches the bodies through bodyLOD0 and
        // bodyLOD1.
        robotAnimatorLOD0 = lod0Body.GetComponent<ModularRobotBody>();
        robotAnimatorLOD1 = lod1Body.GetComponent<ModularRobotBody>();

        // The base style goes onto every parent first. The overrides that follow replace those
        // parts, because in play mode each call first destroys the parent's non-character
        // children.
        PopulateBodyStyle(data.bodyStyle);

        if(data.partParentStyleDictionary != null)
        {
            foreach(var parent in data.partParentStyleDictionary.Keys)
            {
                PoulatePartStyle(data.partParentStyleDictionary[parent], parent);
            }
        }
        UpdateLODs();

        SetRobotDetailMaskColor(data.color);

        lod0Body.transform.forward = -lod0Body.transform.parent.forward;
        lod1Body.transform.forward = -lod1Body.transform.parent.forward;
        #endregion

        zoomTransform = FindPartByName("character_Head");

        ChangeLayersRecursively(transform, LayerMask.NameToLayer("realtimeShadows"));
    }

    public void ChangeLayersRecursively(Transform trans, int layer)
    {
        trans.gameObject.layer = layer;
        foreach(Transform child in trans)
            ChangeLayersRecursively(child, layer);
    }

    public override void LoadInstrument(RobotData data)
    {
        string instrumentPath = data.instrumentName;

        GlobalUtils.DebugLog(instrumentPath);

        var instrument = MonoBehaviorSingleton<UnitySynthTest>.singleton.midiStreamSynthesizer.SoundBank.getInstrument(data.instrumentName);

        var robotType = instrument.ModularBandMember; // i.e. drums, bass, etc...
        var modularRobotName = MonoBehaviorSingleton<MultipleInstrumentRobotManager>.singleton.instrumentNames[robotType];
        // Tries "Instruments/Multiple/<name>_<bodyType>" first, then the generic
        // "Instruments/Multiple/<name>".
        GameObject instrumentPrefab = Resources.Load<GameObject>("Instruments/Multiple/" + modularRobotName + "_" + customData.bodyType);

        if(instrumentPrefab == null)
        {
            instrumentPrefab = Resources.Load<GameObject>("Instruments/Multiple/" + modularRobotName);
        }

        // The prefab's first child becomes the LOD0 instrument and its second child the LOD1 one.
        // Passing false keeps each child's local transform relative to its new body parent.
        instrumentLOD0 = Instantiate(instrumentPrefab.transform.GetChild(0).gameObject, robotAnimatorLOD0.transform, false);
        instrumentLOD1 = Instantiate(instrumentPrefab.transform.GetChild(1).gameObject, robotAnimatorLOD1.transform, false);

        // This rename also changes the controller path built below, giving
        // "Instruments/modRob_<bodyType>_drums_controller".
        if(instrumentPrefab.name == "eDrum")
            modularRobotName = "drums";

        instrumentLOD0.name = instrumentLOD1.name = modularRobotName;

        // The LOD0 rotation is saved before the controllers are assigned and written back to both
        // bodies afterwards, so both copies end with that rotation.
        var robRotation = robotAnimatorLOD0.transform.eulerAngles;
        var ctl = robotAnimatorLOD0.anim;

        var runtimeController = Resources.Load<RuntimeAnimatorController>("Instruments/modRob_" + customData.bodyType + "_" + modularRobotName + "_controller");
        robotAnimatorLOD1.anim.runtimeAnimatorController = runtimeController;

        ctl.runtimeAnimatorController = runtimeController;
        robotAnimatorLOD0.transform.eulerAngles = robRotation;
        robotAnimatorLOD1.transform.eulerAngles = robRotation;

        UpdateLODs();

        // detach animator components from robotAnimators and attach them to the instruments, then destroy the originals...
        ModularRobotBodyAnimatorIKDummy secondLOD0, secondLOD1;

        // OnAnimatorIK messages reach components on the body's GameObject. The dummy forwards them
        // to the instrument's ModularRobotBody, which runs the IK.
        secondLOD0 = robotAnimatorLOD0.gameObject.AddComponent<ModularRobotBodyAnimatorIKDummy>();
        secondLOD1 = robotAnimatorLOD1.gameObject.AddComponent<ModularRobotBodyAnimatorIKDummy>();

        secondLOD0.modRobBody = instrumentLOD0.GetComponent<ModularRobotBody>();
        secondLOD1.modRobBody = instrumentLOD1.GetComponent<ModularRobotBody>();

        Destroy(robotAnimatorLOD0);
        Destroy(robotAnimatorLOD1);

        // From here on, bodyLOD0, bodyLOD1 and FindPartByName work on the instrument objects.
        robotAnimatorLOD0 = secondLOD0.modRobBody;
        robotAnimatorLOD1 = secondLOD1.modRobBody;
    }

    public override void UpdateLODs()
    {
        base.UpdateLODs();

        // Every renderer except the last uses the last one's transform as its light probe anchor.
        // With zero or one renderer, the loop body never runs.
        for(int i = 0; i < lod0renderers.Length - 1; i++)
        {
            lod0renderers[i].probeAnchor = lod0renderers[lod0renderers.Length - 1].transform;
        }

        for(int i = 0; i < lod1renderers.Length - 1; i++)
        {
            lod1renderers[i].probeAnchor = lod1renderers[lod1renderers.Length - 1].transform;
        }

        // LOD0 is shown while the robot fills more than about 0.64% of screen height. LOD1's
        // threshold of 0 keeps it drawn below that at any size.
        LOD[] lods = new LOD[2];
        lods[0] = new LOD(0.00636933f, lod0renderers);
        lods[1] = new LOD(0, lod1renderers);

        lodGroup.SetLODs(lods);
    }

    public override void ReturnRobotToPool()
    {
        // Acts only in play mode. With both instruments present the whole robot is destroyed;
        // otherwise only the two body objects are.
        if(Application.isPlaying)
        {
            if(instrumentLOD0 != null && instrumentLOD1 != null)
            {
                Destroy(gameObject);
            }
            else
            {
                if(robotAnimatorLOD0 != null)
                {
                    Destroy(robotAnimatorLOD0.gameObject);
                }

                if(robotAnimatorLOD1 != null)
                {
                    Destroy(robotAnimatorLOD1.gameObject);
                }
            }
        }
    }

    #region ModularRobotSelectorInterface functions
    /// <summary>
    /// Applies one style to every parent/child pair and passes the child name, so no pair lookup is
    /// needed. Neither customData nor the LODs are updated here.
    /// </summary>
    public void PopulateBodyStyle(string styleName)
    {
        for(int i = 0; i < MonoBehaviorSingleton<ModularRobotsManager>.singleton.parentData.pairs.Length; i++)
        {
            var parentName = MonoBehaviorSingleton<ModularRobotsManager>.singleton.parentData.pairs[i].parentName;
            var childName = MonoBehaviorSingleton<ModularRobotsManager>.singleton.parentData.pairs[i].childName;

            PoulatePartStyle(styleName, parentName, childName);
        }
    }

    /// <summary>
    /// Unlike the three-argument version, this records each style in customData and rebuilds the
    /// LODs once at the end.
    /// </summary>
    public void PopulatePartStyle(string styleName, string[] parentNames)
    {
        for(int i = 0; i < parentNames.Length; i++)
        {
            PoulatePartStyle(styleName, parentNames[i]);
            customData.SetPartStyle(parentNames[i], styleName);
        }

        UpdateLODs();
    }

    public void PoulatePartStyle(string styleName, string parentName, string childName = "")
    {
        ModRobParentData.childParentPair pair;
        if(string.IsNullOrEmpty(childName))
        {
            // Single throws InvalidOperationException unless exactly one pair has this parent
            // name.
            pair = MonoBehaviorSingleton<ModularRobotsManager>.singleton.parentData.pairs.Single(s => s.parentName == parentName);
            if(pair != null)
            {
                childName = pair.childName;
            }
            else
            {
                GlobalUtils.DebugLogWarning("something went wrong setting parentName " + parentName + " to style " + styleName);
                return;
            }
        }

        // With bodyType "heavy", child "arm" and style "chrome", this loads
        // "ModRobParts/heavy/arm/chrome_arm". If the part is missing, the warning below is logged
        // after the old parts are already destroyed.
        var part = Resources.Load("ModRobParts/" + customData.bodyType + "/" + childName + "/" + styleName + "_" + childName, typeof(GameObject));
        

        var parentNameString = "modRob_" + customData.bodyType + "_" + parentName;

        // Created on demand. Found transforms are cached by name, a null result included, so a
        // failed search is not repeated.
        if(bodyLOD0.partParentTransformDictionary == null)
        {
            bodyLOD0.partParentTransformDictionary = new Dictionary<string, Transform>();
        }

        Transform parent_LOD0;
        if(bodyLOD0.partParentTransformDictionary.ContainsKey(parentNameString))
        {
            parent_LOD0 = bodyLOD0.partParentTransformDictionary[parentNameString];
        }
        else
        {
             // Searches from the robot root, where the LOD0 body is parented first, so its match is found.
             parent_LOD0 = FindChildRecursive(transform, parentNameString);
            bodyLOD0.partParentTransformDictionary.Add(parentNameString, parent_LOD0);
        }
        if(parent_LOD0 == null)
        {
            GlobalUtils.DebugLogWarning("Something went wrong...");
        }

        if(bodyLOD1.partParentTransformDictionary == null)
        {
            bodyLOD1.partParentTransformDictionary = new Dictionary<string, Transform>();
        }
        Transform parent_LOD1;

        if(bodyLOD1.partParentTransformDictionary.ContainsKey(parentNameString))
        {
            parent_LOD1 = bodyLOD1.partParentTransformDictionary[parentNameString];
        }
        else
        {
            parent_LOD1 = FindChildRecursive(bodyLOD1.transform, parentNameString);
            bodyLOD1.partParentTransformDictionary.Add(parentNameString, parent_LOD1);
        }
        if(parent_LOD1 == null)
        {
            GlobalUtils.DebugLogWarning("Something went wrong...");
        }

        // In play mode, children whose names lack "character" are destroyed. Destroy is deferred
        // to the end of the frame, so iteration is not disturbed. In edit mode the old parts stay.
        foreach(Transform child in parent_LOD0)
        {
            if(!child.name.Contains("character") && Application.isPlaying)
                Destroy(child.gameObject);
        }

        foreach(Transform child in parent_LOD1)
        {
            if(!child.name.Contains("character") && Application.isPlaying)
                Destroy(child.gameObject);
        }

        if(part != null)
        {
            GameObject curNewPart = (GameObject)Instantiate(part);
            curNewPart.name = curNewPart.name.Replace("(Clone)", string.Empty);

            // A part prefab with a populated LOD0 is split between the two parents. Without a
            // LODGroup, or with an empty LOD0, the whole part goes under the LOD0 parent only.
            var lodGroup = curNewPart.GetComponent<LODGroup>();
            bool deleteLODGroup = false;
            if(lodGroup != null)
            {
                var lods = lodGroup.GetLODs();
                if(lods[0].renderers.Length > 0)
                {
                    // Shifted by the root's position before SetParent, which keeps world position,
                    // so a part modeled at the origin lands on the robot.
                    lods[0].renderers[0].transform.position += transform.position;
                    lods[0].renderers[0].transform.SetParent(parent_LOD0);

                    lods[1].renderers[0].transform.position += transform.position;
                    lods[1].renderers[0].transform.SetParent(parent_LOD1);

                    if(Application.isPlaying)
                    {
                        Destroy(curNewPart);
                    }

                    if(lodGroup != null)
                    {
                        // Clears the wrapper's LODs so they no longer list the moved renderers. In
                        // edit mode the wrapper itself is not destroyed.
                        lodGroup.SetLODs(null);
                    }
                }
                else
                {
                    deleteLODGroup = true;
                    Destroy(lodGroup);
                }
            }
            else
            {
                deleteLODGroup = true;
            }

            if(deleteLODGroup)
            {
                curNewPart.transform.position += transform.position;
                curNewPart.transform.SetParent(parent_LOD0);
            }
        }
        else
        {
            GlobalUtils.DebugLogWarning("couldn't find part: " + childName);
        }
    }

    public string GetPartStyleName(int partIndex)
    {
        // Uses the first parent of the customizable part as the key. If no style is stored for it,
        // the body style is returned with a warning.
        string parentName = MonoBehaviorSingleton<ModularRobotsManager>.singleton.GetCustomizablePartByIndex(partIndex).partParentsToChange[0];

        if(customData.partParentStyleDictionary != null && customData.partParentStyleDictionary.ContainsKey(parentName))
        {
            return customData.partParentStyleDictionary[parentName];
        }
        else
        {
            GlobalUtils.DebugLogWarning("couldn't find part " + parentName);
            return customData.bodyStyle;
        }
    }

    public void SetPartStyle(int bodyPartIndex, string style)
    {
        PopulatePartStyle(style, MonoBehaviorSingleton<ModularRobotsManager>.singleton.GetCustomizablePartByIndex(bodyPartIndex).partParentsToChange);
    }

    /// <summary>
    /// Depth-first, checking t itself before its children. Returns the first match, or null.
    /// </summary>
    private Transform FindChildRecursive(Transform t, string name)
    {
        if(t.name == name)
            return t;
        foreach(Transform trans in t)
        {
            var outTrans = FindChildRecursive(trans, name);
            if(outTrans != null)
                return outTrans;
        }
        return null;
    }

    public Transform FindPartByName(string partName)
    {
        string childName = 
			"modRob_" +
			customData.bodyType +
			"_" + 
			partName;
        // A maximum LOD level of 0 allows full detail, so the LOD0 body is searched; any other
        // level searches the LOD1 body.
        if (QualitySettings.maximumLODLevel == 0) {
            return FindChildRecursive (bodyLOD0.transform, childName);
        } else {
            return FindChildRecursive (bodyLOD1.transform, childName);
        }
    }
    #endregion
}
