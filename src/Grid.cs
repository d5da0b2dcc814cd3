/*
 * Maintains a 16 by 8 board of slots that holds placed chips, goal notes and membrane outlines,
 * and works out chip-to-chip connections and puzzle success from that state. Slot centres are
 * computed once in Awake. The chips array records occupancy: multi-wide chips write themselves
 * into their end cells, and the grid's own unconnectable Chip fills their interior cells.
 * AddChipToSlot places a chip and runs its connection search; FindConnections then scans nearby
 * cells, and CreateConnection records each link on both chips and takes Connection objects from
 * ChipSpawner pools. RemoveChip, non-preplaced AddChip and LoadLevel all end in CheckGoals, which
 * compares each slot's goalData with the chip there, marks goal notes, refunds chips to the tray
 * and raises PuzzleComplete when no slot fails.
 */
using UnityEngine;
using System.Collections.Generic;

public class Grid : MonoBehaviorSingleton<Grid> {
	/// <summary>
	/// Board size in slots; every array built in Awake is sized from these, and FindNearestSlot
	/// clamps multi-wide chips against horizontalSlots.
	/// </summary>
	public static int horizontalSlots = 16;
	public static int verticalSlots = 8;
	/// <summary>
	/// World size of one slot; slot centres and the half-width offsets that centre multi-wide
	/// objects both scale with these.
	/// </summary>
	public static float cubeHeight = 1f;
	public static float cubeWidth = 1f;
	public float gridWidth;
	public float gridHeight;
	/// <summary>
	/// Centre position of each slot, indexed [column, row], filled by CreateGrid from the
	/// transform's local position.
	/// </summary>
	public Vector3[,] slots;
	/// <summary>
	/// Occupancy by [column, row]: a chip of width w appears at its first and last column, and its
	/// interior columns hold unconnectable, so connection scans reach a chip only through its end
	/// cells.
	/// </summary>
	public Chip[,] chips;
	public List<Chip> chipList;
	/// <summary>
	/// Per-cell reference to the goal note covering it; a note of width w is stored in each of its
	/// w columns.
	/// </summary>
	public GoalNote[,] goalNotes;
	/// <summary>
	/// Expected value per slot, indexed [column][row]; zero means no goal, and CheckGoals compares
	/// nonzero entries with GoalDataComparisonInt of the chip there.
	/// </summary>
	int[][] goalData;
	/// <summary>
	/// Membranes currently shown; OnMembraneEdge and GetMembraneAtPosition search only this list.
	/// </summary>
	List<Membrane> currentMembranes;
	/// <summary>
	/// Pooled quads drawn for each membrane, kept so RemoveMembrane can return exactly those
	/// objects to their pools.
	/// </summary>
	public Dictionary<Membrane, List<Quad>> membraneCornerQuads = new Dictionary<Membrane, List<Quad>>();
	public Dictionary<Membrane, List<Quad>> membraneEdgeQuads = new Dictionary<Membrane, List<Quad>>();
	public Collider thisCollider;
	/// <summary>
	/// The grid's own Chip component, flagged unconnectable in Awake and written into the interior
	/// cells of multi-wide chips so FindConnections skips them.
	/// </summary>
	public Chip unconnectable;

	// event for tutorial
	public delegate void GridChangedEventHandler();
	/// <summary>
	/// Awake subscribes GridDidChange, so every raise clears the wasChecked flag on all chips in
	/// chipList; AddChip and RemoveChip raise it before CheckGoals.
	/// </summary>
	public event GridChangedEventHandler GridChanged;

	// event to trigger level complete and other blessed things
	public delegate void PuzzleCompleteEvenHandler();
	/// <summary>
	/// Static, so listeners need no grid reference; CheckGoals raises it only when no slot cleared
	/// its success flag.
	/// </summary>
	public static event PuzzleCompleteEvenHandler PuzzleComplete;

	public delegate void UsedChipEventHandler(ChipTypes type);
	/// <summary>
	/// Raised by ChipPlacedFromTray with the type of the chip taken from the tray.
	/// </summary>
	public static event UsedChipEventHandler UsedChip;

	/// <summary>
	/// Does not clear any cells itself, so CheckGoals judges whatever the chips array holds when
	/// this is called.
	/// </summary>
	public void RemoveChip(){
		if( GridChanged != null ){
			GridChanged( );
		}
		CheckGoals();
	}

	/// <summary>
	/// With preplaced true, only GridChanged is raised and goal checking is left to the caller.
	/// </summary>
	public void AddChip( bool preplaced = false ){	
		if( GridChanged != null ){	
			GridChanged( );
		}
		if( !preplaced ){	
			CheckGoals();
		}
	}

	/// <summary>
	/// gridWidth and gridHeight are set before CreateGrid because it centres the slots with them.
	/// </summary>
	void Awake(){
		
		thisCollider = GetComponent<Collider>();

		gridWidth = cubeWidth * horizontalSlots;
		gridHeight = cubeHeight * verticalSlots;
		slots = new Vector3[horizontalSlots,verticalSlots];

		chips = new Chip[horizontalSlots,verticalSlots];
		chipList = new List<Chip>();
		
		goalNotes = new GoalNote[horizontalSlots,verticalSlots];
		
		currentMembranes = new List<Membrane>();

		// goalData is jagged and indexed [column][row], unlike the rectangular chips and goalNotes
		// arrays.
		goalData = new int[horizontalSlots][];
		for( int i = 0; i < horizontalSlots; i++ ){
			goalData[i] = new int[verticalSlots];
		}

		// Requires a Chip component on the same GameObject; without one, the next line throws and
		// the rest of Awake never runs.
		unconnectable = GetComponent<Chip>();
		unconnectable.unconnectable = true;

		GridChanged += GridDidChange;

		CreateGrid();
	}

	public void GridDidChange(){
		for( int i = 0; i < chipList.Count; i++ ){
			chipList[i].wasChecked = false;
		}
	}

	/// <summary>
	/// Centres the board on the transform. With a local position of zero and 1-unit cubes, gridPosX
	/// = 0 - 8 + 0.5 = -7.5, so columns run from -7.5 to 7.5 and rows from -3.5 to 3.5.
	/// </summary>
	void CreateGrid(){

		float gridPosX = transform.localPosition.x - (gridWidth/2) + cubeWidth/2;
		float gridPosY = transform.localPosition.y - (gridHeight/2) + cubeHeight/2;

		for( int j = 0; j < verticalSlots; j++ ){
			for ( int i = 0; i < horizontalSlots; i++ ){
				slots[i,j] = new Vector3(gridPosX + cubeWidth * i, gridPosY + cubeHeight * j, transform.localPosition.z);
			}
		}
	}

	/// <summary>
	/// Uses the same formula as CreateGrid but accepts any integers, including indices off the
	/// board. PlaceMembraneEdge needs this for corners past the edge, where indexing the slots
	/// array would throw.
	/// </summary>
	Vector3 GetSlotPosition( int x, int y ){
		float gridPosX = transform.localPosition.x - (gridWidth/2) + cubeWidth/2;
		float gridPosY = transform.localPosition.y - (gridHeight/2) + cubeHeight/2;
		return new Vector3( gridPosX + cubeWidth * x, gridPosY + cubeHeight * y, transform.localPosition.z);
	}

	/// <summary>
	/// Clears goals, goal notes and membranes, then rebuilds membranes before the cell pass, so
	/// they exist when AddPreplacedChip looks one up. CheckGoals runs once at the end.
	/// </summary>
	public void LoadLevel( LevelData levelData ){
		chipList.Clear();

		for( int i = 0; i < horizontalSlots; i++ ){
			for( int j = 0; j < verticalSlots; j++ ){
				goalData[i][j] = 0;
				if( goalNotes[i,j] != null ){
					// Only active notes are returned to the pool; the cell reference is cleared
					// either way.
					if( goalNotes[i,j].myGameObject.activeInHierarchy ){
						ChipSpawner.singleton.goalNotePool.ReturnObjectToPool(goalNotes[i,j].myGameObject);
					}
					goalNotes[i,j] = null;
				}
			}
		}

		// RemoveMembrane also removes the membrane from currentMembranes, so the loop keeps taking
		// index 0 until the list is empty; a forward index loop would skip entries.
		while( currentMembranes.Count > 0 ){
			RemoveMembrane( currentMembranes[0] );
		}
		currentMembranes.Clear();
		
		if( levelData.HasMembrane ){
			for( int i = 0; i < levelData.membranes.Count; i++ ){			
				AddMembrane( levelData.membranes[i] );
			}
		}
		
		for( int i = 0; i < horizontalSlots; i++ ){
			for( int j = 0; j < verticalSlots; j++ ){
				if( levelData.GetGoalData( i,j ) != 0 ){
					// goalData is written here because AddGoalNoteToSlot only records it in loop
					// edit mode.
					goalData[i][j] = levelData.GetGoalData(i,j);
					AddGoalNoteToSlot( ChipSpawner.singleton.GetGoalNote( levelData.GetGoalData( i, j ), levelData.HasOctaveModifiers ? levelData.GetOctaveModifier( i, j ) : 0, levelData.HasStepModifiers ? levelData.GetStepModifier( i, j ) : 0), i, j);
				}
				if( levelData.GetPrePlacedChip( i, j ) != ChipTypes.None ){
					AddPreplacedChip(i,j,levelData);
				}
			}
		}
		
		CheckGoals();
	}

	/// <summary>
	/// Builds a preplaced chip from levelData. Octave and step modifiers fall back to 0 when the
	/// level has none, and only VR, HR and M chips get the membrane found at their slot, which is
	/// null if there is none.
	/// </summary>
	public Chip AddPreplacedChip(int x, int y, LevelData levelData){
		ChipTypes type = levelData.GetPrePlacedChip( x, y );
		int threshold = levelData.GetPrePlacedChipThreshold( x, y );
		int octaveModifier = levelData.HasOctaveModifiers ? levelData.GetOctaveModifier( x, y ) : 0;
		int stepModifier = levelData.HasStepModifiers ? levelData.GetStepModifier( x, y ) : 0;
		
		SignalShapes inputSignalType = levelData.GetInputSignalType( x, y );
		SignalShapes outputSignalType = levelData.GetOutputSignalType( x, y );
		
		Membrane membrane = null;
		if (type == ChipTypes.VR || type == ChipTypes.HR || type == ChipTypes.M ){
			membrane = GetMembraneAtPosition( new Vector2(x,y));
		}
		
		Chip c = ChipSpawner.singleton.GetChip( type, true );
		c.membrane = membrane;
		c.SetOctaveModifier( octaveModifier );
		c.SetStepModifier( stepModifier );
		c.SetPreplaced(threshold);
		c.slot = new Vector2((float)x,(float)y);
		c.signalTypeRequired = inputSignalType;
		c.signalTypeSent = outputSignalType;
		Grid.singleton.AddChipToSlot( c, x, y, true );
		return c;
	}

	/// <summary>
	/// Shifts the note's x by (width-1)/2 cube widths so it is centred over its span; for width 3
	/// that is +1, putting the centre over the middle column. There is no bounds check, so slotX +
	/// width must not exceed horizontalSlots.
	/// </summary>
	public void AddGoalNoteToSlot( GoalNote goalNote, int slotX, int slotY ){

		goalNote.slot = new Vector2((float)slotX,(float)slotY);
		goalNote.myTransform.position = new Vector3( slots[slotX,slotY].x + (goalNote.width-1)*(cubeWidth/2), slots[slotX,slotY].y, slots[slotX,slotY].z );
		goalNote.myTransform.parent = transform;
		
		for( int i = slotX; i < slotX + goalNote.width; i ++){
			goalNotes[i,slotY] = goalNote;
		}
		// Outside loop edit mode, goalData is left to the caller, as LoadLevel does; in edit mode
		// the value is stored and goals are re-checked immediately.
		if( PuzzleManager.singleton.loopEditMode ){
			goalData[slotX][slotY] = goalNote.val;
			CheckGoals();
		}

	}

	/// <summary>
	/// Clears goalNotes and goalData over the note's width; the note object itself is not pooled
	/// here.
	/// </summary>
	public void RemoveGoalNoteFromSlot( int width, int slotX, int slotY ){

		for( int i = slotX; i < slotX + width; i ++){
			goalNotes[i,slotY] = null;
			goalData[i][slotY] = 0;
		}
	}

	/// <summary>
	/// Centres multi-wide chips with the same (width-1)/2 shift as AddGoalNoteToSlot. The chip sits
	/// 0.0103 lower in z than the slot, goal notes and wrong-note quads. It then reserves cells,
	/// joins chipList and runs its own connection search.
	/// </summary>
	public void AddChipToSlot( Chip chip, int slotX, int slotY, bool preplaced = false ){
		Vector3 slotPos = new Vector3( slots[slotX,slotY].x + (chip.width-1)*(cubeWidth/2), slots[slotX,slotY].y, slots[slotX,slotY].z - 0.0103f);
		chip.TransformTo( slotPos );
		chip.thisTransform.parent = transform;
		chip.thisTransform.localScale = Vector3.one;
		
		// Width 4 at column 3 writes the chip into columns 3 and 6 and unconnectable into 4 and 5;
		// width 1 writes only column 3.
		for(int i = 0; i < chip.width; i ++ ){
			if( i == 0 || i == chip.width-1){
				chips[slotX + i,slotY] = chip;
			} else {
				chips[slotX + i,slotY] = unconnectable;
			}
		}
		chip.slot = new Vector2((float)slotX,(float)slotY);
		chipList.Add(chip);

		chip.FindConnections( preplaced );

		// Not-connected overlays are skipped in loop edit mode and for chips already at threshold.
		if( !PuzzleManager.singleton.loopEditMode && !chip.atThreshold ){
			chip.AddNotConnectedOverlays();
		}
	}

	/// <summary>
	/// Re-adding a known membrane first removes it, so its old quads are pooled instead of
	/// duplicated. A corner outside the board gets no corner quad. An edge is skipped when either
	/// of its corners lies past that side of the board, which leaves the membrane open there.
	/// Corner rotations passed on are 0 top-left, 3 top-right, 1 bottom-left and 2 bottom-right.
	/// </summary>
	public void AddMembrane( Membrane membrane ){
		Vector2 topLeft = membrane.topLeft;
		Vector2 topRight = membrane.topRight;
		Vector2 bottomLeft = membrane.bottomLeft;
		Vector2 bottomRight = membrane.bottomRight;

		if( membraneCornerQuads.ContainsKey( membrane ) || membraneEdgeQuads.ContainsKey( membrane ) || currentMembranes.Contains( membrane ) ){
			RemoveMembrane( membrane );
		}

		if( !membraneCornerQuads.ContainsKey(membrane) ){
			membraneCornerQuads.Add( membrane, new List<Quad>() );
		}

		if( topLeft.x < horizontalSlots && topLeft.x >= 0 && topLeft.y < verticalSlots && topLeft.y >= 0 )
			membraneCornerQuads[ membrane ].Add( PlaceMembraneCorner( topLeft, 0 ) );
		if( topRight.x < horizontalSlots && topRight.x >= 0 && topRight.y < verticalSlots && topRight.y >= 0 )
			membraneCornerQuads[ membrane ].Add( PlaceMembraneCorner( topRight, 3 ) );
		if( bottomLeft.x < horizontalSlots && bottomLeft.x >= 0 && bottomLeft.y < verticalSlots && bottomLeft.y >= 0 )
			membraneCornerQuads[ membrane ].Add( PlaceMembraneCorner( bottomLeft, 1 ) );
		if( bottomRight.x < horizontalSlots && bottomRight.x >= 0 && bottomRight.y < verticalSlots && bottomRight.y >= 0 )
			membraneCornerQuads[ membrane ].Add( PlaceMembraneCorner( bottomRight, 2 ) );

		if( !membraneEdgeQuads.ContainsKey(membrane) ){
			membraneEdgeQuads.Add(membrane, new List<Quad>() );
		}

		// Top and bottom edges pass rotation 0; left and right edges pass 1.
		if( topLeft.y < verticalSlots && topRight.y < verticalSlots )
			membraneEdgeQuads[ membrane ].Add(PlaceMembraneEdge( topLeft, topRight, 0 ) );
		if( topLeft.x >= 0 && bottomLeft.x >= 0 )
			membraneEdgeQuads[ membrane ].Add( PlaceMembraneEdge( topLeft, bottomLeft, 1) );
		if( bottomRight.y >= 0 && bottomLeft.y >= 0 )
			membraneEdgeQuads[ membrane ].Add( PlaceMembraneEdge( bottomLeft, bottomRight, 0 ) );
		if( bottomRight.x < horizontalSlots && topRight.x < horizontalSlots )
			membraneEdgeQuads[ membrane ].Add( PlaceMembraneEdge( topRight, bottomRight, 1) );

		currentMembranes.Add( membrane );
	}

	/// <summary>
	/// Also handles membranes that were never added: each lookup is guarded, and Dictionary.Remove
	/// and List.Remove do nothing for a missing entry.
	/// </summary>
	public void RemoveMembrane( Membrane membrane ){
		if( membraneCornerQuads.ContainsKey( membrane ) ){
			foreach( Quad q in membraneCornerQuads[ membrane ] ){
				ChipSpawner.singleton.membraneCornerPool.ReturnObjectToPool(q.gameObject);
			}
		}
		if( membraneEdgeQuads.ContainsKey( membrane ) ){
			foreach( Quad q in membraneEdgeQuads[ membrane ] ){
				ChipSpawner.singleton.membraneEdgePool.ReturnObjectToPool(q.gameObject);
			}
		}

		membraneCornerQuads.Remove( membrane );
		membraneEdgeQuads.Remove( membrane );
		currentMembranes.Remove( membrane );
	}

	/// <summary>
	/// Brute-force search of every slot centre; only slots within 100 units count, and if none is
	/// that close the result stays (0,0).
	/// </summary>
	public Vector2 FindNearestSlot( Vector3 worldPos ){
		Vector2 slot = Vector2.zero;
		float nearestDistance = 100f;

		for( int j = 0; j < verticalSlots; j++ ){
			for ( int i = 0; i < horizontalSlots; i++ ){
				float dist = Vector3.Distance(slots[i,j], worldPos );
				if( dist < nearestDistance ){
					nearestDistance = dist;
					slot = new Vector2((float)i,(float)j);
				}
			}
		}
		
		return slot;
	}
	
	/// <summary>
	/// Finds where the chip fits with its contactPos cell nearest the contact point, or the chip's
	/// position if there is none. The candidate cell must be empty and off membrane edges; then
	/// every cell of the chip's span is checked. Spans that would overhang the board are shifted
	/// back inside. Returns the span's left column, or null when nothing fits.
	/// </summary>
	public Vector2? FindNearestSlot( Chip chip, GameObject contactPoint = null, int contactPos = 0 ){
		int nearestX = 0, nearestY = 0;
		float distFromSlot = 0f;
		float nearestDistance = float.MaxValue;

		for( int j = 0; j < verticalSlots; j++ ){
			for ( int i = 0; i < horizontalSlots; i++ ){
								
				distFromSlot = Vector3.Distance(slots[i,j], contactPoint != null ? contactPoint.transform.position : chip.transform.position );
				if( distFromSlot < nearestDistance && chips[i,j] == null && !OnMembraneEdge( i, j ) ){
					bool slotFree = true;
					// Left overhang pins the chip to column 0: nearestX becomes contactPos and
					// columns 0 to width-1 are checked. For example, width 3, contactPos 2, i = 1
					// checks columns 0..2 and returns 2 - 2 = 0.
					if( i < contactPos ){
						for( int l = 0; l < chip.width; l++ ){
							if( chips[i+(contactPos-i)+(l-contactPos),j] != null || OnMembraneEdge( i+(contactPos-i)+(l-contactPos),j ) ){
								slotFree = false;
								break;
							}
						}
						if( slotFree ){
							nearestDistance = distFromSlot;
							nearestX = i + (contactPos - i);
							nearestY = j;
						}
					} else if( chip.width - 1 - contactPos + i >= horizontalSlots ){
						for( int l = 0; l < chip.width; l++ ){
							if( chips[i -(chip.width - 1 - contactPos - (horizontalSlots-1-i)) + (l-contactPos),j] != null || OnMembraneEdge( i-(chip.width - 1 - contactPos - (horizontalSlots-1-i)) + (l-contactPos),j )){
								slotFree = false;
								break;
							}
						}
						if( slotFree ){
							nearestDistance = distFromSlot;
							nearestX = i - (chip.width - 1 - contactPos - (horizontalSlots-1-i));
							nearestY = j;
						}
					} else {
						for( int l = 0; l < chip.width; l++ ){
							// Width-1 chips skip the membrane test here because the candidate cell
							// already passed it.
							if( chips[i+(l-contactPos),j] != null || (chip.width != 1 && OnMembraneEdge( i+(l-contactPos),j ))){
								slotFree = false;
								break;
							}
						}
						if( slotFree ){
							nearestDistance = distFromSlot;
							nearestX = i;
							nearestY = j;
						}
					}
				}
			}
		}
		
		// nearestDistance only drops when a free span is found, so a value still at MaxValue means
		// nothing fits.
		if( nearestDistance == float.MaxValue ){
			return null;
		} else {
			return new Vector2( (float)(nearestX - contactPos),(float)nearestY );
		}
	}

	public static void ChipPlacedFromTray( ChipTypes type ){
		if( UsedChip != null ){
			UsedChip( type );
		}
	}

	/// <summary>
	/// Reserves cells the same way AddChipToSlot does and adds the chip to chipList, but neither
	/// moves the chip nor searches connections. The returned position is the left column's slot
	/// centre, not the centre of a multi-wide chip.
	/// </summary>
	public Vector3? FindNearestSlotAndAddToGrid( Chip chip, GameObject contactPoint = null, int contactPos = 0 ){
		Vector2? currentSlot = FindNearestSlot( chip, contactPoint, contactPos );
	
		if( currentSlot == null ){
			Utils.GlobalUtils.DebugLog("No room on board for chip. Returning chip to tray");
			return null;
		} else {
			int nearestX = (int)currentSlot.Value.x;
			int nearestY = (int)currentSlot.Value.y;
			
			for( int i = 0; i < chip.width; i ++ ){
				if( i == 0 || i == chip.width-1 ){
					chips[nearestX + i,nearestY] = chip;
				} else {
					chips[nearestX + i,nearestY] = unconnectable;
				}
			}
			chip.slot = new Vector2((float)nearestX,(float)nearestY);
			chipList.Add(chip);
			
			return slots[nearestX,nearestY];
			
		}
	}

	/// <summary>
	/// Directional check: what source sends toward dest must equal what dest requires from source,
	/// except that a Sqiamond requirement also accepts Square or Diamond.
	/// </summary>
	public bool CheckValidConnectionTypes( Chip source, Chip dest ){
		return ( source.GetSignalTypeSentTo( dest ) == dest.GetSignalTypeRequiredBy( source ) || ( ( source.GetSignalTypeSentTo( dest ) == SignalShapes.Square || source.GetSignalTypeSentTo( dest ) == SignalShapes.Diamond ) && dest.GetSignalTypeRequiredBy( source ) == SignalShapes.Sqiamond ) );

	}

	/// <summary>
	/// Links chips[sx,sy] as source to chips[dx,dy] as destination and returns a pooled Connection
	/// between matching ports, or null. A stimulus chip is never a destination, and as a source it
	/// fixes the direction. With unknownDirection and both directions valid, the pair is also
	/// recorded in connectedUnknown on both chips. A link already in connectedTo or connectedFrom
	/// yields null, so no second Connection object is drawn.
	/// </summary>
	public Connection CreateConnection( int sx, int sy, int dx, int dy, bool unknownDirection = false ){
	
		if( chips[dx,dy] is StimulusChip ){
			return null;
		}
		if( unknownDirection && chips[sx,sy] is StimulusChip ){
			unknownDirection = false;
		}

		bool alreadyConnected = false;
		bool chipAConnectableWithChipB = false;
		bool chipBConnectableWithChipA = false;
		
		if( CheckValidConnectionTypes(chips[sx,sy],chips[dx,dy]) ){
			chipAConnectableWithChipB = true;
		}
		if( CheckValidConnectionTypes(chips[dx,dy],chips[sx,sy]) ){
			chipBConnectableWithChipA = true;
		}
		
		if( unknownDirection ){
			if( chipAConnectableWithChipB && chipBConnectableWithChipA ){
				if( !chips[sx,sy].connectedUnknown.Contains( chips[dx,dy] ) ){
					chips[sx,sy].connectedUnknown.Add(chips[dx,dy]);
				} else {
					alreadyConnected = true;
				}
				if( !chips[dx,dy].connectedUnknown.Contains( chips[sx,sy] )){
					chips[dx,dy].connectedUnknown.Add(chips[sx,sy]);
				} else {
					alreadyConnected = true;
				}
			} else if( chipAConnectableWithChipB ){
				// Only the A-to-B direction proceeds from here; if just B-to-A is valid, the check
				// below returns null.
				unknownDirection = false;
			}
		}
		
		
		if( !chipAConnectableWithChipB ){
			return null;
		}
		if( !chips[sx,sy].connectedTo.Contains( chips[dx,dy] ) ){
			chips[sx,sy].connectedTo.Add(chips[dx,dy]);
		} else {
			alreadyConnected = true;
		}
		if( !chips[dx,dy].connectedFrom.Contains( chips[sx,sy]) ){
			chips[dx,dy].connectedFrom.Add(chips[sx,sy]);
		} else {
			alreadyConnected = true;
		}
		if( alreadyConnected ){
			return null;
		}
		
		GameObject connectionObject = ChipSpawner.singleton.connectionPool.GetObjectFromPool();
		connectionObject.transform.parent = transform;

		// Ports follow relative position, with rows growing upward as in CreateGrid. The same row
		// always uses source E and dest W; a lower dest uses S-side ports, a higher dest N-side
		// ports, and diagonals use the matching corner ports.
		if( sy == dy ){
			return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].E, chips[dx,dy].W,slots[sx,sy],slots[dx,dy] );
		}
		if( sy > dy ){
			if( sx == dx ){
				// X is the chip's left column; a mismatch means sx is the far end of a multi-wide
				// chip, so SR is used instead of S.
				if( chips[sx,sy].X == sx ){
					return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].S, chips[dx,dy].N,slots[sx,sy],slots[dx,dy] );
				} else {
					return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].SR, chips[dx,dy].N,slots[sx,sy],slots[dx,dy] );
				}
			}
			if( sx > dx ){
				return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].SW, chips[dx,dy].NE,slots[sx,sy],slots[dx,dy] );
			}
			if( sx < dx ){
				return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].SE, chips[dx,dy].NW,slots[sx,sy],slots[dx,dy] );
			}
		} else if( sy < dy ){
			if( sx == dx ){
				if( chips[sx,sy].X == sx ){
					return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].N, chips[dx,dy].S,slots[sx,sy],slots[dx,dy] );
				} else {
					return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].NR, chips[dx,dy].S,slots[sx,sy],slots[dx,dy] );
				}
			}
			if( sx > dx ){
				return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].NW, chips[dx,dy].SE,slots[sx,sy],slots[dx,dy] );
			}
			if( sx < dx ){
				return connectionObject.GetComponent<Connection>().CreateConnection( chips[sx,sy], chips[dx,dy], chips[sx,sy].NE, chips[dx,dy].SW,slots[sx,sy],slots[dx,dy] );
			}
		}
		return null;
	}

	/// <summary>
	/// Inputs are searched from the left end cell over two columns left and two rows up or down;
	/// outputs from the right end cell over two columns right.
	/// </summary>
	public void FindAllConnections( int x, int y, int width ){
		FindConnections( true, x, y, -2, 2, -2, 0 );
		FindConnections( false, x + width - 1, y, -2, 2, 0, 2 );
	}

	public void FindHorizontalConnections( int x, int y, int width ){
		FindConnections( true, x, y, 0, 0, -2, 0 );
		FindConnections( false, x + width - 1, y, 0, 0, 0, 2 );
	}

	/// <summary>
	/// Only offsets within two rows above or below are scanned, from each end cell.
	/// </summary>
	public void FindVerticalConnections( int x, int y, int width, bool onMembraneTop ){

		FindConnections( true, x, y, -2, 2, 0, 0 );
		FindConnections( false, x + width - 1, y, -2, 2, 0, 0 );
	}

	/// <summary>
	/// Scans offsets (j columns, i rows) around cell (x,y). A distance-2 offset links only straight
	/// across one empty cell that is not on a membrane edge; diagonal distance-2 offsets are
	/// ignored. Offsets within one cell cover all eight neighbours. Each result is stored in the
	/// source chip's connections map keyed by the destination chip, and may be null when
	/// CreateConnection rejects it.
	/// </summary>
	void FindConnections( bool findInputConnections, int x, int y, int yStart, int yEnd, int xStart, int xEnd){

		if( chips[x,y] == null ){ return; }

		for( int i = yStart; i < yEnd + 1; i++){
			for( int j = xStart; j < xEnd + 1; j ++ ){
				if( j != 0 || i != 0){
					if( x + j < horizontalSlots && y + i < verticalSlots && x + j >= 0 && y + i >= 0 ){
						// simon says
						if( Mathf.Abs( i ) == 2 || Mathf.Abs( j ) == 2 ){
							if( j == 0 ){
								if( chips[x,y+i] != null && !chips[x,y+i].unconnectable && !chips[x,y].unconnectable && !chips[x,y+i].unconnectableVertical && !OnMembraneEdge( x, y+i-Mathf.Sign(i) ) && chips[x,y + (int)Mathf.Sign(i)] == null && !chips[x + j, y + i].connectedTo.Contains( chips[x,y] ) && !chips[x + j, y + i].connectedFrom.Contains( chips[x,y] ) && !chips[x + j, y + i].connectedUnknown.Contains( chips[x,y] )){
									// The direction stays open only between two single-wide chips
									// stacked vertically.
									bool unknownDirection = ( chips[x,y].width == 1 && chips[x,y+i].width == 1);
									if( findInputConnections ){
										// In input mode, a fixed direction, a stimulus neighbour
										// or an invalid current-to-neighbour type makes the
										// neighbour the source. Otherwise the open pair falls
										// through and is created with the current chip as source.
										if( !unknownDirection || chips[x+j,y+i] is StimulusChip || !CheckValidConnectionTypes(chips[x,y],chips[x+j,y+i])){
											// shorten this range for mutli-wide chip connections, pain in the ass
											if( chips[x,y+i].width == 1 || x == chips[x,y+i].X + chips[x,y+i].width - 1 ){
												chips[x,y+i].connections[chips[x,y]] = CreateConnection( x, y+i, x, y, unknownDirection);
											}
											continue;
										} 
									}
									// A multi-wide neighbour is a destination only from its left
									// column X, mirroring the right-end rule for sources above.
									if( chips[x,y+i].width == 1 || x == chips[x,y+i].X ){
										chips[x,y].connections[chips[x,y+i]] = CreateConnection( x, y, x, y+i, unknownDirection);
									}
								}
							}
							else if( i == 0 ){
								// With the column ranges the public callers pass, input mode sees
								// only chips to the left as sources and output mode only chips to
								// the right as destinations. Each link is skipped if the reverse
								// already exists.
								if( chips[x+j,y] != null && !chips[x+j,y].unconnectable && !chips[x,y].unconnectable && !chips[x+j,y].unconnectableHorizontal && !OnMembraneEdge( x+j-Mathf.Sign(j), y ) && chips[x+(int)Mathf.Sign(j),y] == null ){
									if( findInputConnections ){
										if( !chips[x+j,y].connectedTo.Contains( chips[x,y] ) ){
											chips[x+j,y].connections[chips[x,y]] = CreateConnection( x+j, y, x, y );
										}
									} else {
										if( !chips[x+j,y].connectedFrom.Contains( chips[x,y] ) ){
											chips[x,y].connections[chips[x+j,y]] = CreateConnection( x, y, x+j, y);
										}
									}
								}
							}
						} else if( Mathf.Abs( i ) <= 1 && Mathf.Abs( j) <= 1 ){ // minds eye
							// Filling a straight neighbour position of a single-wide chip breaks
							// any gap link between the two cells on either side of it.
							if( chips[x,y].width == 1 ){
								RemoveOverlaping( x, y, i, j );
							}
							if( chips[x+j,y+i] != null && !chips[x+j,y+i].unconnectable && !chips[x,y].unconnectable ){
								// Horizontal offsets respect unconnectableHorizontal and vertical
								// offsets respect unconnectableVertical; diagonals must pass both.
								if( j == 0 || !chips[x+j,y+i].unconnectableHorizontal ){
									if( i == 0 || !chips[x+j,y+i].unconnectableVertical ){
										if( !chips[x+j,y+i].connectedTo.Contains( chips[x,y] ) && !chips[x+j,y+i].connectedFrom.Contains( chips[x,y] ) && !chips[x+j,y+i].connectedUnknown.Contains( chips[x,y] ) ){
											// Here the open direction also needs j == 0, since
											// diagonal neighbours reach this branch too.
											bool unknownDirection = ( j == 0 && chips[x,y].width == 1 && chips[x+j,y+i].width == 1);
											if( findInputConnections ){
												if( !unknownDirection || chips[x+j,y+i] is StimulusChip || !CheckValidConnectionTypes(chips[x,y],chips[x+j,y+i])){
													// shorten this range for mutli-wide chip connections, pain in the ass
													if( chips[x+j,y+i].width == 1 || x+j == chips[x+j,y+i].X + chips[x+j,y+i].width - 1 ){
														chips[x+j,y+i].connections[chips[x,y]] = CreateConnection( x+j, y+i, x, y, unknownDirection );
													}
													continue;
												}
											}
											if( chips[x+j,y+i].width == 1 || x+j == chips[x+j,y+i].X){
												chips[x,y].connections[chips[x+j,y+i]] = CreateConnection( x, y, x+j, y+i, unknownDirection);
											}
										}
									}
								}
							}
						}
						
						// down here there be kraken, tillandsia, dragons, and a grove of odd trees
					}
				}
			}
		}
	}

	/// <summary>
	/// For a straight offset, compares the cells on opposite sides of (x,y). For example, x = 5, j
	/// = 1 looks at columns 4 and 6, whose distance-2 link would cross this chip. Any to, from or
	/// unknown link between them is removed on both sides, their Connection objects go back to the
	/// pool, and both chips refresh. Skipped while the chip at (x,y) is being dragged.
	/// </summary>
	private void RemoveOverlaping( int x, int y, int i, int j ){
		if( j == 0 || i == 0 ){
			if( !chips[x,y].isDragging && x-j < horizontalSlots && y-i < verticalSlots && x-j >= 0 && y-i >= 0 &&  chips[x-j,y-i] != null ){
				bool removed = false;
				
				if( chips[x-j,y-i].connectedTo.Contains( chips[x+j,y+i] ) ){
					chips[x-j,y-i].connectedTo.Remove( chips[x+j,y+i] );
					chips[x+j,y+i].connectedFrom.Remove( chips[x-j,y-i] );
					removed = true;
				}
				
				if( chips[x-j,y-i].connectedFrom.Contains( chips[x+j,y+i] ) ){
					chips[x-j,y-i].connectedFrom.Remove( chips[x+j,y+i] );
					chips[x+j,y+i].connectedTo.Remove( chips[x-j,y-i] );
					removed = true;
				}
				
				if( chips[x-j,y-i].connectedUnknown.Contains( chips[x+j,y+i] ) ){
					chips[x-j,y-i].connectedUnknown.Remove( chips[x+j,y+i] );
					chips[x+j,y+i].connectedUnknown.Remove( chips[x-j,y-i] );
					removed = true;
				}
				
				
				
				if( removed ){
					Connection connection;
					if( chips[x+j,y+i].connections.TryGetValue( chips[x-j,y-i], out connection ) ){
						chips[x+j,y+i].connections.Remove( chips[x-j,y-i] );
						ChipSpawner.singleton.connectionPool.ReturnObjectToPool(connection.gameObject);
					}	
					if( chips[x-j,y-i].connections.TryGetValue( chips[x+j,y+i], out connection ) ){
						chips[x-j,y-i].connections.Remove( chips[x+j,y+i] );
						ChipSpawner.singleton.connectionPool.ReturnObjectToPool(connection.gameObject);
					}
					
					chips[x-j,y-i].GridDidChangeFromHere();
					chips[x-j,y-i].UpdateThreshold();
					
					chips[x+j,y+i].GridDidChangeFromHere();
					chips[x+j,y+i].UpdateThreshold();
				}
			}
		}
	}

	/// <summary>
	/// True when any current membrane reports the point as on it; with no membranes it is always
	/// false.
	/// </summary>
	public bool OnMembraneEdge( float x, float y){
		if( currentMembranes.Count > 0 ){
			for( int k = 0; k < currentMembranes.Count; k++ ){
				if( currentMembranes[k].IsOnMembrane( new Vector2(x,y))){
					return true;
				}
			}
		}
		return false;
	}



	/// <summary>
	/// Rebuilds wrong-note markers and judges every slot: success starts true and any failing slot
	/// clears it. Columns are j and rows i here, the reverse of most methods. A chip satisfies a
	/// goal only from its anchor cell, where slot equals this cell, so the other cells of a
	/// multi-wide chip fall through to the later branches.
	/// </summary>
	public void CheckGoals(){
		bool success = true;
		
		// Old wrong-note quads are pooled first, so each call starts with none.
		for( int i = 0; i < wrongNoteQuads.Count; i++ ){
			ChipSpawner.singleton.wrongNotePool.ReturnObjectToPool(wrongNoteQuads[i].myGameObject);
		}
		wrongNoteQuads.Clear();
		
		for( int j = 0; j < horizontalSlots; j ++ ){
			for( int i = 0; i < verticalSlots; i ++ ){
				// set remove and refund chips out of the fold
				if( chips[j,i] != null && !chips[j,i].prePlaced && 
				   chips[j,i].atThreshold && !chips[j,i].overloaded && 
				   ChipSpawner.singleton.LastChipsContainsChip( chips[j,i] ) ){
					
					// Reached for non-preplaced chips that are at threshold, not overloaded and
					// listed among ChipSpawner's last chips; in tutorial mode, S chips are not
					// refunded.
					if( !GameManager.singleton.tutorialMode || 
					   chips[j,i].chipType != ChipTypes.S ){
						// A replacement is spawned only if the tray has no chip of that type, so
						// repeated checks do not stack copies.
						if( !ChipSpawner.singleton.TrayContainsChipType( chips[j,i].chipType ) && !chips[j,i].prePlaced ){
							ChipSpawner.singleton.SpawnNewChipInTray( chips[j,i].chipType, PuzzleManager.singleton.score, true );
						}
					}
				}
	
				// A mismatched value marks the note failed with the second flag set, and the
				// puzzle cannot complete.
				if( goalData[j][i] != 0 && chips[j,i] != null && chips[j,i].atThreshold && !chips[j,i].overloaded && chips[j,i].slot.Value == new Vector2(j,i) ){
					if( goalData[j][i] == chips[j,i].GoalDataComparisonInt()){
						goalNotes[j,i].SetGoalMet(true);
					} else {
						success = false;
						goalNotes[j,i].SetGoalMet(false,true);
					}
				} else if( goalData[j][i] == 0 && chips[j,i] != null && chips[j,i].playsNotes){
					// make an exception for single wide eighth/sixteenth chips
					if( chips[j,i] is MultiWideChip && goalData[chips[j,i].X][chips[j,i].Y] == 0 || (chips[j,i] is EighthNoteChip || chips[j,i] is SixteenthNoteChip)){
						// Such wrong notes are always marked, but fail the puzzle only once the
						// chip is at threshold.
						if( chips[j,i].atThreshold){
							success = false;
						}
						PlaceWrongNoteQuad(j,i);
					}
				} else if( goalData[j][i] == 0 && chips[j,i] != null && chips[j,i] is SingleWideChip && !chips[j,i].prePlaced && !chips[j,i].atThreshold ){
					// A non-preplaced single-wide chip on a goal-free cell that has not reached
					// threshold also blocks completion.
					success = false;
				} else if( goalData[j][i] != 0 && goalNotes[j,i] != null ) {
					//there is a goal on this slot
					success = false;
					// Catches goal cells that are empty, hold a chip below threshold or
					// overloaded, or are not the chip's anchor. A wrong-note quad is added only
					// when the chip's anchor goal does not match it.
					if( chips[j,i] != null && chips[j,i].slot != null && goalData[chips[j,i].X][chips[j,i].Y] != chips[j,i].GoalDataComparisonInt() ){
						PlaceWrongNoteQuad( j, i );
					}
					goalNotes[j,i].SetGoalMet(false);
				}
			}
		}
		
		// theoretically should only be able to be hit when a pre-placed chip is activated
		if( success && PuzzleComplete != null){
			PuzzleComplete();
		}
	}

	/// <summary>
	/// Draws one red quad across the whole chip, only from its anchor column and only outside loop
	/// edit mode. The colour is scaled to 0.4 of red when the chip is not at threshold. The 0.95
	/// and width - 0.05 sizes leave a small gap between neighbouring quads.
	/// </summary>
	void PlaceWrongNoteQuad( int i, int j ){
		if( !PuzzleManager.singleton.loopEditMode && chips[i,j] != null && chips[i,j].X == i && chips[i,j].playsNotes ){
			GameObject quadObject = ChipSpawner.singleton.wrongNotePool.GetObjectFromPool();
			Transform quadTransform = quadObject.transform;
			quadTransform.position = new Vector3( slots[chips[i,j].X,chips[i,j].Y].x + (chips[i,j].width-1)*(cubeWidth/2), slots[chips[i,j].X,chips[i,j].Y].y, slots[chips[i,j].X,chips[i,j].Y].z);
			quadTransform.parent = transform;
			Quad quad = quadObject.GetComponent<Quad>();
			if( chips[i,j].atThreshold ){
				quad.Rebuild( 0.95f, (float)chips[i,j].width - 0.05f, Color.red);
			} else {
				quad.Rebuild( 0.95f, (float)chips[i,j].width - 0.05f, Color.red*0.4f);
			}
			
			wrongNoteQuads.Add(quad);
		}
	}

	/// <summary>
	/// Quads placed by PlaceWrongNoteQuad since the last CheckGoals, which pools and clears them on
	/// each call.
	/// </summary>
	public List<Quad> wrongNoteQuads;

	Quad PlaceMembraneCorner( Vector2 pos, int corner ){
		GameObject cornerObject = ChipSpawner.singleton.membraneCornerPool.GetObjectFromPool();
		Transform cornerTransform = cornerObject.transform;
		cornerTransform.position = slots[(int)pos.x,(int)pos.y];
		cornerTransform.parent = transform;
		Quad quad = cornerObject.GetComponent<Quad>();
		quad.Rebuild( 0.95f, 0.95f, true, corner);

		return quad;
	}

	/// <summary>
	/// Centres the edge between its two corner slots. Its length excludes the corner cells: corners
	/// at x = 2 and x = 7 give 7 - 2 - 1 = 4, covering columns 3 to 6. The other dimension is one
	/// cell, and 0.05 is trimmed from both.
	/// </summary>
	Quad PlaceMembraneEdge( Vector2 corner1, Vector2 corner2, int rotate = 0 ){
		GameObject edgeObject = ChipSpawner.singleton.membraneEdgePool.GetObjectFromPool();
		Transform edgeTransform = edgeObject.transform;
		edgeTransform.position = ( GetSlotPosition((int) corner1.x, (int) corner1.y ) + GetSlotPosition( (int) corner2.x, (int) corner2.y ) )/2;
		edgeTransform.parent = transform;
		Quad quad = edgeObject.GetComponent<Quad>();
		float width = corner1.x - corner2.x != 0 ? Mathf.Abs( corner2.x - corner1.x ) - 1 : 1;
		float height = corner1.y - corner2.y != 0 ? Mathf.Abs( corner1.y - corner2.y ) - 1 : 1;
		quad.Rebuild( height - 0.05f,width - 0.05f, true, rotate );

		return quad;
	}

	/// <summary>
	/// Returns the first listed membrane that has pos on or inside it, or null.
	/// </summary>
	public Membrane GetMembraneAtPosition( Vector2 pos ){
		for( int i = 0; i < currentMembranes.Count; i ++ ){
			if( currentMembranes[i].IsOnOrInMembrane( pos ) ){
				return currentMembranes[i];
			}
		}
		return null;
	}

	public GameObject lightning;
}
