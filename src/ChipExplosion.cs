/*
 * Plays an explosion animation whenever this object is enabled; when the clip finishes, it returns
 * the parent chip to its pool and deactivates itself.
 */
using UnityEngine;

public class ChipExplosion : MonoBehaviour {
    public Chip chip;
    public SingleAnimationPlayable anim;

    void Reset() {
        if (chip == null && transform.parent != null) {
            chip = transform.parent.GetComponent<Chip>();
        }
        if (anim == null) {
            anim = GetComponent<SingleAnimationPlayable>();
        }
    }

    public void OnEndOfExplosion() {
        chip.ReturnToPool();
        gameObject.SetActive(false);
    }

    void OnEnable() {
        Reset();
        // Removing the handler before adding it keeps exactly one subscription, even if the object
        // is enabled many times.
        anim.OnClipFinished -= OnEndOfExplosion;
        anim.OnClipFinished += OnEndOfExplosion;
        anim.Stop();
        anim.Play();
    }
}
