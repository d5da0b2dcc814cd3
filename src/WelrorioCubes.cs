using UnityEngine;
using System.Collections;

/// <summary>
/// The background cubes of the puzzle, brain and loop-editor scenes, kept in the persistent scene
/// under parentGO (a child, so this component stays active). AnimateCubes fades them from
/// topColor to a colour; when that ends while zoomingIn is set, the puzzle is told the zoom has
/// finished.
/// </summary>
public class WelrorioCubes : MonoBehaviorSingleton<WelrorioCubes>
{
	public GameObject parentGO;
	public Camera cam;
	public Renderer[] cubes;
	public Color topColor = Color.white;
	public bool zoomingIn;
	public float animationTime = 1f;

	Coroutine animating;

	/// <summary>
	/// A render texture makes the cubes' camera draw into it (the brain's background).
	/// </summary>
	public void AnimateCubes(Color color, RenderTexture target = null)
	{
		if (animating != null)
		{
			StopCoroutine(animating);
		}
		parentGO.SetActive(true);
		cam.targetTexture = target;
		animating = StartCoroutine(Animate(color));
	}

	/// <summary>
	/// Stops the animation and hides the cubes until a scene shows them again; a zoom stopped this way never
	/// finishes.
	/// </summary>
	public void StopCubes()
	{
		if (animating != null)
		{
			StopCoroutine(animating);
			animating = null;
		}
		zoomingIn = false;
		parentGO.SetActive(false);
	}

	IEnumerator Animate(Color color)
	{
		Color from = topColor;
		for (float t = 0f; t < animationTime; t += Time.deltaTime)
		{
			SetColor(Color.Lerp(from, color, t / animationTime));
			yield return null;
		}
		SetColor(color);
		animating = null;
		if (zoomingIn)
		{
			zoomingIn = false;
			MonoBehaviorSingleton<PuzzleManager>.singleton.FinishedZoom();
		}
	}

	void SetColor(Color color)
	{
		for (int i = 0; i < cubes.Length; i++)
		{
			cubes[i].material.color = color;
		}
	}
}
