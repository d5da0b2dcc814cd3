using System;
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine.UI;

public class ChipSpawner : MonoBehaviorSingleton<ChipSpawner> 
{	
	//hook these up in inspector
	private Transform myTransform;
	[Header( "Hook these up in Inspector for prefab" )]
	public GameObject myGameObject;
	public GameObject ChangeSignalTypeButtons;
	
	[Header ( "Chips" )]
	public GameObject sixteenthNoteChipPrefab;
	public GameObject eightNoteChipPrefab;
	public GameObject quarterNoteChipPrefab;
	public GameObject halfNoteChipPrefab;
	public GameObject wholeNoteChipPrefab;
	public GameObject stimulusChipPrefab;
	public GameObject relayChipPrefab;
	public GameObject excitatoryChipPrefab;
	public GameObject inhibitoryChipPrefab;
	public GameObject horizontalReceptorChipPrefab;
	public GameObject verticalReceptorChipPrefab;

	[Header ( "Preplaced Chips" )]
	public GameObject sixteenthNoteChipPrePlacedPrefab;
	public GameObject eightNoteChipPrePlacedPrefab;
	public GameObject quarterNoteChipPrePlacedPrefab;
	public GameObject halfNoteChipPrePlacedPrefab;
	public GameObject wholeNoteChipPrePlacedPrefab;
	public GameObject stimulusChipPrePlacedPrefab;
	public GameObject relayChipPrePlacedPrefab;
	public GameObject excitatoryChipPrePlacedPrefab;
	public GameObject inhibitoryChipPrePlacedPrefab;
	public GameObject glialScarChipPrePlacedPrefab;
	public GameObject horizontalReceptorChipPrePlacedPrefab;
	public GameObject verticalReceptorChipPrePlacedPrefab;
	
	[Header ( "Chip Top Shapes" )]
	public GameObject chipTopCirclePrefab;
	public GameObject chipTopSquarePrefab;
	public GameObject chipTopDiamondPrefab;
	public GameObject chipTopStarPrefab;

	[Header ( "Chip Top Shapes Preplaced" )]
	public GameObject chipTopCirclePreplacedPrefab;
	public GameObject chipTopSquarePreplacedPrefab;
	public GameObject chipTopDiamondPreplacedPrefab;
	public GameObject chipTopStarPreplacedPrefab;

	[Header( "Receptor Shape end pieces" )]
	public GameObject receptorShapeCircle;
	public GameObject receptorShapeSquare;
	public GameObject receptorShapeDiamond;
	public GameObject receptorShapeStar;
	
	[Header ( "Grid Stuff" )]
	public GameObject connectionPrefab;
	public GameObject goalNotePrefab;
	public GameObject wrongNoteQuadPrefab;
	public GameObject chipCostLabelPrefab;
	public GameObject membraneCornerQuadPrefab;
	public GameObject membraneEdgeQuadPrefab;

	[Header ( "Cutout overlays" )]
	public GameObject chipConnectionOverlayBothDownPrefab;
	public GameObject chipConnectionOverlayBothUpPrefab;
	public GameObject chipConnectionOverlayRightPrefab;
	public GameObject chipConnectionOverlayLeftPrefab;
	public GameObject chipConnectionOverlayRightUpPrefab;
	public GameObject chipConnectionOverlayRightDownPrefab;
	public GameObject chipConnectionOverlayRightDiagUpPrefab;
	public GameObject chipConnectionOverlayRightDiagDownPrefab;
	public GameObject chipConnectionOverlayLeftUpPrefab;
	public GameObject chipConnectionOverlayLeftDownPrefab;
	public GameObject chipConnectionOverlayLeftDiagUpPrefab;
	public GameObject chipConnectionOverlayLeftDiagDownPrefab;

	[Header ( "Arrow overlays" )]
	public GameObject arrowOverlayBothDownPrefab;
	public GameObject arrowOverlayBothUpPrefab;
	public GameObject arrowOverlayRightPrefab;
	public GameObject arrowOverlayLeftPrefab;
	public GameObject arrowOverlayRightUpPrefab;
	public GameObject arrowOverlayRightDownPrefab;
	public GameObject arrowOverlayRightDiagUpPrefab;
	public GameObject arrowOverlayRightDiagDownPrefab;
	public GameObject arrowOverlayLeftUpPrefab;
	public GameObject arrowOverlayLeftDownPrefab;
	public GameObject arrowOverlayLeftDiagUpPrefab;
	public GameObject arrowOverlayLeftDiagDownPrefab;
	/// <summary>
	/// pool dictionaries for easy lookup
	/// </summary>

	//THIS IS WHERE ALL THE CHIPS (in the tray) GET STORED FOR REUSE
	Dictionary<ChipTypes, PoolManager> chipPools;
	Dictionary<ChipTypes, PoolManager> preplacedChipPools;
	public Dictionary<SignalShapes, PoolManager> chipTopShapePools;
	//Everything in the pool dictionaries is DEACTIVATED
	public Dictionary<SignalShapes, PoolManager> chipTopShapePreplacedPools;
	public Dictionary<SignalShapes, PoolManager> receptorShapePools;
	
	//this gets initialized in Awake, NOT in the inspector
	public Dictionary<ChipTypes, Vector3> chipSpawnPosition;
	
	//goes from 1-n by int value. Index 0 (1 chip units) is invalid. 
	//these determine color
	public Dictionary<ChipTypes, int> chipThresholds;
	
	//add to these as your game gets more complicated
	public PoolManager goalNotePool;
	public PoolManager connectionPool;
	public PoolManager wrongNotePool;
	public PoolManager membraneCornerPool;
	public PoolManager membraneEdgePool;
	
	public Dictionary<ChipConnectionOverlay, PoolManager> chipConnectionOverlayPools;
	public Dictionary<ChipConnectionOverlay, PoolManager> arrowOverlayPools;
	
	/// Non Pool related stuff
	
	List<Chip> currentChips;

	//keep track of all the chips that are currently in the droptray that can be spawned from
	public Dictionary<ChipTypes, Chip> trayChips;
	public Dictionary<ChipTypes, Chip> lastChipOfType;

	Chip newChip;
	/// <summary>
	/// This guy stores the position and row of each chip type in a given puzzle. Used for spacing.
	/// </summary>
	Dictionary<ChipTypes, Vector3> chipsInLevel;

	//these are the numbers that show on the chips when they are not in the tutorial.
	//They dissapear when the droptray is cleared
	public PoolManager chipCostLabelPool;
	public Dictionary< ChipTypes, GameObject > activeChipLabels;

	const int maxChipWidth = 16;
	
	[Header ( "threshold shape sprites" )]
	public Sprite thresholdCircle;
	public Sprite thresholdSquare;
	public Sprite thresholdDiamond;
	public Sprite thresholdSqiamond;
	/// <summary>
	/// used for the text description boxes at the bottom of the screen.
	/// </summary>
	public Dictionary<SignalShapes, Sprite> thresholdTypeDict;

	Dictionary<ChipTypes, int> lastThreshold;
	SignalShapes currentSpawnSignalType;

	public bool showChangeSignalTypeButons
	{
		get
		{
            // The tutorial always hides the signal-shape buttons. The song check only hides them
            // for the first two levels of that one song.
            if (MonoBehaviorSingleton<GameManager>.singleton.tutorialMode)
            {
                return false;
            }
            // Hidden for the first two levels of this song
            else if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign && 
                MonoBehaviorSingleton<GameManager>.singleton.currentSongName == "002 Secret Tunnels" &&
                (MonoBehaviorSingleton<GameManager>.singleton.puzzleBD.levelIndex == 0 || MonoBehaviorSingleton<GameManager>.singleton.puzzleBD.levelIndex == 1))
            {
                return false;
            }
            return true;
		}
	}

	void Awake()
	{
		// Awake reads GameManager, so that singleton must already exist.
		ChangeSignalTypeButtons.SetActive( showChangeSignalTypeButons );

		//housekeeping because I suck
		thresholdTypeDict = new Dictionary<SignalShapes, Sprite>(){
			{SignalShapes.Circle, thresholdCircle},
			{SignalShapes.Diamond, thresholdDiamond},
			{SignalShapes.Square, thresholdSquare},
			{SignalShapes.Sqiamond, thresholdSqiamond}
		};

		//these pools have to be instantiated here even though they can't be added to because there are references to them in other places 
		//that would break otherwise
		//I know this is gross, but might as well wire them all up here since we still have constants to do so on some level?
		
		//we really only need to have one pool for each chip type since it can spawn any threshold possibility
		
		chipPools = new Dictionary<ChipTypes, PoolManager>(){
			{ChipTypes.D, new PoolManager(sixteenthNoteChipPrefab)},
			{ChipTypes.E, new PoolManager(eightNoteChipPrefab)},
			{ChipTypes.Q, new PoolManager(quarterNoteChipPrefab)},
			{ChipTypes.H, new PoolManager(halfNoteChipPrefab)},
			{ChipTypes.W, new PoolManager(wholeNoteChipPrefab)},
			{ChipTypes.S, new PoolManager(stimulusChipPrefab)},
			{ChipTypes.R, new PoolManager(relayChipPrefab)},
			{ChipTypes.X, new PoolManager(excitatoryChipPrefab)},
			{ChipTypes.I, new PoolManager(inhibitoryChipPrefab)},
			{ChipTypes.HR, new PoolManager(horizontalReceptorChipPrefab)},
			{ChipTypes.VR, new PoolManager(verticalReceptorChipPrefab)}
		};

		//preplaced chips can only be any color/threshold because they are part of the puzzle and generally follow the same rules as the level
		preplacedChipPools = new Dictionary<ChipTypes, PoolManager>(){
			{ChipTypes.D, new PoolManager(sixteenthNoteChipPrePlacedPrefab)},
			{ChipTypes.E, new PoolManager(eightNoteChipPrePlacedPrefab)},
			{ChipTypes.Q, new PoolManager(quarterNoteChipPrePlacedPrefab)},
			{ChipTypes.H, new PoolManager(halfNoteChipPrePlacedPrefab)},
			{ChipTypes.W, new PoolManager(wholeNoteChipPrePlacedPrefab)},
			{ChipTypes.S, new PoolManager(stimulusChipPrePlacedPrefab)},
			{ChipTypes.R, new PoolManager(relayChipPrePlacedPrefab)},
			{ChipTypes.X, new PoolManager(excitatoryChipPrePlacedPrefab)},
			{ChipTypes.I, new PoolManager(inhibitoryChipPrePlacedPrefab)},
			{ChipTypes.G, new PoolManager(glialScarChipPrePlacedPrefab)},
			{ChipTypes.HR, new PoolManager(horizontalReceptorChipPrePlacedPrefab)},
			{ChipTypes.VR, new PoolManager(verticalReceptorChipPrePlacedPrefab)}

		};

		//these are child objects that detect signal
		chipTopShapePools = new Dictionary<SignalShapes, PoolManager>(){
			{SignalShapes.Circle, new PoolManager(chipTopCirclePrefab)},
			{SignalShapes.Square, new PoolManager(chipTopSquarePrefab)},
			{SignalShapes.Diamond, new PoolManager(chipTopDiamondPrefab)},
			{SignalShapes.Sqiamond, new PoolManager(chipTopStarPrefab)}
		};
		
		//these are the ones that show up on the puzzle grid for input and output. There are a lot (aka a lot of memory)
		chipTopShapePreplacedPools = new Dictionary<SignalShapes, PoolManager>(){
			{SignalShapes.Circle, new PoolManager(chipTopCirclePreplacedPrefab)},
			{SignalShapes.Square, new PoolManager(chipTopSquarePreplacedPrefab)},
			{SignalShapes.Diamond, new PoolManager(chipTopDiamondPreplacedPrefab)},
			{SignalShapes.Sqiamond, new PoolManager(chipTopStarPreplacedPrefab)}
		};

		//these are the receptor shape end pieces to show 
		receptorShapePools = new Dictionary<SignalShapes, PoolManager> () {
			{SignalShapes.Circle, new PoolManager(receptorShapeCircle)},
			{SignalShapes.Square, new PoolManager(receptorShapeSquare)},
			{SignalShapes.Diamond, new PoolManager(receptorShapeDiamond)},
			{SignalShapes.Sqiamond, new PoolManager(receptorShapeStar)}
		};

		//this is the position that the topshape child gameobject prefab is in for each chiptype
		chipSpawnPosition = new Dictionary<ChipTypes, Vector3>(){
			{ChipTypes.D, new Vector3(-13.5f, 0f, 0f)},
			{ChipTypes.E, new Vector3(-12.0f, 0f, 0f)},
			{ChipTypes.Q, new Vector3(-10.0f, 0f, 0f)},
			{ChipTypes.H, new Vector3(-6.5f,  0f, 0f)},
			{ChipTypes.W, new Vector3(0f,     0f, 0f)},
			{ChipTypes.S, new Vector3(5f,     0f, 0f)},
			{ChipTypes.R, new Vector3(6.5f,   0f, 0f)},
			{ChipTypes.X, new Vector3(8.0f,   0f, 0f)},
			{ChipTypes.I, new Vector3(9.5f,   0f, 0f)}
		};

		//housekeeping for pool managers in the cutout (artsy shape gradients) parts
		chipConnectionOverlayPools = new Dictionary<ChipConnectionOverlay, PoolManager>(){
			{ChipConnectionOverlay.BothDown, new PoolManager(chipConnectionOverlayBothDownPrefab)},
			{ChipConnectionOverlay.BothUp, new PoolManager(chipConnectionOverlayBothUpPrefab)},
			{ChipConnectionOverlay.Left, new PoolManager(chipConnectionOverlayLeftPrefab)},
			{ChipConnectionOverlay.Right, new PoolManager(chipConnectionOverlayRightPrefab)},
			{ChipConnectionOverlay.RightUp, new PoolManager(chipConnectionOverlayRightUpPrefab)},
			{ChipConnectionOverlay.RightDown, new PoolManager(chipConnectionOverlayRightDownPrefab)},
			{ChipConnectionOverlay.LeftDiagUp, new PoolManager(chipConnectionOverlayLeftDiagUpPrefab)},
			{ChipConnectionOverlay.RightDiagUp, new PoolManager(chipConnectionOverlayRightDiagUpPrefab)},
			{ChipConnectionOverlay.LeftDiagDown, new PoolManager(chipConnectionOverlayLeftDiagDownPrefab)},
			{ChipConnectionOverlay.RightDiagDown, new PoolManager(chipConnectionOverlayRightDiagDownPrefab)},
			{ChipConnectionOverlay.LeftUp, new PoolManager(chipConnectionOverlayLeftUpPrefab)},
			{ChipConnectionOverlay.LeftDown, new PoolManager(chipConnectionOverlayLeftDownPrefab)}
		};

		//housekeeping for pool managers in the arrow overlay part (sort of a duplication of the artsy shapes)
		arrowOverlayPools= new Dictionary<ChipConnectionOverlay, PoolManager>(){
			{ChipConnectionOverlay.BothDown, new PoolManager(arrowOverlayBothDownPrefab)},
			{ChipConnectionOverlay.BothUp, new PoolManager(arrowOverlayBothUpPrefab)},
			{ChipConnectionOverlay.Left, new PoolManager(arrowOverlayLeftPrefab)},
			{ChipConnectionOverlay.Right, new PoolManager(arrowOverlayRightPrefab)},
			{ChipConnectionOverlay.RightUp, new PoolManager(arrowOverlayRightUpPrefab)},
			{ChipConnectionOverlay.RightDown, new PoolManager(arrowOverlayRightDownPrefab)},
			{ChipConnectionOverlay.LeftDiagUp, new PoolManager(arrowOverlayLeftDiagUpPrefab)},
			{ChipConnectionOverlay.RightDiagUp, new PoolManager(arrowOverlayRightDiagUpPrefab)},
			{ChipConnectionOverlay.LeftDiagDown, new PoolManager(arrowOverlayLeftDiagDownPrefab)},
			{ChipConnectionOverlay.RightDiagDown, new PoolManager(arrowOverlayRightDiagDownPrefab)},
			{ChipConnectionOverlay.LeftUp, new PoolManager(arrowOverlayLeftUpPrefab)},
			{ChipConnectionOverlay.LeftDown, new PoolManager(arrowOverlayLeftDownPrefab)}
		};

		currentChips = new List<Chip>();
		trayChips = new Dictionary<ChipTypes, Chip>();
		lastChipOfType = new Dictionary<ChipTypes, Chip>();
		
		goalNotePool = new PoolManager(goalNotePrefab);
		connectionPool = new PoolManager(connectionPrefab);
		
		chipsInLevel = new Dictionary<ChipTypes, Vector3>();
		chipThresholds = new Dictionary<ChipTypes, int>();

		chipCostLabelPool = new PoolManager(chipCostLabelPrefab);
		activeChipLabels = new Dictionary<ChipTypes, GameObject>();

		wrongNotePool = new PoolManager(wrongNoteQuadPrefab);
		membraneCornerPool = new PoolManager(membraneCornerQuadPrefab);
		membraneEdgePool = new PoolManager(membraneEdgeQuadPrefab);

		//total songification of unity classes
		myTransform = transform;
		myGameObject = gameObject;
		
		lastThreshold = new Dictionary<ChipTypes, int>();
	}
	
	void OnEnable()
	{
		// Paired with the removal in OnDisable so a disabled spawner doesn't get the event.
		Grid.PuzzleComplete += OnPuzzleComplete;

		base.OnEnable ();
	}
	
	void OnDisable()
	{
		Grid.PuzzleComplete -= OnPuzzleComplete;
	}

	/// <summary>
	/// Resets all the chip stuff in the droptray when the puzzle is completed and the user is transitioning to the next puzzle
	/// </summary>
	public void OnPuzzleComplete()
	{
		// Labels and the shape buttons are removed together with the tray chips between puzzles.
		ClearChipRowChips();
		ClearChipLabels();
		ChangeSignalTypeButtons.SetActive( false );
	}
	
	public bool TrayContainsChipType( ChipTypes type )
	{
		// Also checks for null, because Unity-destroyed objects compare equal to null while the
		// key still exists.
		return trayChips.ContainsKey(type) && trayChips[type] != null;
	}
	
	public bool LastChipsContainsChipType( ChipTypes type )
	{
		return lastChipOfType.ContainsKey(type) && lastChipOfType[type] != null;
	}
	
	public bool TrayContainsChip(Chip chip)
	{
		return trayChips.ContainsKey(chip.chipType) && trayChips[chip.chipType] == chip;
	}
	
	public bool LastChipsContainsChip(Chip chip)
	{
		return lastChipOfType.ContainsKey(chip.chipType) && lastChipOfType[chip.chipType] == chip;
	}

	/// <summary>
	/// This doesn't destroy chips, it returns them to their pool and stops tracking them
	/// </summary>
	/// <param name="chip">Chip.</param>
	public void ReturnChipToItsPool( Chip chip )
	{
		// Stops all tracking before pooling so lookups never return a deactivated chip.
		if( currentChips.Contains( chip ) )
			currentChips.Remove( chip );

		if( TrayContainsChip( chip ) )
			trayChips.Remove( chip.chipType );

		if( LastChipsContainsChip( chip ) )
			lastChipOfType.Remove( chip.chipType );

		// Preplaced chips go back to their own pool, because the two pools hold different prefabs.
		if( chip.prePlaced )
			preplacedChipPools[ chip.chipType ].ReturnObjectToPool( chip.gameObject );
		else
			chipPools[ chip.chipType ].ReturnObjectToPool( chip.gameObject );
	}

	/// <summary>
	/// This gets a chip of the requested ChipType and returns it completely setup from prefab instantiation
	/// </summary>
	/// <returns>The chip.</returns>
	/// <param name="type">Type.</param>
	public Chip GetChip( ChipTypes type, bool preplaced = false )
	{
		// None has no pool, so null is returned instead of a failed dictionary lookup.
		if( type == ChipTypes.None ) return null;

		if( preplaced ) newChip = preplacedChipPools[ type ].GetObjectFromPool().GetComponent<Chip>();
		else newChip = chipPools[ type ].GetObjectFromPool().GetComponent<Chip>();

		currentChips.Add( newChip );

		return newChip;
	}

	/// <summary>
	/// This takes a chip object and moves it back to its position in the tray (because droptray is a child of chipspawner).
	/// </summary>
	/// <param name="chip">Chip.</param>
	public void ReturnChipToTray( Chip chip )
	{
		Transform newXform = transform;
		chip.transform.parent = newXform;
		
		// A Unity Transform converts to false once its object is destroyed. In that case the world
		// position is set from this object's position.
		if( newXform )
			chip.transform.localPosition = chipSpawnPosition[ chip.chipType ];
		else
			chip.transform.position = this.transform.position + chipSpawnPosition[ chip.chipType ];
	}
	
	private void ReturnChipAndLabelToPool(ChipTypes chipType)
	{
		// A chip with no slot value is the one still in the tray. Chips already placed on the grid
		// are left alone.
		Chip chipInTray = currentChips.Find(x => x.chipType == chipType && !x.slot.HasValue);

		if (chipInTray != null) chipInTray.ReturnToPool();

		chipCostLabelPool.ReturnObjectToPool(activeChipLabels[chipType]);
		activeChipLabels.Remove(chipType);
	}

	/// <summary>
	/// This is the callback when a chip gets dragged out of the tray
	/// It spawns a replacement and removes every chip type from the tray that costs more than the score remaining
	/// </summary>
	/// <param name="chipType">Chip type.</param>
	public Chip SpawnNewChipInTray( ChipTypes chipType, Int32 scoreRemaining, bool newThreshold=true  )
	{
		// Types not laid out for this level get no replacement and return null.
		if ( ! chipsInLevel.ContainsKey( chipType ) ) return null;

		Chip chip = SpawnNewChipInTray(chipType, newThreshold);
		
		// Copies the keys into an array first because the loop removes entries from chipsInLevel,
		// and a dictionary can't be changed while its keys are being enumerated.
		ChipTypes[] chipListClone = new ChipTypes[chipsInLevel.Keys.Count];
		
		chipsInLevel.Keys.CopyTo( chipListClone, 0 );
	
		//outside loop editing and the tutorial, chips worth more than the points remaining are taken out of the tray
		for (var i = 0; i < chipListClone.Length; i++)
		{
			var type = chipListClone[i];

            // Only outside loop editing and the tutorial are chips the player can no longer afford
            // taken out of the tray. A chip costing exactly scoreRemaining stays.
            if (!MonoBehaviorSingleton<PuzzleManager>.singleton.loopEditMode && 
                !MonoBehaviorSingleton<GameManager>.singleton.tutorialMode && 
                scoreRemaining < PuzzleManager.chipValues[type])
		    {
		        // Needs activeChipLabels to hold this type. Labels are only added outside loop
		        // editing and the tutorial, which is the same condition as the check above.
		        ReturnChipAndLabelToPool(type);

		        chipsInLevel.Remove(type);
		    }
		}



        //no chips left... Kids got too clever now they have to try again
        if(chipsInLevel.Count==0) MonoBehaviorSingleton<PuzzleManager>.singleton.ShowRetryUI();

        return chip;

	}

	/// <summary>
	/// This spawns a new chip with the proper ChipType and Threshold goal and positions it in the spot reserved for it in the tray
	/// used for new spawns and for reseting the spawn postions when multiple chips get dropped
	/// </summary>
	/// <returns>The new chip in tray.</returns>
	/// <param name="chipType">Chip type.</param>
	public Chip SpawnNewChipInTray( ChipTypes chipType, bool newThreshold=true  )
	{
		newChip = chipPools[chipType].GetObjectFromPool().GetComponent<Chip>();

		Transform newXform = newChip.transform;

		newXform.parent = myTransform;
		newXform.localPosition = chipSpawnPosition[chipType];
		
		currentChips.Add( newChip );
		// Dictionary.Add throws if this type already has a tray chip, so the previous tray chip
		// has to be removed (placed or pooled) before respawning.
		trayChips.Add( newChip.chipType, newChip );

		newChip.signalTypeSent = currentSpawnSignalType;
		newChip.signalTypeRequired = currentSpawnSignalType;

		if( chipThresholds.ContainsKey( chipType ) )
		{
			// Loop editing always uses the level's own threshold instead of a random one.
			if( PuzzleManager.singleton.loopEditMode ) 
				newChip.SetThresholdGoal( chipThresholds[ chipType ] );
			else {
				// Random.Range with ints excludes the upper bound, so the +1 makes the threshold
				// inclusive from 1 to the level's value. With newThreshold false, the last rolled
				// value is reused, and that value must have been rolled earlier for this type.
				if( newThreshold ) lastThreshold[chipType] = UnityEngine.Random.Range( 1, chipThresholds[chipType]+1 );
				newChip.SetThresholdGoal( lastThreshold[chipType] );
			}
		}
		else
		{
			//supress warning about not getting a threshold for stimulus chips... they are a special case
			if( chipType != ChipTypes.S ) 
				Utils.GlobalUtils.DebugLogWarning( "missing threshold key for " + chipType.ToString() );
		}

		// Tray chips can't be dragged while loop editing.
		newChip.Draggable = ! PuzzleManager.singleton.loopEditMode ;

		return newChip;
	}

	public void ChangeChipSignalTypeInTray_toCircle()
	{
		ChangeSpawnTraySignalType( SignalShapes.Circle );
	}

	public void ChangeChipSignalTypeInTray_toDiamond()
	{
		ChangeSpawnTraySignalType( SignalShapes.Diamond );
	}

	public void ChangeChipSignalTypeInTray_toSquare()
	{
		ChangeSpawnTraySignalType( SignalShapes.Square );
	}

	public void ChangeChipSignalTypeInTray_toSqiamond()
	{
		ChangeSpawnTraySignalType( SignalShapes.Sqiamond );
	}

	void ChangeSpawnTraySignalType( SignalShapes shape )
	{
		currentSpawnSignalType = shape;

		//will happen if we have already dropped a chip of the same type
		List< Chip > traySignalChanged = new List<Chip> ();

		// Changes to trayChips are deferred through traySignalChanged because the loop is still
		// enumerating its keys.
		foreach( ChipTypes chipType in trayChips.Keys )
		{
			//If chip is in tray change signal and spawn a new chip if the chip in tray has been used
			if( trayChips[ chipType ] != null  )
			{
				if ( LastChipsContainsChipType( chipType ) )
				{
					// The last chip of this type is already in the new shape. If it is below
					// threshold or overloaded, the tray chip is pooled rather than changed.
					if ((lastChipOfType [chipType].GetSignalTypeRequiredBy (null) == shape && lastChipOfType [chipType].GetSignalTypeSentTo (null) == shape))
					{
						if(lastChipOfType[chipType].atThreshold == false || lastChipOfType[chipType].overloaded)
						{
							traySignalChanged.Add (trayChips [chipType]);
							continue;
						}
					}
				}

				trayChips [chipType].signalTypeRequired = shape;
				trayChips [chipType].signalTypeSent = shape;
				trayChips [chipType].TweenBounce (0.1f);		
			}
			
		}

		//clearing chips for spawn
		foreach( Chip chip in traySignalChanged )
		{
			ReturnChipToItsPool( chip );
		}

		//Spawn replacement chips
		List<ChipTypes> typesToReSpawn= new List<ChipTypes>();
		foreach( ChipTypes type in lastChipOfType.Keys )
		{
			// Types with no tray chip whose last chip is in a different shape get a fresh chip.
			// The score is passed so chips the player can't afford are dropped again.
			if( ! trayChips.ContainsKey( type ) && 
			lastChipOfType[ type ].GetSignalTypeRequiredBy(null) != shape && 
			lastChipOfType[ type ].GetSignalTypeSentTo(null) != shape  )
			{
				typesToReSpawn.Add( type );
			}
		}
		foreach( ChipTypes chipType in typesToReSpawn )
		{
			//chips IN the puzzle can spawn 4 ways when left over, but chips IN HAND cannot spawn more threshold
			var newChip = SpawnNewChipInTray (chipType, MonoBehaviorSingleton<PuzzleManager>.singleton.score, false);
			
			if (newChip != null)
			{
				newChip.signalTypeRequired = shape;
				newChip.signalTypeSent = shape;
				
				// Only reached when a chip was returned, and that chip has been added to
				// trayChips.
				trayChips [chipType].TweenBounce (0.1f);
			}
		}
	}
	
	public GoalNote GetGoalNote( int width, int octaveMod, int stepMod = 0 )
	{
		GoalNote note = goalNotePool.GetObjectFromPool().GetComponent<GoalNote>();

		note.SetSize( width, octaveMod, stepMod );

		return note;
	}
	
	public void ClearCurrentChips()
	{
		// Keeps reading index 0 because ReturnChipToItsPool removes the chip from currentChips on
		// each pass.
		while( currentChips.Count > 0 )
		{
			Chip chip = currentChips[ 0 ];
			chip.RemoveFromGrid();
			ReturnChipToItsPool( chip );
		}
	}

	/// <summary>
	/// This is what happens when you drop your chips from the tray onto the board instead of the little bin beneath it.
	/// </summary>
	public void ReturnDraggedChipsToTray()
	{
		// The index moves forward even when ReturnChipToItsPool removes the current chip from the
		// list, so the next chip can be skipped.
		for( int i = 0; i < currentChips.Count; i++ )
		{
			Chip chip = currentChips[ i ];

			if( chip.isDragging )
			{
				chip.RemoveFromGrid();
				chip.Reset();

				// Pools the chip only when a tray chip already exists for this type and the
				// dragged chip has a slot. Otherwise the chip goes back to its tray position.
				if( trayChips.ContainsKey( chip.chipType ) && chip.slot != null )
				{
					ReturnChipToItsPool( chip );

					//if we dragged in the sensory input in the tutorial
					//spawn a new one
					if( GameManager.singleton.tutorialMode && chip is StimulusChip && ! trayChips.ContainsKey( ChipTypes.S ) ) SpawnNewChipInTray( ChipTypes.S );
				}
				else
				{
					ReturnChipToTray( chip );
				}
			}
		}
	}

	/// <summary>
	/// Returns the chips in the tray to their origin points so stuff can work for the next spawn
	/// brass tacks: stimuli chips are special. 
	/// They never become invalid like other chips so we know there is nothing
	/// in the tray to return to the pool
	/// </summary>
	public void ClearChipRowChips()
	{
		// Goes over every enum value so all tray entries are found. TryGetValue leaves chip null
		// for absent types.
		foreach( ChipTypes type in Enum.GetValues( typeof( ChipTypes ) ) )
		{
			Chip chip;
			trayChips.TryGetValue ( type, out chip );

			if( chip != null ) ReturnChipToItsPool( chip );
		}
	}

	/// <summary>
	/// Since chip spawning and positioning depends on the level, we need this smart function to get our chips positioned
	/// logically so they wrap around when there is a lot of chips in a level
	/// </summary>
	/// <param name="levelData">Level data.</param>
	public void SmartArrangeChips( LevelData levelData )
	{
		//Something in pure say MM mode that has nothing to do with the droptray/chipspawner functionality is calling this all the time and breaking stuff.
		//our current workaround is to make sure it does not perform this function while the level is blank in Pure Say MM Mode.

		if( ! PuzzleManager.singleton.loopEditMode )
		{
			ClearCurrentChips();
			ClearChipLabels();
		}
		else
		{
			ChipSpawner.singleton.ClearChipRowChips();
			if( levelData.name == GameManager.empty ) return;
		}

		ChangeSignalTypeButtons.SetActive( showChangeSignalTypeButons );

		bool needSixteenth = false;
		bool needEighths = false;
		bool needQuarters = false;
		bool needHalfs = false;
		bool needWholes = false;
		bool needInhibitory = false;
		bool needExcitatory = false;

		int x;
		int y;

		for( x = 0; x < maxChipWidth; x++ )
		{
			for( y = 0; y < GameManager.GRID_HEIGHT; y++ )
			{
				bool preplacedChipExists = false;

				//don't count external signals OR receptor shapes
				if( levelData.GetPrePlacedChip( x, y ) != ChipTypes.None && levelData.GetPrePlacedChip( x, y ) != ChipTypes.S )
				{
					preplacedChipExists = true;
				}

				// A goal note with a matching preplaced chip is already satisfied. That cell then
				// neither needs a note chip nor counts as a blocking preplaced chip.
				if( levelData.GetGoalData( x, y ) != 0 )
				{
					switch( ( GoalNoteWidth )levelData.GetGoalData( x, y ) )
					{
					case GoalNoteWidth.Eigth:
						if( levelData.GetPrePlacedChip( x, y ) != ChipTypes.E )
							needEighths = true;
						else
						{
							preplacedChipExists = false;
						}
						break;
						
					case GoalNoteWidth.Quarter:
						if( levelData.GetPrePlacedChip( x, y ) != ChipTypes.Q )
							needQuarters = true;
						else
						{
							preplacedChipExists = false;
						}
						break;

					case GoalNoteWidth.Half:
						if( levelData.GetPrePlacedChip( x, y ) != ChipTypes.H )
							needHalfs = true;
						else
						{
							preplacedChipExists = false;
						}
						break;

					case GoalNoteWidth.Whole:
						if( levelData.GetPrePlacedChip( x, y ) != ChipTypes.W )
							needWholes = true;
						else
						{
							preplacedChipExists = false;
						}
						break;

					case GoalNoteWidth.Sixteenth:
						if( levelData.GetPrePlacedChip( x, y ) != ChipTypes.D )
							needSixteenth = true;
						else
						{
							preplacedChipExists = false;
						}
						break;
						
					}
				}

				if( preplacedChipExists )
					needInhibitory = true;

				if( levelData.GetPrePlacedChip( x, y ) != ChipTypes.None )
				{
					// Any preplaced chip with a threshold above 1 needs excitatory chips, which
					// also covers stimulus chips.
					if( levelData.GetPrePlacedChipThreshold( x, y ) > 1 )
						needExcitatory = true;
				}
			}
		}

		List<float> chipTotalWidthByRow = new List<float>();
		chipTotalWidthByRow.Add( 0 );

		int chipRow = 0;
		float chipMarginWidth = 0.25f;
		
		// Cleared before the layout because AddChipToWidth uses Add, which would throw on a type
		// kept from the last level.
		chipsInLevel.Clear();
		foreach( ChipTypes chipType in Enum.GetValues( typeof( ChipTypes ) ) )
		{
			switch( chipType )
			{
				case ChipTypes.S:

					// Stimulus chips stay out of the tray for the first two song tutorial levels
					// and while loop editing.
					if( GameManager.singleton.currentGameMode == GameModes.campaign && GameManager.singleton.tutorialMode && PuzzleManager.singleton.tutorialWindow.CalculateLevelIndex() < 2 ) 
						continue;
					
					if (PuzzleManager.singleton.loopEditMode) continue;
					
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
				break;
				
				case ChipTypes.D:
					if( ! needSixteenth ) continue;
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
					
					if( chipThresholds.ContainsKey( chipType ) )
					{
						chipThresholds[ chipType ] = levelData.doubleSixteenthNoteStartThreshold;
					}
					else
					{
						chipThresholds.Add( chipType, levelData.doubleSixteenthNoteStartThreshold );
					}

					// A threshold above 1 on any note chip means excitatory chips are needed.
					// Excitatory comes after these types in the enum order, so it sees this flag.
					if( levelData.doubleSixteenthNoteStartThreshold > 1 )
						needExcitatory = true;

				break;
				
				case ChipTypes.E:
					if( ! needEighths ) continue;
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
				
					if( chipThresholds.ContainsKey( chipType ) )
					{
						chipThresholds[ chipType ] = levelData.eightNoteStartThreshold;
					}
					else
					{
						chipThresholds.Add( chipType, levelData.eightNoteStartThreshold ); 
					}

					if( levelData.eightNoteStartThreshold > 1 )
						needExcitatory = true;

				break;
				
				case ChipTypes.Q:
					if( ! needQuarters ) continue;
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
					
					if( chipThresholds.ContainsKey( chipType ) )
					{
						chipThresholds[ chipType ] = levelData.quartherNoteStartThreshold;
					}
					else
					{
						chipThresholds.Add( chipType, levelData.quartherNoteStartThreshold ); 
					}

					if( levelData.quartherNoteStartThreshold > 1 )
						needExcitatory = true;

				break;

				case ChipTypes.H:
					if( ! needHalfs ) continue;
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
					
					if( chipThresholds.ContainsKey( chipType ) )
					{
						chipThresholds[ chipType ] = levelData.halfNoteStartThreshold;
					}
					else
					{
						chipThresholds.Add( chipType, levelData.halfNoteStartThreshold );
					}

					if( levelData.halfNoteStartThreshold > 1 )
						needExcitatory = true;
					
				break;

				case ChipTypes.W:
					if( ! needWholes ) continue;
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
					if( chipThresholds.ContainsKey( chipType ) )
					{
						chipThresholds[ chipType ] = levelData.wholeNoteStartThreshold;
					}
					else
					{
						chipThresholds.Add( chipType, levelData.wholeNoteStartThreshold );
					}

					if( levelData.wholeNoteStartThreshold > 1 )
						needExcitatory = true;
					
				break;

				case ChipTypes.R:
					// if in tutorial, we only want to add the chip if we're NOT in the first tutorial level
					if( GameManager.singleton.tutorialMode && PuzzleManager.singleton.tutorialWindow.CalculateLevelIndex() == 0 )
						continue;
					
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
					if( chipThresholds.ContainsKey( chipType ) )
					{
						chipThresholds[ chipType ] = levelData.relayStartThreshold;
					}
					else
					{
						chipThresholds.Add( chipType, levelData.relayStartThreshold ); 
					}

					if( levelData.relayStartThreshold > 1 )
						needExcitatory = true;
				break;
				
				case ChipTypes.I:
					// In the tutorial, inhibitory chips appear from tutorial level 9 and
					// excitatory chips from level 5.
					if( GameManager.singleton.tutorialMode && PuzzleManager.singleton.tutorialWindow.CalculateLevelIndex() < 9  )
						continue;

					if( ! needInhibitory ) continue;
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
					if( chipThresholds.ContainsKey( chipType ) )
					{
						chipThresholds[ chipType ] = levelData.inhibitoryStartThreshold;
					}
					else
					{
						chipThresholds.Add( chipType, levelData.inhibitoryStartThreshold );
					}

					if( levelData.inhibitoryStartThreshold > 1 )
						needExcitatory = true;
				break;

				case ChipTypes.X:
					if( GameManager.singleton.tutorialMode && PuzzleManager.singleton.tutorialWindow.CalculateLevelIndex() < 5  )
						continue;

					if( ! needExcitatory ) continue;
					AddChipToWidth( chipType, ref chipTotalWidthByRow, ref chipRow );
					if( chipThresholds.ContainsKey( chipType ) )
					{
						chipThresholds[ chipType ] = levelData.excitatoryStartThreshold;
					}
					else
					{
						chipThresholds.Add( chipType, levelData.excitatoryStartThreshold );
					}

					break;
					
				default:

					break;
			}
			// The margin is added for every enum value, including types skipped with continue or
			// hit by default, so skipped types still widen the current row by 0.25.
			chipTotalWidthByRow[chipRow] += chipMarginWidth;
		}

		//don't want that last chip's margin
		chipTotalWidthByRow[chipRow] -= chipMarginWidth;
		
		foreach( ChipTypes chipType in chipsInLevel.Keys )
		{
			// Centers each chip on its own row: the stored x is its midpoint from the row's left
			// edge, minus half the row's total width. Example: a row of total width 10 with a chip
			// midpoint at 2 gives spawnX = 2 - 5 = -3.
			float spawnX = chipsInLevel[ chipType ].x - (chipTotalWidthByRow[ (int)chipsInLevel[ chipType ].y ] * 0.5f);

			//chips wrapped onto a lower row get a fixed offset outside the tutorial and loop editing
			if( chipsInLevel[ chipType ].y > 0f && !GameManager.singleton.tutorialMode && !PuzzleManager.singleton.loopEditMode )
			{
				// Rows below the first ignore the centered value and use a fixed shift instead,
				// which depends on whether the midpoint is under 6.
				if( chipsInLevel[ chipType ].x < 6f )
					spawnX = chipsInLevel[ chipType ].x - 8f;
				else
					spawnX = chipsInLevel[ chipType ].x - 2.4f;
			}

			// Each row sits 1.75 units lower than the one above. This overwrites the Awake
			// defaults, so later respawns use the level layout.
			chipSpawnPosition[chipType] = new Vector3( spawnX, -1.75f * chipsInLevel[ chipType ].y, 0 );

			SpawnNewChipInTray( chipType );

			if (!PuzzleManager.singleton.loopEditMode && !GameManager.singleton.tutorialMode) {

				var chipNumber = chipCostLabelPool.GetObjectFromPool();
				chipNumber.transform.SetParent(myTransform, false);
				chipNumber.transform.localPosition = new Vector3(chipSpawnPosition[chipType].x, chipSpawnPosition[chipType].y - .75f, 0);
				var text = chipNumber.GetComponent<Text>();

				text.text = PuzzleManager.chipValues[chipType].ToString();
				activeChipLabels.Add(chipType, chipNumber);
			}
		}
	}
	
	/// <summary>
	/// chipsTotalWidth doesn't need ref because it is a reference type. chipRow does need ref,
	/// because the caller must see the new row.
	/// </summary>
	private void AddChipToWidth( ChipTypes chipType, ref List<float> chipsTotalWidth, ref Int32 chipRow )
	{
		Int32 chipLength = Chip.ChipStringToLength( chipType.ToString() );
		
		// Wraps to a new row when this chip would reach or pass maxChipWidth (16). Example: a row
		// already at 12 plus a chip of length 4 makes 16, so the chip starts row 1 instead.
		if( chipsTotalWidth[ chipRow ] + chipLength >= maxChipWidth )
		{
			chipRow += 1;
			chipsTotalWidth.Add( 0f );
		}
		
		// Stores the chip's midpoint x within its row and the row index in y. Example: a chip of
		// length 4 placed on a row already 3 wide is stored at x = 5, y = row.
		chipsInLevel.Add( chipType, new Vector3( chipsTotalWidth[ chipRow ] + chipLength * 0.5f, chipRow, 0f ) );
		chipsTotalWidth[ chipRow ] += chipLength;
	}
	
	public void ClearChipLabels()
	{
		foreach( GameObject chipLabel in activeChipLabels.Values )
		{
			chipCostLabelPool.ReturnObjectToPool( chipLabel );
		}
		
		activeChipLabels.Clear();
	}

	/// <summary>
	/// Rebuilds the indexed lists of chips when a chip gets dragged out of the tray onto the puzzle grid
	/// </summary>
	/// <param name="chip">Chip.</param>
	public void ChipPlacedFromTray( Chip chip )
	{
		// The placed chip is no longer the tray chip. It becomes the last chip of its type, which
		// ChangeSpawnTraySignalType uses to decide about respawns.
		trayChips.Remove( chip.chipType );
		
		if( lastChipOfType.ContainsKey( chip.chipType ) )
		{
			lastChipOfType[ chip.chipType ] = chip; 
		}
		else
		{
			lastChipOfType.Add( chip.chipType, chip );
		}
	}
}
