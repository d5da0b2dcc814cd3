using UnityEngine;
using Utils;

// Store animation triggers for all respective animators for a Soundfont
[CreateAssetMenu]
public class RobotAnimationTriggers : ScriptableObject
{
    /// <summary>
    /// Triggers are grouped by octave modifier, then by note value, with several variants per note.
    /// </summary>
    public string soundfontName;
    [System.Serializable]
    public class AnimationTriggers
    {
        public string[] triggers;
    }
    [System.Serializable]
    public class Octave
    {
        public int octaveModifierVal;
        public AnimationTriggers[] animationTriggers;
    }

    public Octave[] octaves;
}
