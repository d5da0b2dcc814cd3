/*
 * Runs the robot customization screen as a series of step panels. Step 0 picks body type, style
 * and color. Step 1 picks a style for each body part by clicking parts on the model. Step 2 names,
 * saves, loads and deletes robots stored as XML files. The screen edits one robot at a time,
 * chosen from ModularRobotLoader's list by customRobotIndex. Most changes return that robot to its
 * pool, rebuild it through ModularRobotsManager and refresh the labels with UpdateUI. Update spins
 * the robot around its vertical axis when the mouse is dragged, except while the color picker or
 * the saved-name list is in use.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ModularRobotCustomizeUI : MonoBehaviorSingleton<ModularRobotCustomizeUI>
{
	public GameObject canvas;

	[Header("UI References")]
	public HSVPicker hsvPicker;
	public GameObject backButton;
	public GameObject nextButton;
	public GameObject[] stepUIParents;

	/// <summary>
	/// The slot in ModularRobotLoader.modRobs being edited. It also picks the labRobots entry that
	/// saving and loading overwrite. It is kept when the screen is hidden and shown again.
	/// </summary>
	private int customRobotIndex = 0;
	public GameObject switchRobotButtons;

	private int currentStep = 0;

	public Text robotIndexName;

	[Header("Step 0")]
	public Text bodyTypeText;
	public Text bodyStyleText;

	private int currentBodyTypeIndex = 0;
	private int currentBodyStyleIndex = 0;

	[Header("Step 1")]
	public Text bodyPartText;
	public Text bodyPartStyleText;
	public GameObject[] clickableBodyParts;
	public ModularPartParentUI[] clickableUIParents;

	private int currentBodyPartIndex = 0;
	private int currentPartStyleIndex = 0;

	/// <summary>
	/// Clickable overlay for the current body type, assigned when step 1 opens. Both the step 1
	/// refresh and randomizing use it.
	/// </summary>
	ModularPartParentUI partClickableUI;

	[Header("Step 2")]
	public InputField nameInputField;
	public GameObject savedRobotTogglePrefab;
	public PoolManager savedRobotTogglePool;
	public Transform loadRobotScrollPanel;
	public ToggleGroup loadRobotToggleGroup;
	public GameObject deleteButton;
	public GameObject confirmParent;
	public Text confirmText;

	private CustomModRobData customRobotData;
	private ModularRobot modularRobot;

	private Quaternion neutralRotation;

	/// <summary>
	/// Together with scrollingNames, this blocks drag rotation in Update until the mouse button is
	/// released.
	/// </summary>
	private bool changingColor = false;

	/// <summary>
	/// Degrees turned per frame. It is set from the drag distance and decays each frame, so the
	/// robot keeps spinning briefly after release.
	/// </summary>
	private float rotationVelocity = 0;
	private float lastMouseX = 0;
	private float rotationMultiplier = 200;
	private float delta;
    private bool scrollingNames;

	private void Start()
	{
		savedRobotTogglePool = new PoolManager(savedRobotTogglePrefab);

		Show(false);
		// A 180° yaw that nearly every action resets the robot to before changing it.
		neutralRotation = Quaternion.Euler(new Vector3(0, 180f, 0));

		if (GameManager.SingletonExists())
		{
			GameManager.singleton.LoadCreativeData();
		}
	}

	public void Show(bool val)
	{
		// Every panel is turned off first, so only the step chosen below ends up visible.
		foreach (GameObject uiStep in stepUIParents)
		{
			uiStep.SetActive(false);
		}

		canvas.SetActive(val);
		if (val)
		{
			currentStep = 0;
			stepUIParents[currentStep].SetActive(true);

			RefreshSavedRobotsList();

			switchRobotButtons.SetActive(false);

			// Switch buttons appear only when there are at least two robots.
			if (ModularRobotLoader.singleton.modRobs.Count > 1)
			{
				switchRobotButtons.SetActive(true);
			}

			// Reopening resumes on the robot last edited rather than the first one.
			SetCurrentModRobot(ModularRobotLoader.singleton.modRobs[customRobotIndex]);

			StepChangeUIUpdate();
		}
		else
		{
            DisableClickableUI();
		}
	}

	public void SetCurrentModRobot(ModularRobot modRob)
	{
		modularRobot = modRob;
		modularRobot.transform.rotation = neutralRotation;
		// Taken from the robot itself, so edits through customRobotData, such as color, change the
		// robot's own data object.
		customRobotData = modularRobot.customData;

		currentBodyTypeIndex = ModularRobotsManager.singleton.GetTypeIndex(customRobotData.bodyType);
		currentBodyStyleIndex = ModularRobotsManager.singleton.GetStyleIndex(currentBodyTypeIndex, customRobotData.bodyStyle);

		hsvPicker.onValueChanged.AddListener((Color color) =>
		{
			ChangeColor(color);
		});

		// On step 1 the camera frames the selected part instead, through GetPartStyle in UpdateUI.
		if (currentStep != 1)
		{
			MenuCameraController.singleton.PositionCamera(modularRobot.CustomizeTransform);
		}

		UpdateUI();
	}

	public void UpdateUI()
	{
		if (customRobotData != null)
		{
			if (currentStep == 0)
			{
				// The color is pushed into the picker only when it differs, e.g. after switching
				// robot.
				if (!customRobotData.color.Equals(hsvPicker.currentColor))
				{
					hsvPicker.AssignColor(customRobotData.color, false);
				}

				bodyTypeText.text = ModularRobotsManager.singleton.GetBodyTypeNameByIndex(currentBodyTypeIndex);
				bodyStyleText.text = ModularRobotsManager.singleton.GetBodyStyleNameByIndex(currentBodyTypeIndex, currentBodyStyleIndex);
			}
            else if (currentStep == 1)
            {
				bodyPartText.text = ModularRobotsManager.singleton.GetCustomizablePartByIndex(currentBodyPartIndex).name;
				bodyPartStyleText.text = modularRobot.GetPartStyleName(currentBodyPartIndex);

				// Needs partClickableUI, which StepChangeUIUpdate assigns when entering step 1.
				partClickableUI.ResetColor(ModularRobotsManager.singleton.GetCustomizablePartByIndex(currentBodyPartIndex).name);

				// Frames the camera on the part and syncs currentPartStyleIndex with the style the
				// robot has for that part.
				GetPartStyle();
			}

			robotIndexName.text = customRobotData.robotName;
			nameInputField.text = customRobotData.robotName;
		}
	}

	public void ChangeColor(Color color)
    {
		// Stops Update from treating the picker drag as a rotate gesture.
		changingColor = true;

		modularRobot.SetRobotDetailMaskColor(color);
		customRobotData.color = color;
	}

	public void NextStep()
	{
		stepUIParents[currentStep].SetActive(false);
		modularRobot.transform.rotation = neutralRotation;

		// Stays on the last step if already there; the Next button is hidden on that step.
		if (currentStep < stepUIParents.Length-1)
		{
			currentStep += 1;
		}

		StepChangeUIUpdate();
	}

	public void PrevStep()
	{
		stepUIParents[currentStep].SetActive(false);
		modularRobot.transform.rotation = neutralRotation;


		if (currentStep > 0)
		{
			currentStep -= 1;
			StepChangeUIUpdate();
		}
		else
		{
			// Backing out of step 0 closes the screen and returns to the creative menu.
			Show(false);
			NewMenuManager.singleton.ShowMenu(NewMenuManager.Menu.CreativeMenu);
		}
	}

	private void DisableClickableUI()
    {
		for (int i = 0; i < clickableBodyParts.Length; i++)
		{
			clickableBodyParts[i].SetActive(false);
		}
	}

	private void StepChangeUIUpdate()
	{
		stepUIParents[currentStep].SetActive(true);

		backButton.SetActive(true);
		nextButton.SetActive(currentStep != stepUIParents.Length - 1);

		DisableClickableUI();

		if (currentStep == 0)
		{
			MenuCameraController.singleton.PositionCamera(modularRobot.CustomizeTransform);
		}
		else if (currentStep == 1)
		{
			for (int i = 0; i < clickableBodyParts.Length; i++)
			{
				// Only the overlay whose index matches the body type is shown, so both clickable
				// arrays are ordered by body type index.
				if (i == currentBodyTypeIndex)
				{
					clickableBodyParts[currentBodyTypeIndex].SetActive(true);
					partClickableUI = clickableUIParents[currentBodyTypeIndex];
				}
			}
		}
		else if (currentStep == 2)
		{
			MenuCameraController.singleton.PositionCamera(modularRobot.CustomizeTransform);
			CancelDelete();

			// The name field gets focus automatically only on platforms other than Android and
			// iPhone.
			if (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)
			{
				nameInputField.Select();
			}
		}

		UpdateUI();
	}

	public void NextRobotIndex()
	{
		modularRobot.transform.rotation = neutralRotation;
		IncrementRotatingCounter(ref customRobotIndex, ModularRobotLoader.singleton.modRobs.Count);
		SetCurrentModRobot(ModularRobotLoader.singleton.modRobs[customRobotIndex]);
	}

	public void PrevRobotIndex()
	{
		modularRobot.transform.rotation = neutralRotation;
		DecrementRotatingCounter(ref customRobotIndex, ModularRobotLoader.singleton.modRobs.Count);
		SetCurrentModRobot(ModularRobotLoader.singleton.modRobs[customRobotIndex]);
	}

	public void NextBodyType()
	{
		modularRobot.transform.rotation = neutralRotation;
		IncrementRotatingCounter(ref currentBodyTypeIndex, ModularRobotsManager.singleton.GetNumberOfTypes());
		ChangeBodyType();
	}

	public void PrevBodyType()
	{
		modularRobot.transform.rotation = neutralRotation;
		DecrementRotatingCounter(ref currentBodyTypeIndex, ModularRobotsManager.singleton.GetNumberOfTypes());
		ChangeBodyType();
	}

	private void ChangeBodyType()
	{
		// Starts from a new data object, so only the type, that type's default style and the
		// picker color carry over. SetCurrentModRobot at the end recomputes the type and style
		// indices from the result.
		customRobotData = new CustomModRobData();
		customRobotData.bodyType = ModularRobotsManager.singleton.GetBodyTypeNameByIndex(currentBodyTypeIndex);
		customRobotData.bodyStyle = ModularRobotsManager.singleton.GetDefaultStyle(currentBodyTypeIndex);
		customRobotData.color = hsvPicker.currentColor;

		modularRobot.ReturnRobotToPool();
		modularRobot.customData = customRobotData;
		// The data is passed by ref, so the manager can replace the object that customRobotData
		// points to.
		ModularRobotsManager.singleton.LoadRobot(modularRobot, ref customRobotData);
		SetCurrentModRobot(modularRobot);
	}

	public void NextBodyStyle()
	{
		modularRobot.transform.rotation = neutralRotation;
		IncrementRotatingCounter(ref currentBodyStyleIndex, ModularRobotsManager.singleton.GetNumberOfStyles(currentBodyTypeIndex));
		ChangeBodyStyle();
	}

	public void PrevBodyStyle()
	{
		modularRobot.transform.rotation = neutralRotation;
		DecrementRotatingCounter(ref currentBodyStyleIndex, ModularRobotsManager.singleton.GetNumberOfStyles(currentBodyTypeIndex));
		ChangeBodyStyle();
	}

	private void ChangeBodyStyle()
	{
		// Same rebuild as ChangeBodyType but with the chosen style. The indices are already
		// correct, so only the labels are refreshed.
		customRobotData = new CustomModRobData();
		customRobotData.bodyType = ModularRobotsManager.singleton.GetBodyTypeNameByIndex(currentBodyTypeIndex);
		customRobotData.bodyStyle = ModularRobotsManager.singleton.GetBodyStyleNameByIndex(currentBodyTypeIndex, currentBodyStyleIndex);
		customRobotData.color = hsvPicker.currentColor;

		modularRobot.ReturnRobotToPool();
		modularRobot.customData = customRobotData;
		ModularRobotsManager.singleton.LoadRobot(modularRobot, ref customRobotData);

		UpdateUI();
	}

	public void NextPart()
	{
		modularRobot.transform.rotation = neutralRotation;
		IncrementRotatingCounter(ref currentBodyPartIndex, ModularRobotsManager.singleton.GetNumberOfCustomizableParts());
		UpdateUI();
	}

	public void PrevPart()
	{
		modularRobot.transform.rotation = neutralRotation;
		DecrementRotatingCounter(ref currentBodyPartIndex, ModularRobotsManager.singleton.GetNumberOfCustomizableParts());
		UpdateUI();
	}

	public void SelectPart(string partName)
	{
		modularRobot.transform.rotation = neutralRotation;
		currentBodyPartIndex = ModularRobotsManager.singleton.GetCustomizablePartIndex(partName);
		UpdateUI();
	}

    public void DeselectPart()
    {
		modularRobot.transform.rotation = neutralRotation;
		MenuCameraController.singleton.PositionCamera(modularRobot.CustomizeTransform);
	}

	private void GetPartStyle()
	{
		ModRobCustomizableParts.customizableParts customPart = ModularRobotsManager.singleton.GetCustomizablePartByIndex(currentBodyPartIndex);
		// Frames the camera on the last entry of the part's partParentsToChange.
		MenuCameraController.singleton.PositionCamera(modularRobot.FindPartByName(customPart.partParentsToChange[customPart.partParentsToChange.Length - 1]), 2, 0.5f);
		// Part styles index into the same style list as whole-body styles for this type.
		currentPartStyleIndex = ModularRobotsManager.singleton.GetStyleIndex(currentBodyTypeIndex, modularRobot.GetPartStyleName(currentBodyPartIndex));
	}

	public void NextPartStyle()
	{
		modularRobot.transform.rotation = neutralRotation;
		IncrementRotatingCounter(ref currentPartStyleIndex, ModularRobotsManager.singleton.GetNumberOfStyles(currentBodyTypeIndex));
		ChangePartStyle();
	}

	public void PrevPartStyle()
	{
		modularRobot.transform.rotation = neutralRotation;
		DecrementRotatingCounter(ref currentPartStyleIndex, ModularRobotsManager.singleton.GetNumberOfStyles(currentBodyTypeIndex));
		ChangePartStyle();
	}

	private void ChangePartStyle()
	{
		string newStyle = ModularRobotsManager.singleton.GetBodyStyleNameByIndex(currentBodyTypeIndex, currentPartStyleIndex);
		modularRobot.SetPartStyle(currentBodyPartIndex, newStyle);

		// The stored color is applied again after the part swap.
		modularRobot.SetRobotDetailMaskColor(customRobotData.color);
		UpdateUI();
	}

	private void IncrementRotatingCounter(ref int counter, int length)
	{
		// Wraps to 0 past the end: with length 3, 2 becomes 0.
		counter += 1;
		if (counter >= length)
		{
			counter = 0;
		}
	}

	private void DecrementRotatingCounter(ref int counter, int length)
	{
		// Wraps to the end below 0: with length 3, 0 becomes 2. With length 0 it ends at -1.
		counter -= 1;
		if (counter < 0)
		{
			counter = length - 1;
		}
	}

	public void RandomizeRobotParts()
	{
		modularRobot.transform.rotation = neutralRotation;
		// Randomizes customRobotData in place through ref, then rebuilds the robot from it as a
		// type change does.
		ModularRobotsManager.singleton.RandomizeModularRobot(ref customRobotData, false);

		modularRobot.ReturnRobotToPool();
		modularRobot.customData = customRobotData;
		ModularRobotsManager.singleton.LoadRobot(modularRobot, ref customRobotData);
		UpdateUI();
		partClickableUI.ResetColor();
		MenuCameraController.singleton.PositionCamera(modularRobot.CustomizeTransform);
	}

	public void SaveRobot()
	{
		// An empty name field leaves both the robot's name and its labRobots slot unchanged. The
		// slot stores the sanitized form of the name.
		if (!string.IsNullOrEmpty(nameInputField.text))
		{
			customRobotData.robotName = nameInputField.text;
			((CreativeGameData)GameManager.singleton.creativeGameData).labRobots[customRobotIndex] = Utils.GlobalUtils.SanitizeFileName(nameInputField.text);
		}

		if (GameManager.SingletonExists())
		{
			GameManager.singleton.SaveGame();
		}

		// Game data is saved before the robot file, then the list is rebuilt to show any new file.
		ModularRobotsManager.singleton.SaveRobot(customRobotData);

		RefreshSavedRobotsList();
		robotIndexName.text = customRobotData.robotName;
	}

	public void LoadRobot()
	{
		if (loadRobotToggleGroup.AnyTogglesOn())
		{
			LoadingRobot();
		}
	}

	public void DeleteButton()
	{
		// Deleting takes two steps: this shows the confirm prompt, and ActuallyDelete does the
		// work.
		if (!loadRobotToggleGroup.AnyTogglesOn())
		{
			return;
		}

		deleteButton.SetActive(false);
		confirmParent.SetActive(true);

		Toggle toggle = loadRobotToggleGroup.ActiveToggles().First();
		SavedRobotToggle robotToggle = toggle.GetComponent<SavedRobotToggle>();
		confirmText.text = "Are you sure you want to delete robot " + robotToggle.label.text + "?";
	}

	public void CancelDelete()
	{
		deleteButton.SetActive(true);
		confirmParent.SetActive(false);
	}

	public void ActuallyDelete()
	{
		// Expects a toggle to be on, which DeleteButton checked before showing the prompt. Deletes
		// by the label, which is the file name without extension.
		Toggle toggle = loadRobotToggleGroup.ActiveToggles().First();
		SavedRobotToggle robotToggle = toggle.GetComponent<SavedRobotToggle>();

		ModularRobotsManager.singleton.DeleteRobot(robotToggle.label.text);
		RefreshSavedRobotsList();
		CancelDelete();
	}

	private void LoadingRobot()
	{
		modularRobot.transform.rotation = neutralRotation;
		// The current robot goes back to the pool before being rebuilt from the chosen saved name.
		modularRobot.ReturnRobotToPool();
	
		Toggle toggle = loadRobotToggleGroup.ActiveToggles().First();
		SavedRobotToggle robotToggle = toggle.GetComponent<SavedRobotToggle>();
		// The slot then records the chosen name and the game is saved, so ModularRobotLoader
		// rebuilds this robot by name at the next start.
		SetCurrentModRobot(ModularRobotsManager.singleton.LoadRobot(modularRobot, robotToggle.label.text));
		((CreativeGameData)GameManager.singleton.creativeGameData).labRobots[customRobotIndex] = robotToggle.label.text;

		if (GameManager.SingletonExists())
		{
			GameManager.singleton.SaveGame();
		}
	}

	public void RefreshSavedRobotsList()
	{
		// The class also runs in edit mode, so the list is built only while playing.
		if (!Application.isPlaying)
		{
			return;
		}

		// Destroy takes effect at the end of the frame, so childCount stays the same while this
		// loop runs.
		for (int i = 0; i < loadRobotScrollPanel.childCount; i++)
		{
			Destroy(loadRobotScrollPanel.GetChild(i).gameObject);
		}
		if (!Directory.Exists(ModularRobotsManager.singleton.robotSaveFullPath))
		{
			return;
		}
		// Each *.xml file in the save folder becomes one toggle labelled with its name without
		// extension. Load and delete pass that label back to ModularRobotsManager.
		string[] files = Directory.GetFiles(ModularRobotsManager.singleton.robotSaveFullPath, "*.xml");
		if (files != null && files.Length > 0)
		{
			for (int j = 0; j < files.Length; j++)
			{
				string fileName = Path.GetFileNameWithoutExtension(files[j]);
				Utils.GlobalUtils.DebugLog("Found saved robot with name: " + fileName);
				GameObject spawnedToggle = savedRobotTogglePool.GetObjectFromPool();
				SavedRobotToggle robotToggle = spawnedToggle.GetComponent<SavedRobotToggle>();
				robotToggle.label.text = fileName;
				robotToggle.toggle.group = loadRobotToggleGroup;
				RectTransform rt = spawnedToggle.transform as RectTransform;
				rt.SetParent(loadRobotScrollPanel, false);
				rt.SetAsLastSibling();
			}
		}
	}

	void Update()
    {
		if(!canvas.activeInHierarchy)
        {
			return;
        }

		// While the picker or the name list is being dragged, spinning stops and resumes only
		// after the button is released.
		if (changingColor || scrollingNames)
        {
			rotationVelocity = 0;

			if (Input.GetMouseButtonUp(0))
            {
				changingColor = false;
				scrollingNames = false;
			}

			return;
        }

		if (Input.GetMouseButtonDown(0))
		{
			// Mouse x is divided by screen width, so the same fraction of the screen gives the
			// same turn at any resolution.
			lastMouseX = Input.mousePosition.x / Screen.width;
		}
		else if (Input.GetMouseButton(0))
		{
			float newMouseX = Input.mousePosition.x / Screen.width;

			delta = newMouseX - lastMouseX;

			// The sign is flipped, so a drag of 0.05 of the screen width in one frame gives -10
			// degrees.
			rotationVelocity = -1 * delta * rotationMultiplier;

			lastMouseX = newMouseX;
		}

		if (Mathf.Abs(rotationVelocity) > 0)
		{
			modularRobot.transform.RotateAround(modularRobot.transform.position, Vector3.up, rotationVelocity);
			// At 60 fps the factor is about 0.9 - 0.017 = 0.883 per frame, so the spin fades out
			// within about a second.
			rotationVelocity *= 0.9f - Time.deltaTime;
		}
	}

    public void OnScrollNamesChanged(Vector2 value)
    {
		// Only scroll changes made while the button is held count, so dragging the list does not
		// spin the robot.
		if (Input.GetMouseButton(0))
        {
			scrollingNames = true;
        }
    }
}
