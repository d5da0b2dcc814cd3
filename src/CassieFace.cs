/*
 * Shows a face sprite that is revealed over the previous one: SetImage copies the old sprite into
 * blankImage and tweens a slider from 0 to 1 to uncover the new face. Awake parents the object by
 * quality level and saves the face tint that ResetMat restores.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CassieFace : MonoBehaviour 
{
	public Image blankImage;
	public Slider unlockSlider;
	public Image faceImage;
	public Material mat;
	public Transform LOD0Parent;
	public Transform LOD1Parent;
	
	Color faceImageTint;
	
	public Sprite[] sprites;

	Tweener matTween = null;

	void Awake()
	{
		// Quality levels above 2 use the LOD0 parent, lower ones LOD1.
		if(QualitySettings.GetQualityLevel() > 2)
		{
			transform.SetParent(LOD0Parent);
		}else{
			transform.SetParent(LOD1Parent);
		}
		faceImageTint = faceImage.color;
	}

	public void NoImage()
	{
		unlockSlider.value = 0;
		blankImage.enabled = false;
	}

	public void SetImage(int spriteIndex)
	{
		// The outgoing sprite stays visible in blankImage during the reveal.
		blankImage.sprite = faceImage.sprite;
		ResetMat();
		blankImage.enabled = true;
		unlockSlider.value = 0;
		faceImage.sprite = sprites[spriteIndex];
		TweenSlider(1);
	}

	public void SetImageNoTween(int spriteIndex)
	{
		ResetMat();
		faceImage.sprite = sprites[spriteIndex];
	}

	public void TweenSlider(float time)
	{
		ResetMat();
		blankImage.enabled = true;
		unlockSlider.value = 0;
		unlockSlider.DOValue(1, time).SetEase(Ease.OutQuint);
	}

	public void TweenAlpha(float time)
	{
		// Stored so ResetMat can kill the fade before restoring the tint.
		matTween = faceImage.DOFade(0, time).SetEase(Ease.Linear);
	}

	void ResetMat()
	{
		if(mat != null)
		{
			if(matTween != null)
			{
				DOTween.Kill(matTween);
			}
			mat.color = Color.white;
		}
		faceImage.color = faceImageTint;
	}

	void OnDisable()
	{
		ResetMat();
	}
}
