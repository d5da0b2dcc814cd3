using UnityEngine;
using Utils;

/// <remarks>
/// This singleton is accessed with "singleton" instead of
/// instance so it can be centralized and not step on
/// instances from any of the other singleton type variables
/// </remarks>
public class MonoBehaviorSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    //store reference to the instance
    private static T instance = null;

	#region Public Methods

    /// <summary>
    /// Retreives the singleton instance
    /// </summary>
    public static T singleton
    {
        get
        {
            // Unity's overloaded null test treats a destroyed component as missing, so a destroyed
            // instance is searched for again.
            if (!instance)
            {
                if (Application.isLoadingLevel)
                {
                    GlobalUtils.DebugLogWarning("Tried to get the singleton of type " + typeof(T).Name + " before the level was loaded");
                }

                // This scans the scene and runs only when nothing is cached. The warning fires on
                // every scan, even a successful one.
                instance = FindObjectOfType(typeof(T)) as T;
                GlobalUtils.DebugLogWarning("Called FindObjectOfType on " + typeof(T).Name + ", you probably don't want that to happen much");
            }

            if (!instance)
            {
                GlobalUtils.DebugLogError("Unable to find " + typeof(T).Name + ". Is it in the scene?");
            }

            // This can still be null, so callers must check.
            return instance;
        }
    }

    protected virtual void OnEnable()
    {
        // A second enabled copy only logs a warning. The most recently enabled copy becomes the
        // instance.
        if (Application.isPlaying && (instance != null) && (instance != this))
        {
            GlobalUtils.DebugLogWarning("There's already an instance of " + typeof(T).Name + " MonoBehaviorSingleton. Is it more than once in the scene?", this);
        }

        //If islaying in the unity editor, just use whatever component is on this game object so it functions irregardless of run mode
        instance = this as T;
    }

    // make sure to clean up after ourselves
    protected void OnDestroy()
    {
        // Destroying any copy clears the reference, and the next access scans the scene.
        instance = null;
    }

    public static bool SingletonExists()
    {
        return (instance != null);
    }

	#endregion Public Methods
}
