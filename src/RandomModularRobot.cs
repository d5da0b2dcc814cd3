/*
 * Rebuilds a modular robot at random. For each parent/child name pair in parentData, it clears the
 * parts under the matching bone and attaches a randomly chosen prefab loaded from Resources. This
 * runs once at Start, and again on any frame where the randomize flag has been set; the flag is
 * cleared first.
 */
using UnityEngine;

public class RandomModularRobot : MonoBehaviour
{
    public ModRobParentData parentData;
    public bool randomize;
    public string bodyType = "toon";

    void Start ()
    {
        Randomize();
    }
	
    void Update()
    {
        if(randomize)
        {
            randomize = false;
            Randomize();
        }
    }

    public void Randomize()
    {
        for(int i = 0; i < parentData.pairs.Length; i++)
        {
            // Both paths are built from bodyType: with "toon" and a pair (P, C), prefabs load from
            // ModRobParts/toon/C and the bone searched for is modRob_toon_P.
            Object[] partPrefabs = Resources.LoadAll("ModRobParts/" + bodyType + "/" + parentData.pairs[i].childName, typeof(GameObject));
            Transform t = FindChildRecursive(this.transform, "modRob_" + bodyType + "_" + parentData.pairs[i].parentName);

            foreach (Transform oldChild in t)
            {
                // Children whose names contain "character" are kept; Unity destroys the others at
                // the end of the frame.
                if (!oldChild.name.Contains("character"))
                {
                    GameObject.Destroy(oldChild.gameObject);
                }
            }
            
            if (partPrefabs.Length > 0)
            {
                // The integer Random.Range excludes its upper bound, so every loaded prefab is a
                // valid pick.
                GameObject newChild = (GameObject)Instantiate(partPrefabs[Random.Range(0, partPrefabs.Length)]);
                newChild.name = newChild.name.Replace("(Clone)", string.Empty);
                newChild.transform.SetParent(t);
            }
            else
            {
                Utils.GlobalUtils.DebugLogWarning("no parts for " + parentData.pairs[i].childName);
            }
        }
    }
    
    /// <summary>
    /// Depth-first search that checks t itself first, returns the first match and returns null when
    /// none is found.
    /// </summary>
    Transform FindChildRecursive(Transform t, string name)
    {
        Utils.GlobalUtils.DebugLog(name + " " + t.name);
        if(t.name == name)
        {
            return t;
        }
        else
        {
            foreach(Transform child in t)
            {
                Transform newT = FindChildRecursive(child, name);
                if(newT != null)
                {
                    return newT;
                }
            }
            
        }
        return null;
    }
    
}
