/*
 * Shows a chip's top until Explode swaps it for an explosion object, which the explosion clip's
 * finished callback hides again. OnEnable restores the top and full scale, undoing Morph's
 * one-second DOTween shrink to zero.
 */
using UnityEngine;
using DG.Tweening;

public class ChipTop : MonoBehaviour
{
	public GameObject topGO;
	public GameObject explosionGO;

	public SingleAnimationPlayable explosionAnim;

	void Reset()
	{
		if (explosionAnim == null)
			explosionAnim = GetComponent<SingleAnimationPlayable>();
	}

	void Start()
	{
		Reset();
		explosionGO.SetActive(true);
		explosionGO.SetActive(false);
	}

	public void OnEndOfExplosion()
	{
        explosionGO.SetActive(false);
	}

	void OnEnable()
	{
		topGO.SetActive(true);
		explosionGO.SetActive(false);

		transform.localScale = Vector3.one;
	}

	public void Explode()
	{
		topGO.SetActive(false);
		explosionGO.SetActive(true);
		explosionAnim.OnClipFinished -= OnEndOfExplosion;
		// Removing the handler first keeps it subscribed exactly once, however often Explode runs.
		explosionAnim.OnClipFinished += OnEndOfExplosion;
		explosionAnim.Stop();
		explosionAnim.Play();
	}

	public void Morph()
	{
		transform.DOScale(Vector3.zero, 1);
	}
}
