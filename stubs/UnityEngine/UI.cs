// Stand-in for UnityEngine.UI (Unity UI, engine absent): graphics and controls that keep their values and fire their
// events when set or clicked, as Unity's do. Nothing is drawn.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI {
	/// <summary>
	/// Controls keep their state in fields, and setters, pointer handlers and the toggle group call
	/// each other to keep a group's toggles exclusive before onValueChanged is raised.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour {
		public virtual Color color { get; set; } = Color.white;
		// Unity builds the quad of the rect here; the stand-in draws nothing and never calls it.
		protected virtual void OnPopulateMesh(Mesh m) { }
	}

	public abstract class MaskableGraphic : Graphic {
	}

	public class Text : MaskableGraphic {
		string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Image : MaskableGraphic {
		public Sprite sprite { get; set; }
	}

	[RequireComponent(typeof(Canvas))]
	public class GraphicRaycaster : BaseRaycaster {
	}

	// Controls sit on a RectTransform, as they do under a Canvas.
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour {
		public bool interactable { get; set; } = true;
		// Also false while a CanvasGroup above forbids interaction.
		public virtual bool IsInteractable() => interactable && CanvasGroup.AllowsInteraction(transform);
		public virtual void Select() {
			var es = EventSystem.current;
			if (es != null && !es.alreadySelecting) es.SetSelectedGameObject(gameObject);
		}
	}

	public class Button : Selectable, IPointerClickHandler {
		public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		/// <summary>
		/// The event data is ignored, so a click with any mouse button counts here; Unity's Button
		/// reacts only to the left button.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) {
			if (!IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler {
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool m_IsOn;
		ToggleGroup m_Group;

		public ToggleGroup group { get => m_Group; set { m_Group = value; SetToggleGroup(value, true); } }
		public bool isOn { get => m_IsOn; set => Set(value); }

		void OnEnable() => SetToggleGroup(m_Group, false);
		void OnDisable() => SetToggleGroup(null, false);

		void SetToggleGroup(ToggleGroup newGroup, bool setMember) {
			ToggleGroup old = m_Group;
			if (m_Group != null) m_Group.toggles.Remove(this);
			if (setMember) m_Group = newGroup;
			if (newGroup != null && IsActive() && !newGroup.toggles.Contains(this)) newGroup.toggles.Add(this);
			if (newGroup != null && newGroup != old && m_IsOn && IsActive()) newGroup.NotifyToggleOn(this);
		}

		// A group that allows no switch-off keeps its last toggle on; the event fires with the value kept.
		void Set(bool value) {
			if (m_IsOn == value) return;
			m_IsOn = value;
			if (m_Group != null && IsActive() && (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)) {
				m_IsOn = true;
				m_Group.NotifyToggleOn(this);
			}
			onValueChanged.Invoke(m_IsOn);
		}

		/// <summary>
		/// Unity's Toggle also acts only on a left click, but this one flips on any click.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) {
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class ToggleGroup : UIBehaviour {
		internal readonly List<Toggle> toggles = new List<Toggle>();
		public bool allowSwitchOff { get; set; }

		internal void NotifyToggleOn(Toggle toggle) {
			foreach (var t in toggles.ToArray()) if (t != toggle) t.isOn = false;
		}
		public bool AnyTogglesOn() => toggles.Exists(t => t.isOn);
		public IEnumerable<Toggle> ActiveToggles() => toggles.Where(t => t.isOn);
	}

	public class Slider : Selectable {
		public class SliderEvent : UnityEvent<float> { }
		public SliderEvent onValueChanged = new SliderEvent();
		float m_Min, m_Max = 1f, m_Value;
		bool m_Whole;

		public float minValue { get => m_Min; set { if (m_Min == value) return; m_Min = value; Set(m_Value); } }
		public float maxValue { get => m_Max; set { if (m_Max == value) return; m_Max = value; Set(m_Value); } }
		public bool wholeNumbers { get => m_Whole; set { if (m_Whole == value) return; m_Whole = value; Set(m_Value); } }
		public virtual float value { get => m_Whole ? Mathf.Round(m_Value) : m_Value; set => Set(value); }

		// Clamped to the range and rounded with wholeNumbers; the event fires when the value changes.
		void Set(float input) {
			float v = Mathf.Clamp(input, m_Min, m_Max);
			if (m_Whole) v = Mathf.Round(v);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable, IPointerClickHandler, ISelectHandler, IDeselectHandler {
		public class OnChangeEvent : UnityEvent<string> { }
		public class SubmitEvent : UnityEvent<string> { }
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		string m_Text = "";
		bool m_AllowInput;

		public string text {
			get => m_Text;
			set {
				value = value ?? "";
				if (m_Text == value) return;
				m_Text = value;
				onValueChanged.Invoke(m_Text);
			}
		}
		// True while the field takes typing (activated by select or click until deselected).
		public bool isFocused => m_AllowInput;

		public void ActivateInputField() {
			if (IsActive() && IsInteractable()) m_AllowInput = true;
		}
		// Ends editing and sends onEndEdit with the text.
		public void DeactivateInputField() {
			if (!m_AllowInput) return;
			m_AllowInput = false;
			onEndEdit.Invoke(m_Text);
		}
		public virtual void OnSelect(BaseEventData eventData) => ActivateInputField();
		public virtual void OnDeselect(BaseEventData eventData) => DeactivateInputField();
		/// <summary>
		/// Unity's InputField also ignores clicks made with any button other than the left one.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) {
			ActivateInputField();
		}
	}

	public class Dropdown : Selectable {
		public class OptionData {
			public string text { get; set; }
			public OptionData(string text) { this.text = text; }
		}
		public class DropdownEvent : UnityEvent<int> { }
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public Text captionText { get; set; }
		public List<OptionData> options { get; set; } = new List<OptionData>();
		int m_Value;

		public int value {
			get => m_Value;
			set {
				if (value == m_Value || options.Count == 0) return;
				m_Value = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(m_Value);
			}
		}
		public void RefreshShownValue() {
			if (captionText != null) captionText.text = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)].text ?? "" : "";
		}
		public void AddOptions(List<OptionData> options) { this.options.AddRange(options); RefreshShownValue(); }
		public void AddOptions(List<string> options) => AddOptions(options.Select(s => new OptionData(s)).ToList());
		public void ClearOptions() { options.Clear(); m_Value = 0; RefreshShownValue(); }
	}
}
