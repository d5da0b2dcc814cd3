// The creative UI scene (build index 6), loaded over the studio in create mode: the Rack (display, BPM rack, key and
// scale rack with its cells, mixer with five channels), the switch-instrument buttons and panel, and the band
// rearranging (its cameras and UI). Controls call their handlers as their inspector events do.
using System;
using CSharpSynthHelpers;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	/// <summary>
	/// RegisterScenes in GameStart.cs calls this. Without the body below, Setup would still
	/// register build index 6, but with a null builder.
	/// </summary>
	static partial void RegisterCreativeUI();
	static partial void RegisterCreativeUI() {
		// Setup looks up each Scenes value in builders when it registers the scene, so this entry
		// is what gives CreativeUI its contents.
		builders[(int)Scenes.CreativeUI] = BuildCreativeUIScene;
	}

	/// <summary>
	/// The canvas rect built here is the parent of the UI. It is also handed to the switch buttons
	/// and the panel as their canvasRectTransform.
	/// </summary>
	static void BuildCreativeUIScene(Scene scene) {
		var canvas = StudioParts.Rect("CreativeCanvas", null, new Vector2(1920, 1080));
		// Both Rack and RearrangeBandUIParent get this object as creativeModeUIParent. The
		// switch-instrument and rearrange buttons hang under it too.
		var creativeUI = Blank("CreativeModeUI", canvas);

		var rack = Add<Rack>("Rack", creativeUI.transform);
		rack.myGameObject = rack.gameObject;
		rack.creativeModeUIParent = creativeUI;
		rack.closeOutsideButton = Add<Button>("CloseOutside", rack.transform).gameObject;
		// A click on the area outside the rack closes it, through the button's onClick, as the
		// inspector would wire it.
		UnityEventTools.AddPersistentListener(rack.closeOutsideButton.GetComponent<Button>().onClick, rack.Close);

		var display = StudioParts.Rect("Display", rack.transform, new Vector2(1200, 100));
		rack.displayParentTransform = display;
		rack.displayRackKeyImage = Add<Image>("Key", display);
		rack.displayRackScaleImage = Add<Image>("Scale", display);
		rack.displayRackBPMLabel = Add<Text>("BPM", display);
		// Each part of the display opens its own rack: the BPM label, the key picture and the
		// scale picture.
		Button(rack.displayRackBPMLabel.gameObject, rack.ShowBPMRack);
		Button(rack.displayRackKeyImage.gameObject, rack.ShowKeyRack);
		Button(rack.displayRackScaleImage.gameObject, rack.ShowScaleRack);
		rack.mixerButton = Add<Toggle>("MixerButton", display);
		// This is a void listener, so ShowMixer runs on every toggle change without receiving the
		// toggle's bool.
		UnityEventTools.AddVoidPersistentListener(rack.mixerButton.onValueChanged, rack.ShowMixer);

		rack.bpmRackParentTransform = StudioParts.Rect("BPMRack", display, new Vector2(1200, 200));
		rack.bpmRackParentImage = rack.bpmRackParentTransform.gameObject.AddComponent<Image>();
		rack.bpmRackLabel = Add<Text>("BPMLabel", rack.bpmRackParentTransform);
		rack.bpmSlider = Add<Slider>("BPMSlider", rack.bpmRackParentTransform);
		// As with the mixer toggle, BPMSliderChanged gets no slider value.
		UnityEventTools.AddVoidPersistentListener(rack.bpmSlider.onValueChanged, rack.BPMSliderChanged);
		Button(Blank("BPMUp", rack.bpmRackParentTransform), rack.BPMUpOne);
		Button(Blank("BPMDown", rack.bpmRackParentTransform), rack.BPMDownOne);

		// Key and scale cells: one button and one picture for each key 60-71 and each scale.
		var keyScale = StudioParts.Rect("KeyScaleRack", display, new Vector2(1200, 150));
		rack.scaleKeyRackParentTransform = keyScale;
		rack.selectionIndicator = StudioParts.Rect("Selection", keyScale, Vector2.zero);
		Button(Blank("Up", keyScale), rack.KeyScaleUpOne);
		Button(Blank("Down", keyScale), rack.KeyScaleDownOne);
		rack.keySpriteGO = Blank("Keys", keyScale);
		rack.scaleSpriteGO = Blank("Scales", keyScale);
		rack.keySprites = new KeySprite[12];
		// The sprite table and the buttons use the same key. For example, i = 0 gives C_4_ and i =
		// 11 the key eleven steps above it.
		for (int i = 0; i < 12; i++) {
			var key = MidiMiddleRowNotes.C_4_ + i;
			Add<RackKeyButton>(key.ToString(), rack.keySpriteGO.transform).key = key;
			rack.keySprites[i] = new KeySprite { key = key, sprite = new Sprite { name = key.ToString() } };
		}
		// Cells come from the enum itself, so every Scales value gets a button and a sprite, and a
		// new value gets a cell without a change here.
		var scales = (Scales[])Enum.GetValues(typeof(Scales));
		rack.scaleSprites = new ScaleSprite[scales.Length];
		for (int i = 0; i < scales.Length; i++) {
			Add<RackScaleButton>(scales[i].ToString(), rack.scaleSpriteGO.transform).scale = scales[i];
			rack.scaleSprites[i] = new ScaleSprite { scale = scales[i], sprite = new Sprite { name = scales[i].ToString() } };
		}

		// The mixer: per channel a volume slider, mute and solo toggles and a VU meter.
		var mixer = StudioParts.Rect("Mixer", display, new Vector2(1200, 300));
		rack.mixerParentTransform = mixer;
		rack.mixerParentImage = mixer.gameObject.AddComponent<Image>();
		// All four arrays use the same length and are filled at the same index i, so index i means
		// channel i in each of them.
		rack.soundboardChannels = new RackSoundboardChannel[UnitySynthTest.INSTRUMENTS];
		rack.sliders = new Slider[UnitySynthTest.INSTRUMENTS];
		rack.muteButtons = new Toggle[UnitySynthTest.INSTRUMENTS];
		rack.soloButtons = new Toggle[UnitySynthTest.INSTRUMENTS];
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			var channel = Add<RackSoundboardChannel>("Channel " + i, mixer);
			// The position and channel both start as the loop index.
			channel.position = channel.channel = i;
			rack.soundboardChannels[i] = channel;
			rack.sliders[i] = Add<Slider>("Volume", channel.transform);
			// This listener is typed, so SliderChange receives the slider's float. Mute and Solo
			// below use void listeners and receive no bool.
			UnityEventTools.AddPersistentListener(rack.sliders[i].onValueChanged, channel.SliderChange);
			rack.muteButtons[i] = Add<Toggle>("Mute", channel.transform);
			UnityEventTools.AddVoidPersistentListener(rack.muteButtons[i].onValueChanged, channel.Mute);
			rack.soloButtons[i] = Add<Toggle>("Solo", channel.transform);
			UnityEventTools.AddVoidPersistentListener(rack.soloButtons[i].onValueChanged, channel.Solo);
			var meter = Add<RackVUMeter>("VUMeter", channel.transform);
			meter.soundboardChannel = channel;
			// Each VU meter is given five light objects, one per step of its display.
			meter.lights = new GameObject[5];
			for (int l = 0; l < 5; l++) {
				meter.lights[l] = Blank("Light " + l, meter.transform);
			}
		}

		rack.switchButtons = new SwitchInstrumentButton[UnitySynthTest.INSTRUMENTS];
		// Each switch button is given its channel number and its own RectTransform, and its click
		// calls OnClick.
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			var button = Add<SwitchInstrumentButton>("SwitchInstrument " + i, creativeUI.transform);
			button.channel = i;
			button.canvasRectTransform = canvas;
			button.rectTransform = button.gameObject.AddComponent<RectTransform>();
			Button(button.gameObject, button.OnClick);
			rack.switchButtons[i] = button;
		}

		var rearrangeButton = Add<RearrangeBandButton>("RearrangeButton", creativeUI.transform);
		rearrangeButton.button = rearrangeButton.gameObject.AddComponent<Button>();

		var panel = Add<SwitchInstrumentPanel>("SwitchInstrumentPanel", canvas);
		panel.canvasRectTransform = canvas;
		panel.window = StudioParts.Rect("Window", panel.transform, new Vector2(400, 400));
		panel.sfzName = Add<Text>("Instrument", panel.window);
		panel.robotName = Add<Text>("Robot", panel.window);
		Button(Blank("NextInstrument", panel.window), panel.NextInstrument);
		Button(Blank("PreviousInstrument", panel.window), panel.PreviousInstrument);
		Button(Blank("NextRobot", panel.window), panel.NextRobot);
		Button(Blank("PreviousRobot", panel.window), panel.PreviousRobot);
		panel.dropdown = Add<Dropdown>("RobotType", panel.window);
		UnityEventTools.AddPersistentListener(panel.dropdown.onValueChanged, panel.OnDropdownValueChange);
		// The panel hides these objects during play; only the rearrange button is listed.
		panel.hideOnPlay = new[] { rearrangeButton.gameObject };

		// Rearranging: the front and top cameras over the stage, and the UI shown while rearranging.
		var rearrange = Add<RearrangeBand>("RearrangeBand");
		rearrange.RearrangeBandCamerasParent = Blank("RearrangeBandCameras", rearrange.transform);
		Add<Camera>("FrontCamera", rearrange.RearrangeBandCamerasParent.transform).gameObject.AddComponent<RearrangeBandCameraFront>();
		// The top camera looks down on the stage and is the main camera while rearranging, so drags move robots
		// over the floor.
		var top = Add<Camera>("TopCamera", rearrange.RearrangeBandCamerasParent.transform);
		top.gameObject.tag = "MainCamera";
		// The 90-degree turn about x points the camera straight down. Being orthographic, it shows
		// the floor at one scale.
		top.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
		top.orthographic = true;
		top.gameObject.AddComponent<RearrangeBandCameraTop>();
		var rearrangeUI = Add<RearrangeBandUIParent>("RearrangeBandUI", canvas);
		rearrangeUI.creativeModeUIParent = creativeUI;
		// The done button uses the same RearrangeBandButton type as the rearrange button; the two
		// objects differ only in name and parent.
		var doneButton = Add<RearrangeBandButton>("DoneButton", rearrangeUI.transform);
		doneButton.button = doneButton.gameObject.AddComponent<Button>();
	}
}
