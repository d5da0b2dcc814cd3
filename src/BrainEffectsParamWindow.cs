/*
 * Builds a column of parameter widgets for the audio effect picked for the current brain channel.
 * SetCurrentEffect resolves the effect name to a component type, finds that component on the
 * channel player chosen by the brain index, and gives each public float property that is not
 * obsolete one pooled widget, along with its range, the level data and the component. Widgets go
 * into a static list so the static ReturnWidgetsToPool can give all of them back. Awake must run
 * first, because it creates both the pool and the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;
using DG.Tweening;
using UnityEngine.UI;

/// \cond
public class BrainEffectsParamWindow : MonoBehaviour
{
    public LevelData data;
    public Text effectNameLabel;
    public Transform scrollParent;
    public GameObject paramWidgetPrefab;
    /// <summary>
    /// The pool and the widget list are static, so they are shared by every instance, and each
    /// Awake replaces them with new ones.
    /// </summary>
    public static PoolManager paramWidgetPool;
    private static List<GameObject> currentWidgets;

    /// <summary>
    /// Never assigned here, so it keeps its default of zero and the first widget sits at y 0.
    /// </summary>
    private float paramYPos;
    private float paramXPos = 12f;
    /// <summary>
    /// Vertical step between widgets; the widget with param 2 lands at y = 0 + 2 * -51.51 =
    /// -103.02.
    /// </summary>
    private float paramYIncrementVal = -51.510628f;

    void Awake()
    {
        paramWidgetPool = new PoolManager(paramWidgetPrefab);
        currentWidgets = new List<GameObject>();
    }

    public static void ReturnWidgetsToPool()
    {
        // While the application is quitting it returns at once, leaving both the pool and the list
        // untouched.
        if (GlobalUtils.singleton.applicationQuitting) { return; }
        for (int i = 0; i < currentWidgets.Count; i++)
        {
            paramWidgetPool.ReturnObjectToPool(currentWidgets[i]);
        }
        // Clearing after the loop keeps a later call from returning the same objects to the pool a
        // second time.
        currentWidgets.Clear();
    }

    public void SetCurrentEffect(string currentEffect, LevelData data)
    {
        // This method only adds widgets and never removes earlier ones, so callers call
        // ReturnWidgetsToPool first to avoid stacking two sets.
        this.data = data;

        effectNameLabel.text = currentEffect;

        System.Type effectType = EffectsManager.singleton.getEffectComponent(currentEffect);

        // The label is already set, so an unknown or none effect shows its name with no widgets.
        if (effectType == null)
        {
            return; // no effect/due to None
        }

        Component comp = EffectsManager.singleton.midiChannelPlayers[BrainManager.singleton.brainIndex].GetComponent(effectType);

        // AudioVolumeFilter takes the single-widget branch below; when the component is missing
        // for any other type, nothing is built.
        if (comp != null && effectType != typeof(AudioVolumeFilter))
        {
            PropertyInfo[] properties = effectType.GetProperties();

            int param = 0;

            // get param widget var string and its min/max

            foreach (PropertyInfo prop in properties)
            {
                if (prop.PropertyType == typeof(float) && !prop.IsDefined(typeof(System.ObsoleteAttribute), true))
                {
                    // default values

                    float min = 0f;
                    // Any float property not matched by name below keeps this 0 to 1 range.
                    float max = 1f;

                    // get range

                    if (prop.Name == "cutoffFrequency")
                    {
                        min = 10f;
                        max = 22000f;
                    }
                    else if (prop.Name == "delay" && effectType == typeof(UnityEngine.AudioChorusFilter))
                    {
                        min = 0.1f;
                        max = 100f;
                    }
                    else if (prop.Name == "delay" && effectType == typeof(UnityEngine.AudioEchoFilter))
                    {
                        // Derived from tempo: at 120 BPM this gives 30000 / 120 = 250, so the
                        // range is 125 to 1000.
                        float beatLength = 30000 / UnitySynthTest.singleton.midiBPM;

                        min = beatLength / 2f;
                        max = beatLength * 4;
                    }
                    else if (prop.Name == "rate")
                    {
                        max = 20;
                    }
                    else if (prop.Name == "highpassResonanceQ" || prop.Name == "lowpassResonanceQ")
                    {
                        min = 1;
                        max = 10;
                    }
                    else if (prop.Name == "dryLevel" || prop.Name == "room" || prop.Name == "roomHF" || prop.Name == "roomLF")
                    {
                        min = -10000;
                        max = 0;
                    }
                    else if (prop.Name == "roomRolloff")
                    {
                        max = 10;
                    }
                    else if (prop.Name == "decayTime")
                    {
                        min = 0.1f;
                        max = 20;
                    }
                    else if (prop.Name == "decayHFRatio")
                    {
                        min = 0.1f;
                        max = 2;
                    }
                    else if (prop.Name == "reflectionsLevel")
                    {
                        min = -10000;
                        max = 1000;
                    }
                    else if (prop.Name == "reflectionsDelay" || prop.Name == "reverbLevel")
                    {
                        min = -10000;
                        max = 2000;
                    }
                    else if (prop.Name == "reverbDelay")
                    {
                        max = 0.1f;
                    }
                    else if (prop.Name == "diffusion" || prop.Name == "density")
                    {
                        max = 100;
                    }
                    else if (prop.Name == "hfReference")
                    {
                        min = 20;
                        max = 20000;
                    }
                    else if (prop.Name == "lfReference")
                    {
                        min = 20;
                        max = 1000;
                    }
                    else if (prop.Name == "volume")
                    {
                        // Assumes the first custom attribute on the volume property is a
                        // RangeAttribute; a different attribute, or none at all, makes this cast
                        // or lookup throw.
                        RangeAttribute r = (RangeAttribute)prop.GetCustomAttributes(false).GetValue(0);
                        min = r.min;
                        max = r.max;
                    }

                    GameObject p = paramWidgetPool.GetObjectFromPool();
                    p.transform.SetParent(scrollParent, false);
                    p.transform.localPosition = new Vector3(paramXPos, paramYPos + (paramYIncrementVal * param), 0f);

                    currentWidgets.Add(p);

                    ParamWidget widget = p.GetComponent<ParamWidget>();

                    widget.SetValues(min, max, prop, data, effectType, comp);
                    // The counter advances only when a widget is created, so skipped properties
                    // leave no gaps in the column.
                    param++;
                }
            }
        }
        else if (effectType == typeof(AudioVolumeFilter))
        {
            GameObject p = paramWidgetPool.GetObjectFromPool();
            p.transform.SetParent(scrollParent, false);
            // The volume filter always takes the top slot.
            p.transform.localPosition = new Vector3(paramXPos, paramYPos, 0f);

            currentWidgets.Add(p);

            ParamWidget widget = p.GetComponent<ParamWidget>();

            // A null property with a fixed 0 to 1 range tells the widget there is no reflected
            // property for this filter.
            widget.SetValues(0f, 1f, null, data, effectType, comp);
        }
    }
}
/// \endcond
