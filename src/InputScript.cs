using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Turns mouse and touch input into touchBegin/touchHold/touchRelease/touchReleaseAsButton calls
/// on the TouchableObject under the pointer. Each finger (and the mouse) keeps the object its
/// touch began on until it lifts.
/// </summary>
public class InputScript : MonoBehaviour
{
	/// <summary>
	/// While set, no input reaches the objects and held touches are dropped.
	/// </summary>
	public static bool StopInput;
	/// <summary>
	/// Set by a UI control that handled the click, so the release does not also click the object
	/// behind it. Cleared at the end of each frame's input.
	/// </summary>
	public static bool ignoreNextInput;
	public static Camera mainCamera;

	const int mouseId = -1;
	Dictionary<int, TouchableObject> held = new Dictionary<int, TouchableObject>();

	void Update()
	{
		Camera main = Camera.main;
		if (main != null)
		{
			mainCamera = main;
		}

		if (StopInput || mainCamera == null)
		{
			held.Clear();
		}
		else if (Input.touchCount > 0)
		{
			for (int i = 0; i < Input.touchCount; i++)
			{
				Touch t = Input.GetTouch(i);
				switch (t.phase)
				{
					case TouchPhase.Began:
						Begin(t.fingerId, t.position);
						break;
					case TouchPhase.Moved:
					case TouchPhase.Stationary:
						Hold(t.fingerId, t.position);
						break;
					default:
						Release(t.fingerId, t.position);
						break;
				}
			}
		}
		else
		{
			Vector2 pos = Input.mousePosition;
			if (Input.GetMouseButtonDown(0))
			{
				Begin(mouseId, pos);
			}
			else if (Input.GetMouseButton(0))
			{
				Hold(mouseId, pos);
			}
			else if (Input.GetMouseButtonUp(0))
			{
				Release(mouseId, pos);
			}
		}
		ignoreNextInput = false;
	}

	/// <summary>
	/// The TouchableObject on the nearest collider under the screen point, or null. A press on an open tag sphere
	/// goes to the nearest of its tags or of the other brain nodes along the ray, else to the sphere itself, which
	/// turns when dragged (the sphere encloses the node it opens from).
	/// </summary>
	TouchableObject ObjectAt(Vector2 pos)
	{
		RaycastHit[] hits = Physics.RaycastAll(mainCamera.ScreenPointToRay(pos));
		if (hits.Length == 0)
		{
			return null;
		}
		System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));
		TagCloudSphere sphere = hits[0].collider.GetComponent<TagCloudSphere>();
		if (sphere != null && sphere.isOpen)
		{
			foreach (RaycastHit hit in hits)
			{
				Transform t = hit.collider.transform;
				if (t.parent == sphere.transform || (t != sphere.transform.parent && t.GetComponent<BrainNavNode>() != null))
				{
					return hit.collider.GetComponent<TouchableObject>();
				}
			}
		}
		return hits[0].collider.GetComponent<TouchableObject>();
	}

	static bool IsAlive(TouchableObject obj)
	{
		// A destroyed component compares equal to null only as a UnityEngine.Object.
		return obj != null && (obj as Object) != null;
	}

	void Begin(int id, Vector2 pos)
	{
		TouchableObject obj = ObjectAt(pos);
		held.Remove(id);
		if (obj != null)
		{
			obj = obj.touchBegin(pos);
			if (obj != null)
			{
				held[id] = obj;
			}
		}
	}

	void Hold(int id, Vector2 pos)
	{
		TouchableObject obj;
		if (held.TryGetValue(id, out obj))
		{
			if (IsAlive(obj))
			{
				obj.touchHold(pos);
			}
			else
			{
				held.Remove(id);
			}
		}
	}

	void Release(int id, Vector2 pos)
	{
		TouchableObject obj;
		if (!held.TryGetValue(id, out obj))
		{
			return;
		}
		held.Remove(id);
		if (!IsAlive(obj))
		{
			return;
		}
		obj.touchRelease(pos);
		// The object itself decides from time and distance whether the release was a click.
		if (!ignoreNextInput && IsAlive(obj))
		{
			obj.touchReleaseAsButton(pos);
		}
	}
}
