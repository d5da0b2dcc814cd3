// Stand-in for UnityEngine.EventSystems (Unity UI's event system, engine absent): UIBehaviour, EventSystem with the
// selection, event data and handler interfaces. There is no pointer; EventSystem.Click sends a click by hand.
using System;

namespace UnityEngine.EventSystems {
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour {
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class BaseEventData {
		public BaseEventData(EventSystem eventSystem) { }
	}

	// No pointer device exists: every click is a left click.
	public class PointerEventData : BaseEventData {
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
	}

	public class EventSystem : UIBehaviour {
		GameObject selected;
		internal bool alreadySelecting;

		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject => selected;

		void OnEnable() { if (current == null) current = this; }
		void OnDisable() { if (current == this) current = null; }

		public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));
		// Sends OnDeselect to the old selection and OnSelect to the new one.
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) {
			if (alreadySelecting) { Debug.LogError("Attempting to select " + selected + " while already selecting an object."); return; }
			if (selected == this.selected) return;
			alreadySelecting = true;
			try {
				Send<IDeselectHandler>(this.selected, h => h.OnDeselect(pointer));
				this.selected = selected;
				Send<ISelectHandler>(selected, h => h.OnSelect(pointer));
			} finally { alreadySelecting = false; }
		}

		// Test helper of the stand-in: a left click on go as the input module sends it (down, up, click), each to the
		// first object from go upwards that handles it.
		public static void Click(GameObject go) {
			var data = new PointerEventData(current);
			Send<IPointerDownHandler>(Handler<IPointerDownHandler>(go), h => h.OnPointerDown(data));
			Send<IPointerUpHandler>(Handler<IPointerUpHandler>(go), h => h.OnPointerUp(data));
			Send<IPointerClickHandler>(Handler<IPointerClickHandler>(go), h => h.OnPointerClick(data));
		}

		static GameObject Handler<T>(GameObject go) {
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				foreach (var c in t.GetComponents<T>()) if (!(c is Behaviour b) || b.isActiveAndEnabled) return t.gameObject;
			return null;
		}

		// Calls the handler on every enabled component of go that implements it; an exception is logged.
		internal static void Send<T>(GameObject go, Action<T> call) {
			if (go == null) return;
			foreach (var c in go.GetComponents<T>()) {
				if (c is Behaviour b && !b.isActiveAndEnabled) continue;
				try { call(c); } catch (Exception e) { Debug.LogException(e); }
			}
		}
	}

	public abstract class BaseRaycaster : UIBehaviour {
	}
}
