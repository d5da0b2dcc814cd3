using UnityEngine;

public class ColorPickerTester : MonoBehaviour
{

	public Renderer renderer;
	public HSVPicker picker;


	// Use this for initialization
	void Start ()
	{
		picker.onValueChanged.AddListener(color =>
		{
			renderer.material.color = color;
		});
     // The listener fires only on later changes, so apply the starting colour here.
     renderer.material.color = picker.currentColor;
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
