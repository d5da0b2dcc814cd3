/*
 * Models a chip on the puzzle grid that adds up signal from the chips feeding it, compares the sum
 * with its threshold goal and reacts to the result. When it is powered it writes its note into the
 * sequencer and follows beat events; while it is overloaded or under its goal it counts timer
 * loops, shakes, then explodes. UpdateThreshold spreads state along the connectedFrom and
 * connectedTo lists, and the shared wasChecked flag makes senders settle before their receivers.
 * Dragging or exploding calls RemoveFromGrid, which tears down links and re-evaluates the
 * neighbours. Reset clears all state and event subscriptions whenever the pooled object is
 * disabled.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using DG.Tweening;
using Utils;

/// <summary>
/// Awake fetches this Rigidbody and makes it kinematic with no gravity, so the attribute keeps that
/// GetComponent call from returning null.
/// </summary>
[RequireComponent(typeof(Rigidbody))]
public class Chip : ObjectInputManager {
	public ChipTypes chipType;
	public GameObject chipModel;
	public GameObject decalPlane;
	public Modifiers modifiers;
	public GameObject chipExplosionAnimationModel;
	public GameObject neuronModel;

	/// <summary>
	/// Set together with Draggable = false when the chip is preplaced, the puzzle completes, the
	/// chip explodes or loop edit mode is active; touchBegin starts no drag while it is true.
	/// </summary>
	protected bool unMovable = false;
	protected bool dragging = false;
	/// <summary>
	/// Grid cell of the chip's first column; the chip covers width columns to the right of it. Null
	/// while the chip is off the grid, and X and Y then return -1.
	/// </summary>
	public Vector2? slot = null;
	/// <summary>
	/// Resting world position recorded by TransformTo; Shake offsets the chip from it and StopShake
	/// snaps back to it.
	/// </summary>
	private Vector3 gridPosition;
	protected bool _isConnected = false;
	protected bool _atThreshold = false;
	protected int _currentThresholdValue = 0;
	protected bool _prePlaced = false;
	private int _octaveModifier = 0;
	private int _stepModifier = 0;

	private bool shaking = false;
	/// <summary>
	/// Timer loops counted by OnLoop while the chip is unstable: shaking starts on loop 1 and the
	/// explosion comes on loop 2.
	/// </summary>
	protected int loopCount = 0;
	
	public SpriteRenderer[] thresholdIndicators;
	
	public int val;
	/// <summary>
	/// Number of grid columns the chip covers; PlayNote, IsOnGridPosition and RemoveFromGrid all
	/// use X to X + width - 1.
	/// </summary>
	public int width = 0;
	/// <summary>
	/// True once this chip has been evaluated in the current propagation pass. UpdateThreshold
	/// counts only checked senders, and GridDidChangeFromHere clears the flag downstream.
	/// </summary>
	public bool wasChecked = false;

	public Grid grid = null;
	/// <summary>
	/// Outgoing links (this chip feeds them), incoming links (they feed this chip), and links with
	/// no direction yet, which ConnectToUnknownChip later turns into outgoing ones.
	/// </summary>
	public List<Chip> connectedTo = new List<Chip>();
	public List<Chip> connectedFrom = new List<Chip>();
	public List<Chip> connectedUnknown = new List<Chip>();
	/// <summary>
	/// Visual Connection per linked chip. A link becomes directed when ConnectToUnknownChip moves
	/// the entry into the sender's dictionary, and DestroyConnections returns each object to the
	/// connection pool.
	/// </summary>
	public ConnectionDictionary connections = new ConnectionDictionary();
	public GameObject[] contactPoints;

	private GameObject myGameObject;

	public bool unconnectable = false;
	public bool unconnectableHorizontal = false;
	public bool unconnectableVertical = false;
	public Membrane membrane;
	public bool isDragging { get { return dragging; } }

	public bool playsNotes {
		get { return _playsNotes; }
	}

	protected bool _playsNotes = true;

	/// <summary>
	/// Anchor transforms; Awake sets any that were left unassigned to the chip's own transform.
	/// </summary>
	public Transform N;
	public Transform NE;
	public Transform E;
	public Transform SE;
	public Transform S;
	public Transform SW;
	public Transform W;
	public Transform NW;
	public Transform NR;
	public Transform SR;
	
	public Transform thisTransform;
	public Collider thisCollider;

	//for checking when the threshold in the chip switches to or from overload
	bool overloadedBefore = false;
	bool underThresholdBefore = false;
	/// <summary>
	/// Set on the first beat 0 after the chip is placed; PlayNote bounces and animates only after
	/// that.
	/// </summary>
	bool loopedOnce = false;

	public int X { get { return slot.HasValue ? (int)slot.Value.x : -1; } }
	public int Y { get { return slot.HasValue ? (int)slot.Value.y : -1; } }
	public virtual bool isConnected { get { return _isConnected; } set { _isConnected = value; } }
	public bool atThreshold { get { return _atThreshold; } }
	/// <summary>
	/// Overload begins at a sum of 5, whatever the goal.
	/// </summary>
	public bool overloaded { get { return _currentThresholdValue >= overloadThreshold; } }
	public bool underThreshold { get { return currentThresholdValue < _thresholdGoal; } }

	private int overloadThreshold { get { return 5; } }
	private Tweener tweener = null;

	public int currentThresholdValue { get { return _currentThresholdValue; } set { _currentThresholdValue = value; } }

	public bool prePlaced {
		get { return _prePlaced; }
		// A single assignment sets _prePlaced and unMovable, then Draggable to the opposite:
		// prePlaced = true gives unMovable true and Draggable false.
		set { Draggable = !(_prePlaced = unMovable = value); }
	}

	public int octaveModifier {
		get { return _octaveModifier; }
	}

	public int stepModifier {
		get { return _stepModifier; }
	}
	
	public static Color inactiveGreen;
	public static Color activeGreen;
	
	public static Color inactiveRed;
	public static Color activeRed;

	public static Color inactiveYellow;

	public Transform chipTopShapeParent;

	private GameObject currentChipTop;
	private ChipTop currentChipTopComponent;

	public int thresholdGoal {
		get { return _thresholdGoal; }
	}
	
	public virtual int thresholdToSend {
		get { return _thresholdToSend; }
	}

	protected int _thresholdGoal = 1;
	protected int _thresholdToSend = 1;

	/// <summary>
	/// These read slot.Value, so they need the chip to be on the grid; on a null slot,
	/// Nullable.Value throws InvalidOperationException.
	/// </summary>
	public bool InOrOnMembrane { get { return membrane.IsOnOrInMembrane(slot.Value); } }
	public bool OnMembrane { get { return membrane.IsOnMembrane(slot.Value); } }
	public bool OnMembraneCorner { get { return membrane.IsOnCorner(slot.Value); } }

	protected SignalShapes _signalTypeRequired;
	protected SignalShapes _signalTypeSent;

	/// <summary>
	/// The setter updates the graphic before it stores the value, so the graphic method still gets
	/// the old shape to return to its pool.
	/// </summary>
	public SignalShapes signalTypeRequired {
		set { ChangeSignalTypeRequiredGraphic(_signalTypeRequired, value); _signalTypeRequired = value; }
	}
	
	/// <summary>
	/// The base version ignores the other chip; overrides can answer per neighbour.
	/// </summary>
	public virtual SignalShapes GetSignalTypeRequiredBy (Chip chip){
		return _signalTypeRequired;
	}
	
	public SignalShapes signalTypeSent {
		set { ChangeSignalTypeSentGraphic(_signalTypeSent, value); _signalTypeSent = value; }
	}
	
	public virtual SignalShapes GetSignalTypeSentTo (Chip chip){
		return _signalTypeSent;
	}

	protected float quadOffset = 0.25f;
	/// <summary>
	/// TransformTo and _TransformTo put the chip at the grid's z minus this amount.
	/// </summary>
	protected float zOffset = 0.0103f;

	void Awake() {
		thisTransform = transform;
		thisCollider = GetComponent<Collider>();
		myGameObject = gameObject;

		// Cached once here; UpdateThreshold, RemoveFromGrid and TurnIntoNeuron use it for goal
		// notes and the chip array.
		grid = Grid.singleton;

		Rigidbody rb = GetComponent<Rigidbody>();
		rb.useGravity = false;
		rb.isKinematic = true;
		
		// Chips that play no notes leave their modifier display alone.
		if(modifiers != null && playsNotes) {
			modifiers.SetOctaveModifier(0);
			modifiers.SetStepModifier(0);
		}
		
		if(N == null) {
			N = transform;
		}
		if(NE == null) {
			NE = transform;
		}
		if(NW == null) {
			NW = transform;
		}
		if(E == null) {
			E = transform;
		}
		if(W == null) {
			W = transform;
		}
		if(S == null) {
			S = transform;
		}
		if(SE == null) {
			SE = transform;
		}
		if(SW == null) {
			SW = transform;
		}
		if(NR == null) {
			NR = transform;
		}
		if(SR == null) {
			SR = transform;
		}
		
		// These static colors are assigned again in every chip's Awake, always with the same
		// values.
		inactiveGreen = new Color(0,0.4f,0,1);
		activeGreen = new Color(0,0.8f,0,1);
		inactiveRed = new Color(0.4f,0,0,1);
		activeRed = new Color(0.8f,0,0,1);
		inactiveYellow = Color.yellow * 0.6f;
		// Color times a float also scales alpha, so alpha is set back to 1 after the 0.6 multiply.
		inactiveYellow = new Color(inactiveYellow.r,inactiveYellow.g,inactiveYellow.b,1);

		InitOverlays();
	}

	/// <summary>
	/// Each model is turned on and off once so that Unity runs its first activation now, and the
	/// model then stays hidden until it is needed.
	/// </summary>
	private void Start() {
		if(neuronModel != null) {
			neuronModel.SetActive(true);
			neuronModel.SetActive(false);
		}

		if(chipExplosionAnimationModel != null) {
			chipExplosionAnimationModel.SetActive(true);
			chipExplosionAnimationModel.SetActive(false);
		}
	}

	/// <summary>
	/// Returns the chip to a fresh pooled state. It unsubscribes from the loop, beat and
	/// puzzle-complete events so that a chip sitting in the pool never reacts to them.
	/// </summary>
	public void Reset() {
		slot = null;
		_isConnected = false;
		_atThreshold = false;
		
		Draggable = true;
		unMovable = false;

		overloadedBefore = false;
		underThresholdBefore = false;
		loopedOnce = false;
		
		_currentThresholdValue = 0;

		_octaveModifier = 0;
		_stepModifier = 0;

		if(modifiers != null && playsNotes) {
			modifiers.SetOctaveModifier(_octaveModifier);
			modifiers.SetStepModifier(_stepModifier);
		}

		connectedTo.Clear();
		connectedFrom.Clear();
		connectedUnknown.Clear();
		connections.Clear();

		loopCount = 0;

		// Unsubscribing a handler that was never added does nothing, so these lines hold whatever
		// the chip's earlier state was.
		UnitySynthTest.TimerLooped -= OnLoop;
		Grid.PuzzleComplete -= PuzzleComplete;
		TimerBar.OnBeat -= PlayNote;

		if(chipModel != null) {
			chipModel.SetActive(true);
		}
		
		if(decalPlane != null) {
			decalPlane.SetActive(true);
			decalPlane.transform.localScale = Vector3.one;
		}

		if(neuronModel != null) {
			neuronModel.SetActive(false);
		}

		if(chipExplosionAnimationModel != null) {
			chipExplosionAnimationModel.SetActive(false);
		}

		// TurnIntoNeuron tweens the indicators and decal to zero scale, so they are restored here
		// for reuse.
		for(int i = 0; i < thresholdIndicators.Length; i++) {
			thresholdIndicators[i].transform.localScale = Vector3.one;
		}
	}

	public bool IsOnGridPosition(Vector2 position) {
		// True on row Y for columns X through X + width - 1: with X = 3, width = 4 and Y = 2,
		// (5,2) is true and (7,2) is false.
		return ((position.x >= X) && (position.x < X + width) && (position.y == Y)) ? true : false;
	}

	/// <summary>
	/// Subscribed only through FindConnections with __preplaced set, and it unsubscribes itself on
	/// the first call. A chip held in a drag goes back to the pool, an unpowered chip that was not
	/// preplaced explodes, and every other chip becomes a neuron after a delay.
	/// </summary>
	protected void PuzzleComplete() {
		Grid.PuzzleComplete -= PuzzleComplete;
		unMovable = true;
		Draggable = false;
		
		if(dragging) {
			// Input is stopped so the chip being dragged is not dropped back onto the finished
			// grid.
			InputScript.StopInput = true;
			ReturnToPool();
			RemoveFromGrid();
		}else if(!atThreshold && !prePlaced) {
			Explode();	
		}else{
			StartCoroutine(WaitAndTurnIntoNeuron());
		}
	}

	private IEnumerator WaitAndTurnIntoNeuron(){
		yield return wait;
		TurnIntoNeuron();
	}


	/// <summary>
	/// One WaitForSeconds of one second, reused by every WaitAndTurnIntoNeuron call.
	/// </summary>
	WaitForSeconds wait = new WaitForSeconds(1f);

	protected void OnDisable() {
		// Reset calls into other singletons; the check skips it while the application is quitting.
		if(!GlobalUtils.singleton.applicationQuitting) {
			Reset();
		}
	}

	/// <summary>
	/// Called from UpdateThreshold once this chip is powered. Each undirected link whose types are
	/// valid and whose other chip is still unpowered becomes an outgoing link from this chip: both
	/// lists are updated on both sides, any reverse entries are removed, and the Connection object
	/// moves to this chip's dictionary.
	/// </summary>
	public void ConnectToUnknownChip() {
		for(int i = 0; i < connectedUnknown.Count; i++) {
			Chip con = connectedUnknown[i];
			
			if(Grid.singleton.CheckValidConnectionTypes(this, con) && !con.atThreshold && !connectedTo.Contains(con) && !con.connectedFrom.Contains(this)) {
				Utils.GlobalUtils.DebugLog("FLIP: " + chipType + "@(" + X + "," + Y + ") TO: " + con.chipType + "@(" + con.X + "," + con.Y + ")", gameObject);

				connectedTo.Add(con);
				con.connectedFrom.Add(this);
				
				connectedFrom.Remove(con);
				con.connectedTo.Remove(this);

				if(!connections.ContainsKey(con)) {
					connections.Add(con, con.connections[this]);
					con.connections.Remove(this);
				}
				
				// Re-points the visual so that it runs from this chip as the sender.
				connections[con].UpdateConnection(this);

				// A chip being dragged has no place in the grid's state, so propagation waits
				// until the drop.
				if(!dragging && !con.dragging)
					GridDidChangeFromHere();
			}
		}
	}

	/// <summary>
	/// Clears wasChecked on this chip and, through recursion, on every chip downstream that is not
	/// being dragged, so the next UpdateThreshold pass evaluates them all again.
	/// </summary>
	public void GridDidChangeFromHere() {
		if(dragging) {
			return;
		}

		//calculate local grid change
		wasChecked = false;
		for(int i = 0; i < connectedTo.Count; i++) {
			Chip con = connectedTo[i];
			if(con.dragging) {
				continue;
			}

			//the state hasn't updated yet but it's about to
			con.wasChecked = false;
			con.GridDidChangeFromHere();
		}
	}

	public void GetPreviousState() {
		overloadedBefore = overloaded;
		underThresholdBefore = underThreshold;
	}

	/// <summary>
	/// Recomputes the incoming sum, handles the rise to threshold or the fall from it, then spreads
	/// the result downstream. If a sender has not been checked yet, that sender is evaluated first
	/// and this call returns. The sender's own pass calls back here through its connectedTo loop.
	/// For a link A to B with A unchecked: B calls A, A marks itself checked, and A calls B again,
	/// which now counts A.
	/// </summary>
	public virtual void UpdateThreshold() {
		if(dragging) {
			return;
		}

		// Keeps the old overloaded and under flags so the shake handling below can spot a change
		// of state.
		GetPreviousState();
		_currentThresholdValue = 0;
		_isConnected = false;

		for(int i = 0; i < connectedFrom.Count; i++) {
			Chip fc = connectedFrom[i];

			if(fc.wasChecked) {				
				// Signal counts only when the sender is powered and its shape is one the grid links
				// to what this chip requires (Sqiamond takes Square and Diamond); others add nothing.
				if(fc._atThreshold && grid.CheckValidConnectionTypes(fc, this)) {
					_currentThresholdValue += fc.thresholdToSend;
				}

				// Redraws the incoming connection from the sender's side now that both ends are
				// known.
				if(fc.connections.ContainsKey(this)) {
					fc.connections[this].UpdateConnection(fc);
				}
			}else{
				fc.UpdateThreshold();
				return;
			}
		}

		// The indicators are recolored before any state change, using the fresh sum.
		ChangeThresholdColors();

		// Rising edge: with goal 2 and two powered senders that send 1 each, the sum is 2 and the
		// chip becomes powered.
		if(!_atThreshold && currentThresholdValue >= _thresholdGoal) {
			_atThreshold = true;
			loopCount = 0;
			
			ShowNotConnectedOverlays(false);

			// Removing the handler before adding it keeps a single PlayNote subscription if this
			// branch runs more than once.
			TimerBar.OnBeat -= PlayNote;
			TimerBar.OnBeat += PlayNote;

			if(playsNotes) {
				// Writes val into the sequence cell at column X, row Y on the puzzle's channel,
				// with the octave and step modifiers from the puzzle data when it has them and 0
				// otherwise.
				UnitySynthTest.singleton.sequencedMidiFile.setSequenceData(GameManager.singleton.puzzleBD.channel, X, Y, val, 
				                                                           GameManager.singleton.puzzleBD.data.HasOctaveModifiers ? GameManager.singleton.puzzleBD.data.GetOctaveModifier(X, Y) : 0, 
				                                                           GameManager.singleton.puzzleBD.data.HasStepModifiers ? GameManager.singleton.puzzleBD.data.GetStepModifier(X, Y) : 0);
				if(decalPlane != null && grid.goalNotes[X,Y] != null && modifiers != null && playsNotes) {
					modifiers.SetOctaveModifier(grid.goalNotes[X,Y].octaveModifier);
					modifiers.SetStepModifier(grid.goalNotes[X,Y].stepModifier);
				}
				// Marks whichever level data set is active as changed: the editor's level in
				// create mode, the puzzle's data in every other mode.
				if(GameManager.singleton.currentGameMode == GameModes.create) {
					LoopEditorManager.singleton.loadedLevel.data.levelDataChanged = true;
				}else{
					GameManager.singleton.puzzleBD.data.levelDataChanged = true;
				}
			}
		}else if((_atThreshold && underThreshold) || (underThreshold && currentThresholdValue > 0)) {
			_atThreshold = false;

			AddNotConnectedOverlays();

			TimerBar.OnBeat -= PlayNote;

			StopPlayingNote();
		}

		// Set before the downstream loop so that receivers treat this chip as settled when they
		// sum their inputs.
		wasChecked = true;
		
		if(_atThreshold) {
			UnitySynthTest.TimerLooped -= OnLoop;
			
			ConnectToUnknownChip();
			
			// A powered chip stops shaking unless it is overloaded. It also stops when it has just
			// gone from under its goal to overloaded, so that the countdown starts again for the
			// new condition instead of carrying on.
			if((!overloaded || (underThresholdBefore && overloaded))) {
				StopShake();
			}
		}else if(_prePlaced || overloadedBefore) {
			StopShake();
		}

		// Without a shake in progress the countdown always restarts from zero.
		if(!shaking) {
			loopCount = 0;
		}
		
		// Only unstable chips listen for timer loops. Removing the handler first keeps a single
		// subscription.
		if(overloaded || underThreshold) {
			UnitySynthTest.TimerLooped -= OnLoop;
			UnitySynthTest.TimerLooped += OnLoop;
		}
		
		// Continues the pass to receivers that have not been checked yet.
		for(int i = 0; i < connectedTo.Count; i++) {
			Chip ct = connectedTo[i];
			if(!ct.wasChecked) {
				ct.UpdateThreshold();
			}
		}
	}

	/// <summary>
	/// Writes 0 as the note value into this chip's cell; nothing is written while the chip has no
	/// slot.
	/// </summary>
	private void StopPlayingNote() {
		if(playsNotes) {
			if(slot.HasValue) {
				UnitySynthTest.singleton.sequencedMidiFile.setSequenceData(GameManager.singleton.puzzleBD.channel, (int)slot.Value.x, (int)slot.Value.y, 0, 
				                                                           GameManager.singleton.puzzleBD.data.HasOctaveModifiers ? GameManager.singleton.puzzleBD.data.GetOctaveModifier(X, Y) : 0, 
				                                                           GameManager.singleton.puzzleBD.data.HasStepModifiers ? GameManager.singleton.puzzleBD.data.GetStepModifier(X, Y) : 0);
				if(GameManager.singleton.currentGameMode == GameModes.create) {
					LoopEditorManager.singleton.loadedLevel.data.levelDataChanged = true;
				}else{
					GameManager.singleton.puzzleBD.data.levelDataChanged = true;
				}
			}
		}
	}

	/// <summary>
	/// Called on every beat. Beat 0 marks the first loop and resets the outgoing visuals of chips
	/// that reach column 15. After that, a powered chip bounces on its first column and animates
	/// its outgoing connections on its last. On the next two beats it updates connections to
	/// receivers starting there. For X = 4 and width 2: beat 4 bounces for 0.2 seconds, beat 5
	/// animates, beat 6 updates links to chips at X 5 or 6, and beat 7 updates links to chips at X
	/// 7.
	/// </summary>
	public void PlayNote(int beat) {
		if(beat == 0) {
			loopedOnce = true;
			if(X == 15 || (X + (width-1)) == 15) {
				for(int i = 0; i < connectedTo.Count; i++) {
					Chip ct = connectedTo[i];
					if(connections.ContainsKey(ct)) {
						connections[ct].UpdateConnection(this, false);
					}
				}
			}
		}
		
		if(_atThreshold && loopedOnce) {
			if(beat == X || beat == (X + (width-1))) {
				// With width 1 the first and last columns are the same, so one beat both animates
				// and bounces.
				if(beat == (X + (width-1))) {
					for(int i = 0; i < connectedTo.Count; i++) {
						Chip ct = connectedTo[i];
						if(connections.ContainsKey(ct)) {
							connections[ct].AnimateConnection(this);
						}
					}
				}
				
				if(beat == X) {
					TweenBounce(0.1f * width);
				}
				
				return;
			}
		}
		
		if(beat == ((X + (width-1)) + 1)) {
			for(int i = 0; i < connectedTo.Count; i++) {
				Chip ct = connectedTo[i];
				if(connections.ContainsKey(ct) && (ct.X == (X+(width-1)) || ct.X == ((X+(width-1))+1)) ) {
					connections[ct].UpdateConnection(this, true);
				}
			}
		}else if(beat == ((X + (width-1)) + 2)) {
			for(int i = 0; i < connectedTo.Count; i++) {
				Chip ct = connectedTo[i];
				if(connections.ContainsKey(ct) && ct.X == ((X+(width-1))+2)) {
					connections[ct].UpdateConnection(this, true);
				}
			}
		}
	}

	/// <summary>
	/// The tween is built once with auto-kill off, so later bounces call Restart on it. Each bounce
	/// moves 0.2 along z and back as a two-loop yoyo, and every leg lasts length seconds.
	/// </summary>
	public void TweenBounce(float length) {
		if(tweener == null) {
			tweener = thisTransform.DOMoveZ(thisTransform.position.z - 0.2f, length, false).SetLoops(2, LoopType.Yoyo).SetAutoKill(false);
			
		}else{
			tweener.Restart();
		}
	}

	/// <summary>
	/// Overloaded chips show all indicators red. Otherwise, for goal 2 and a sum of 3 on four
	/// indicators: 0 and 1 are active green, 2 is yellow as surplus, and 3 is inactive red. With a
	/// sum of 1, indicator 0 is active green, 1 is inactive green, and 2 and 3 are inactive red.
	/// </summary>
	protected void ChangeThresholdColors() {
		for(int i = 0; i < thresholdIndicators.Length; i++) {
			if(overloaded) {
				thresholdIndicators[i].color = activeRed;
			}else{
				if((i >= _thresholdGoal) && (i < currentThresholdValue)) {
					thresholdIndicators[i].color = Color.yellow;
				}else if(i < _thresholdGoal && i < currentThresholdValue) {
					thresholdIndicators[i].color = activeGreen;
				}else if(i < _thresholdGoal && i >= currentThresholdValue) {
					thresholdIndicators[i].color = inactiveGreen;
				}else{
					thresholdIndicators[i].color = inactiveRed;
				}
			}
		}
	}

	/// <summary>
	/// If no sender is powered yet, the chip starts listening for timer loops so an unpowered
	/// placement counts down. Preplaced chips also subscribe to puzzle completion.
	/// </summary>
	public virtual void FindConnections(bool __preplaced = false) {
		bool gotPower = false;
		for(int i = 0; i < connectedFrom.Count; i++) {
			Chip cf = connectedFrom[i];
			if(cf.atThreshold) {
				gotPower = true;
				break;
			}
		}

		if(!gotPower) {
			UnitySynthTest.TimerLooped -= OnLoop;
			UnitySynthTest.TimerLooped += OnLoop;
		}

		if(__preplaced) {
			Grid.PuzzleComplete += PuzzleComplete;
		}
	}

	/// <summary>
	/// Does nothing once the explosion is showing or if the chip is not powered. Otherwise it swaps
	/// the chip for the neuron model, shrinks the decal and indicators over one second, morphs the
	/// top shape, tells the goal note, and converts every connection. currentChipTopComponent must
	/// already have been set by ChangeSignalTypeSentGraphic.
	/// </summary>
	private void TurnIntoNeuron() {
		if(chipExplosionAnimationModel != null && chipExplosionAnimationModel.activeSelf) {
			return;
		}

		if(!atThreshold) {
			return;
		}

		if(neuronModel != null && !neuronModel.activeSelf) {
			chipModel.SetActive(false);
			neuronModel.SetActive(true);
			decalPlane.transform.DOScale(Vector3.zero, 1f);
			for(int i = 0; i < thresholdIndicators.Length; i++) {
				thresholdIndicators[i].transform.DOScale(Vector3.zero, 1f);
			}
			currentChipTopComponent.Morph();
		}
		
		if(playsNotes && X != -1 && Y != -1) {
			GoalNote gn;
			if((gn = grid.goalNotes[X,Y]) != null) {
				gn.ChipTurnedIntoNeuron();
				if(modifiers != null) {
					modifiers.HideAll();
				}
			}
		}

		// The neuron stays locked in place, the same as an exploded chip.
		unMovable = true;
		Draggable = false;

		if(neuronModel != null) {
			foreach(Chip c in connections.Keys) {
				connections[c].TurnIntoNeuron();
			}
		}
	}

	/// <summary>
	/// Runs once per timer loop while subscribed. An overloaded chip, unless it is of type S,
	/// starts shaking on loop 1 and explodes on loop 2. An unpowered chip that is not preplaced
	/// follows the same two-step countdown. Powered chips on a finished puzzle are ignored.
	/// </summary>
	private void OnLoop() {
		if(PuzzleManager.singleton.complete && atThreshold) {
			return;
		}
		
		loopCount++;

		if(overloaded) {

			if(chipType == ChipTypes.S) {
				return;
			}

			// In loop edit mode shaking never starts for overload, and since the explosion needs
			// shaking, overloaded chips do not explode there.
			if(!shaking && loopCount == 1 && !PuzzleManager.singleton.loopEditMode) {
				InvokeRepeating("Shake", 0, 0.05f);
				shaking = true;
			}

			if(shaking && loopCount == 2) {
				Utils.GlobalUtils.DebugLog("chip overloaded");
				Explode();
				if(prePlaced) {
					AchievementManager.CompleteAchievement("thatsOneWayToDoIt");
				}
			}
		}else if(!atThreshold) {
			if(prePlaced) {
				return;
			}
			
			if(!shaking && loopCount == 1) {
				InvokeRepeating("Shake", 0, 0.05f);
				shaking = true;
			}
			
			if(shaking && (loopCount == 2)) {
				Utils.GlobalUtils.DebugLog("chip dies of understimulation, pruned");
				Explode();
			}
		}
	}

	/// <summary>
	/// Hides the chip's visuals and locks it. It plays the explosion when the chip has an explosion
	/// model and is not a neuron, and otherwise returns the chip to the pool. RemoveFromGrid runs
	/// in both cases. The tutorial checks run before RemoveFromGrid zeroes the sum, so overloaded
	/// and atThreshold still show why the chip exploded.
	/// </summary>
	public void Explode() {
		chipModel.SetActive(false);
		decalPlane.SetActive(false);

		for(int i = 0; i < thresholdIndicators.Length; i++) {
			thresholdIndicators[i].gameObject.SetActive(false);
		}

		unMovable = true;
		Draggable = false;

		if(chipExplosionAnimationModel != null && (neuronModel == null || !neuronModel.activeSelf)) {
			if(ChipSpawner.singleton.LastChipsContainsChip(this)) {
				ChipSpawner.singleton.lastChipOfType.Remove(chipType);
			}

			chipExplosionAnimationModel.SetActive(true);

			currentChipTopComponent.Explode();

			SFXManager.singleton.PlaySFX(SFXManager.SFX.ChipExplosion);

			PuzzleManager.singleton.ChipExplodes();

			if(!PuzzleManager.singleton.complete) {
				// A chip that was not preplaced gets a replacement in the tray if the tray has
				// none of its type.
				if(!ChipSpawner.singleton.TrayContainsChipType(chipType) && !prePlaced) {
					ChipSpawner.singleton.SpawnNewChipInTray(chipType, PuzzleManager.singleton.score, false);
				}

				// Each tutorial window is shown at most once, because its seen flag is stored in
				// the campaign data.
				if(GameManager.singleton.tutorialMode) {
					if(overloaded && !(GameManager.singleton.campaignGameData as CampaignGameData).seenTutorialChipOverStimulated) {
						PuzzleManager.singleton.tutorialWindow.myGameObject.SetActive(true);
						(PuzzleManager.singleton.tutorialWindow as TutorialWindowCampaign).ShowOverStimulatedTutorial();
						(GameManager.singleton.campaignGameData as CampaignGameData).seenTutorialChipOverStimulated = true;
					}

					if(!atThreshold && !(GameManager.singleton.campaignGameData as CampaignGameData).seenTutorialChipUnderStimulated) {
						PuzzleManager.singleton.tutorialWindow.myGameObject.SetActive(true);
						(PuzzleManager.singleton.tutorialWindow as TutorialWindowCampaign).ShowUnderStimulatedTutorial();
						(GameManager.singleton.campaignGameData as CampaignGameData).seenTutorialChipUnderStimulated = true;
					}
				}
			}
		}else{
			ReturnToPool();
		}
		
		RemoveFromGrid();
	}

	public void ReturnToPool() {
		ChipSpawner.singleton.ReturnChipToItsPool(this);
	}

	/// <summary>
	/// The shake size is the playback fraction of the channel's clip, timeSamples / samples.
	/// Halfway through, amount is 0.5 and each axis moves by -0.025, 0 or 0.025.
	/// </summary>
	public void Shake() {
		Shake((float)UnitySynthTest.singleton.GetAudioSource(GameManager.singleton.puzzleBD.channel).timeSamples / (float)UnitySynthTest.singleton.GetAudioSource(GameManager.singleton.puzzleBD.channel).clip.samples);
	}

	/// <summary>
	/// Called every 0.05 seconds by InvokeRepeating. Only a chip on the grid snaps back to
	/// gridPosition.
	/// </summary>
	public void StopShake() {
		if(shaking) {
			CancelInvoke("Shake");
			
			if(slot.HasValue) {
				transform.position = gridPosition;
			}
			
			shaking = false;
			loopCount = 0;
		}
	}

	/// <summary>
	/// Hook for subclasses, called from RemoveFromGrid after the links are destroyed.
	/// </summary>
	protected virtual void AddOverlappingConnections(){}
	
	/// <summary>
	/// Silences the note while slot is still set and shows the goal note again. It clears every
	/// grid column the chip covered, destroys all links, which re-evaluates the neighbours, and
	/// returns the overlays. Slot itself is left unchanged here.
	/// </summary>
	public void RemoveFromGrid() {
		TimerBar.OnBeat -= PlayNote;
		
		StopPlayingNote();
		
		if(slot.HasValue) {
			GoalNote gn;
			if((gn = grid.goalNotes[(int)slot.Value.x,(int)slot.Value.y]) != null) {
				gn.spriteRenderer.enabled = true;
			}
		}
		
		for(int i = 0; i < width; i++) {
			if(X != -1 && Y != -1) {
				grid.chips[X+i,Y] = null;
			}
			
			// List.Remove returns false when the item is absent, so the calls after the first
			// change nothing.
			grid.chipList.Remove(this);
		}

		DestroyConnections();
		ReturnOverlays();
		
		_atThreshold = false;
		_currentThresholdValue = 0;
		
		AddOverlappingConnections();

		grid.RemoveChip();
		
		StopShake();
		tweener.Rewind();
		
		if(decalPlane != null && modifiers != null && playsNotes) {
			modifiers.SetOctaveModifier(0);
			modifiers.SetStepModifier(0);
		}
	}

	/// <summary>
	/// The incoming side removes this chip from each sender and returns the Connection objects the
	/// senders hold. The outgoing side returns this chip's own Connection objects and removes this
	/// chip from each receiver. Undirected links are cleared on both sides. Only receivers and
	/// undirected partners are re-evaluated, because senders lose an output, not an input.
	/// </summary>
	public void DestroyConnections() {
		for(int i = 0; i < connectedFrom.Count; i++) {
			Chip cf = connectedFrom[i];
			
			cf.connectedTo.Remove(this);
			
			if(cf.connections.ContainsKey(this)) {
				ChipSpawner.singleton.connectionPool.ReturnObjectToPool(cf.connections[this].gameObject);
				cf.connections.Remove(this);
			}
		}

		connectedFrom.Clear();
		grid.GridDidChange();

		List<Chip> connectionsRipped = new List<Chip>();
		for(int i = 0; i < connectedTo.Count; i++) {
			Chip ct = connectedTo[i];
			connectionsRipped.Add(ct);
			
			if(connections.ContainsKey(ct)) {
				ChipSpawner.singleton.connectionPool.ReturnObjectToPool(connections[ct].gameObject);
			}
			
			ct.connectedFrom.Remove(this);
		}

		for(int i = 0; i < connectedUnknown.Count; i++) {
			Chip cu = connectedUnknown[i];
			
			// A chip that is in both connectedTo and connectedUnknown already had its connection
			// returned in the loop above, so it is skipped here.
			if(connections.ContainsKey(cu) && !connectedTo.Contains(cu)) {
				ChipSpawner.singleton.connectionPool.ReturnObjectToPool(connections[cu].gameObject);
			}
			
			if(cu.connections.ContainsKey(this)) {
				ChipSpawner.singleton.connectionPool.ReturnObjectToPool(cu.connections[this].gameObject);
				cu.connections.Remove(this);
			}
			
			cu.connectedUnknown.Remove(this);
			connectionsRipped.Add(cu);
		}

		connectedUnknown.Clear();
		connections.Clear();
		connectedTo.Clear();

		for(int i = 0; i < connectionsRipped.Count; i++) {
			connectionsRipped[i].UpdateThreshold();
		}

		UnitySynthTest.TimerLooped -= OnLoop;
		loopCount = 0;
	}

	/// <summary>
	/// Preplaced chips snap to the position at once. Other chips glide there in a coroutine, which
	/// Unity can start only on an active object. Both paths record gridPosition.
	/// </summary>
	public void TransformTo(Vector3 pos) {
		StopTransformTo();
		
		if(myGameObject.activeInHierarchy) {
			if(_prePlaced) {
				pos = new Vector3(pos.x, pos.y, grid.transform.position.z - zOffset);
				gridPosition = pos;
				transform.position = pos;
			}else{
				transformToCoroutine = _TransformTo(pos);
				StartCoroutine(transformToCoroutine);
			}
		}
	}

	public void StopTransformTo() {
		if(transformToCoroutine != null) {
			StopCoroutine(transformToCoroutine);
		}
	}
	
	IEnumerator transformToCoroutine = null;
	
	IEnumerator _TransformTo(Vector3 pos) {
		pos = new Vector3(pos.x, pos.y, grid.transform.position.z - zOffset);
		gridPosition = pos;
		if(!_prePlaced) {
			SFXManager.singleton.PlaySFX(SFXManager.SFX.ChipPlaced);
		}
		// Each frame the chip covers 20 × deltaTime of the remaining distance, about a third at 60
		// fps, until it is within 0.00001.
		while(Vector3.Distance(transform.position, pos) > 0.00001f) {
			transform.position = Vector3.Lerp(transform.position, pos, 20 * Time.deltaTime);
			yield return null;
		}
	}

	/// <summary>
	/// The threshold goal defaults to 1 for preplaced chips.
	/// </summary>
	public void SetPreplaced(int threshold = 1) {
		prePlaced = true;
		unMovable = true;
		SetThresholdGoal(threshold);
	}

	/// <summary>
	/// Turns all indicators back on, including those hidden by Explode. ChangeThresholdColors then
	/// sets each indicator's color from the new goal.
	/// </summary>
	public void SetThresholdGoal(int newGoal) {
		_thresholdGoal = newGoal;
		for(int i = 0; i < thresholdIndicators.Length; i++) {
			thresholdIndicators[i].gameObject.SetActive(true);
			if(i < _thresholdGoal) {
				thresholdIndicators[i].color = inactiveYellow;
			}else{
				thresholdIndicators[i].color = inactiveGreen;
			}
		}

		ChangeThresholdColors();
	}

	/// <summary>
	/// Returns the current top shape to the pool that matches prePlaced and takes a new one for the
	/// new type. It zeroes the shape's local pose under chipTopShapeParent, then reparents it to
	/// the chip while keeping its world pose. The shape therefore sits on the anchor but moves with
	/// the chip.
	/// </summary>
	public virtual void ChangeSignalTypeSentGraphic(SignalShapes previousSignalType, SignalShapes newSignalType) {
		if(currentChipTop != null) {
			if(prePlaced) {
				ChipSpawner.singleton.chipTopShapePreplacedPools[previousSignalType].ReturnObjectToPool(currentChipTop);
			}else{
				ChipSpawner.singleton.chipTopShapePools[previousSignalType].ReturnObjectToPool(currentChipTop);
			}
		}

		if(chipTopShapeParent == null) {
			return;
		}

		if(prePlaced) {
			currentChipTop = ChipSpawner.singleton.chipTopShapePreplacedPools[newSignalType].GetObjectFromPool();
		}else{
			currentChipTop = ChipSpawner.singleton.chipTopShapePools[newSignalType].GetObjectFromPool();
		}
		currentChipTop.transform.SetParent(chipTopShapeParent, false);
		currentChipTop.transform.localPosition = Vector3.zero;
		currentChipTop.transform.localRotation = Quaternion.identity;
		currentChipTop.transform.localScale = Vector3.one;
		currentChipTop.transform.SetParent(transform, true);
		currentChipTopComponent = currentChipTop.GetComponent<ChipTop>();
	}

	/// <summary>
	/// Every indicator uses the sprite for the new required shape; the previous shape is not used.
	/// </summary>
	public virtual void ChangeSignalTypeRequiredGraphic(SignalShapes previousSignalType, SignalShapes newSignalType) {
		for(int i = 0; i < thresholdIndicators.Length; i++) {
			thresholdIndicators[i].sprite = ChipSpawner.singleton.thresholdTypeDict[newSignalType];
		}
	}

	/// <summary>
	/// Random.Range with int arguments excludes the maximum, so each axis gets -1, 0 or 1 times
	/// amount × 0.05.
	/// </summary>
	private void Shake(float amount) {
		transform.position = gridPosition;
		transform.Translate(new Vector3(amount*Random.Range(-1,2)*0.05f, amount*Random.Range(-1,2)*0.05f, 0));
	}

	public void SetOctaveModifier(int mod) {
		_octaveModifier = mod;
		if(modifiers != null) {
			modifiers.SetOctaveModifier(mod);
		}
	}

	public void SetStepModifier(int mod) {
		_stepModifier = mod;
		if(modifiers != null) {
			modifiers.SetStepModifier(mod);
		}
	}

	/// <summary>
	/// Gives each type a power of two, so W gives 8 and D gives 16; any other type gives 0.
	/// </summary>
	public int GoalDataComparisonInt() {
		switch (chipType) {
			case ChipTypes.E:
				return 1;
			
			case ChipTypes.Q:
				return 2;
			
			case ChipTypes.H:
				return 4;
			
			case ChipTypes.W:
				return 8;
			
			case ChipTypes.D:
				return 16;
			
			default:
				return 0;
		}
	}

	/// <summary>
	/// Has no D case: "D" and unknown strings give 1.
	/// </summary>
	public static int ChipStringToLength(string chipType) {
		switch (chipType) {
			case "E":
				return 1;
			
			case "Q":
				return 2;
			
			case "H":
				return 4;
			
			case "W":
				return 8;
		}

		return 1;
	}

	/// <summary>
	/// D falls through to 1 here, while ChipTypeToSeqDataLength gives it 16.
	/// </summary>
	public static int ChipTypeToLength(ChipTypes chipType) {
		switch (chipType) {
			case ChipTypes.E:
				return 1;
			
			case ChipTypes.Q:
				return 2;
			
			case ChipTypes.H:
				return 4;
			
			case ChipTypes.W:
				return 8;
			
		}

		return 1;
	}

	public static int ChipTypeToSeqDataLength(ChipTypes chipType) {
		switch (chipType) {
			case ChipTypes.E:
				return 1;
			
			case ChipTypes.Q:
				return 2;
			
			case ChipTypes.H:
				return 4;
			
			case ChipTypes.W:
				return 8;
			
			case ChipTypes.D:
				return 16;
			
		}

		return 1;
	}

	/// <summary>
	/// Lengths that are not a power of two up to 16 give an empty string or ChipTypes.None.
	/// </summary>
	public static string ChipLengthToString(int length) {
		// Inverse of ChipTypeToSeqDataLength for its five listed types.
		switch (length) {
			case 1:
				return "E";
			
			case 2:
				return "Q";
			
			case 4:
				return "H";
			
			case 8:
				return "W";
			
			case 16:
				return "D";
			
		}

		return string.Empty;
	}

	/// <summary>
	/// For example, 8 gives W and 3 gives None.
	/// </summary>
	public static ChipTypes ChipLengthToType(int length) {
		switch (length) {
			case 1:
				return ChipTypes.E;
			
			case 2:
				return ChipTypes.Q;
			
			case 4:
				return ChipTypes.H;
			
			case 8:
				return ChipTypes.W;
			
			case 16:
				return ChipTypes.D;
			
		}

		return ChipTypes.None;
	}

	/// <summary>
	/// Returns null when the component is disabled. In loop edit mode the chip is locked first. A
	/// movable chip is lifted 0.2 along z and marked as dragging before RemoveFromGrid, so its own
	/// propagation calls return early. Threshold toggle mode cycles the goal of chip types other
	/// than S, HR and VR. Otherwise the description label is updated while the puzzle is running
	/// and the score is not zero.
	/// </summary>
	public override TouchableObject touchBegin(Vector2 inputPos) {
		if(!enabled) {
			return null;
		}
		
		if(PuzzleManager.singleton.loopEditMode) {
			unMovable = true;
			Draggable = false;
		}
		
		if(!unMovable) {
			StopTransformTo();
			StopShake();
			transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z - 0.2f);
			ShowNotConnectedOverlays(false);
			
			dragging = true;

			if(slot.HasValue) {
				RemoveFromGrid();
			}
			
			ChangeThresholdColors();
		}

		if(PuzzleManager.singleton.loopEditMode && LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.thresholdToggle && chipType != ChipTypes.S && chipType != ChipTypes.HR && chipType != ChipTypes.VR) {
			Utils.GlobalUtils.DebugLog("touch began in chip threshold toggle mode", myGameObject);

			_thresholdGoal++;
			// The goal runs 1, 2, 3, 4 and back to 1: from 4 it goes to 5 and wraps to 1.
			if(_thresholdGoal > 4) {
				_thresholdGoal = 1;
			}
			SetThresholdGoal(_thresholdGoal);
			LoopEditorManager.singleton.ModifyChipThreshold(_thresholdGoal, this);
		}else if(!PuzzleManager.singleton.complete && PuzzleManager.singleton.score != 0) {
			if(this != Grid.singleton.unconnectable) {
				ChipDescriptionLabel.singleton.Set(chipType);
			}else{
				ChipDescriptionLabel.singleton.Clear();
			}
		}
		return base.touchBegin(inputPos);
	}

	protected void ChipPlacedFromTray() {

	}

	/// <summary>
	/// The overlay caches belong to each chip, while the position-to-kind table and the
	/// not-connected list are static and built by the first chip that runs this. Several positions
	/// share one overlay kind, and the not-connected list holds only left-side positions.
	/// </summary>
	protected virtual void InitOverlays(){
		cutoutOverlays = new Dictionary<OverlayPositions, GameObject>();
		arrowOverlays = new Dictionary<OverlayPositions, GameObject>();
		if(positionOverlayDictionary == null) {
			positionOverlayDictionary = new Dictionary<OverlayPositions, ChipConnectionOverlay>();
			
			positionOverlayDictionary.Add(OverlayPositions.up1, ChipConnectionOverlay.RightUp);
			positionOverlayDictionary.Add(OverlayPositions.up2, ChipConnectionOverlay.RightUp);
			positionOverlayDictionary.Add(OverlayPositions.down1, ChipConnectionOverlay.RightDown);
			positionOverlayDictionary.Add(OverlayPositions.down2, ChipConnectionOverlay.RightDown);
			
			positionOverlayDictionary.Add(OverlayPositions.bothUp1, ChipConnectionOverlay.BothUp);
			positionOverlayDictionary.Add(OverlayPositions.bothUp2, ChipConnectionOverlay.BothUp);
			positionOverlayDictionary.Add(OverlayPositions.bothDown1, ChipConnectionOverlay.BothDown);
			positionOverlayDictionary.Add(OverlayPositions.bothDown2, ChipConnectionOverlay.BothDown);
			
			positionOverlayDictionary.Add(OverlayPositions.upLeft1, ChipConnectionOverlay.LeftDown);
			positionOverlayDictionary.Add(OverlayPositions.upLeft2, ChipConnectionOverlay.LeftDown);
			positionOverlayDictionary.Add(OverlayPositions.downLeft1, ChipConnectionOverlay.LeftUp);
			positionOverlayDictionary.Add(OverlayPositions.downLeft2, ChipConnectionOverlay.LeftUp);
			positionOverlayDictionary.Add(OverlayPositions.upRight1, ChipConnectionOverlay.RightUp);
			positionOverlayDictionary.Add(OverlayPositions.upRight2, ChipConnectionOverlay.RightUp);
			positionOverlayDictionary.Add(OverlayPositions.downRight1, ChipConnectionOverlay.RightDown);
			positionOverlayDictionary.Add(OverlayPositions.downRight2, ChipConnectionOverlay.RightDown);

			positionOverlayDictionary.Add(OverlayPositions.left1, ChipConnectionOverlay.Left);
			positionOverlayDictionary.Add(OverlayPositions.left2, ChipConnectionOverlay.Left);
			positionOverlayDictionary.Add(OverlayPositions.right1, ChipConnectionOverlay.Right);
			positionOverlayDictionary.Add(OverlayPositions.right2, ChipConnectionOverlay.Right);
			
			positionOverlayDictionary.Add(OverlayPositions.leftDiagUp, ChipConnectionOverlay.LeftDiagUp);
			positionOverlayDictionary.Add(OverlayPositions.leftDiagDown, ChipConnectionOverlay.LeftDiagDown);
			positionOverlayDictionary.Add(OverlayPositions.rightDiagUp, ChipConnectionOverlay.RightDiagUp);
			positionOverlayDictionary.Add(OverlayPositions.rightDiagDown, ChipConnectionOverlay.RightDiagDown);
		}
		
		if(notConnectedOverlays == null) {
			notConnectedOverlays = new List<OverlayPositions>();
			
			// show all connection prongs without red line
			notConnectedOverlays.Add(OverlayPositions.upLeft1); 
			notConnectedOverlays.Add(OverlayPositions.upLeft2);
			notConnectedOverlays.Add(OverlayPositions.downLeft1);
			notConnectedOverlays.Add(OverlayPositions.downLeft2);
			
			notConnectedOverlays.Add(OverlayPositions.left1);
			notConnectedOverlays.Add(OverlayPositions.left2);
			
			notConnectedOverlays.Add(OverlayPositions.leftDiagUp);
			notConnectedOverlays.Add(OverlayPositions.leftDiagDown);
		}
	}

	public enum OverlayPositions {
		up1,
		up2,
		down1,
		down2,
		
		bothUp1,
		bothUp2,
		bothDown1,
		bothDown2,
		
		upLeft1,
		upLeft2,
		downLeft1,
		downLeft2,
		
		upRight1,
		upRight2,
		downRight1,
		downRight2,
		
		left1,
		left2,
		
		right1,
		right2,
		
		leftDiagUp,
		leftDiagDown,
		rightDiagUp,
		rightDiagDown
	}
	
	public static Dictionary<OverlayPositions, ChipConnectionOverlay> positionOverlayDictionary = null;
	
	/// <summary>
	/// Positions whose cutout overlays ShowDragOverlays and ReturnOverlays manage.
	/// </summary>
	protected List<OverlayPositions> dragOverlays;
	protected static List<OverlayPositions> notConnectedOverlays = null;
	
	protected Dictionary<OverlayPositions, GameObject> cutoutOverlays;
	protected Dictionary<OverlayPositions, GameObject> arrowOverlays;

	/// <summary>
	/// Reuses the cached overlay for this position, or takes one from the pool keyed by its overlay
	/// kind and caches it. Either way the overlay is active when it is returned.
	/// </summary>
	protected GameObject GetCutoutOverlay(OverlayPositions position) {
		GameObject ret;
		
		cutoutOverlays.TryGetValue(position, out ret);
		
		if(ret != null) {
			ret.SetActive(true);
			return ret;
		}
		
		cutoutOverlays.Add(position, ChipSpawner.singleton.chipConnectionOverlayPools[positionOverlayDictionary[position]].GetObjectFromPool());
		cutoutOverlays[position].SetActive(true);
		
		return cutoutOverlays[position];
	}
	
	/// <summary>
	/// Same reuse-or-pool pattern as GetCutoutOverlay, but for arrow overlays.
	/// </summary>
	protected GameObject GetArrowOverlay(OverlayPositions position) {
		GameObject ret;
		
		arrowOverlays.TryGetValue(position, out ret);
		
		if(ret != null) {
			ret.SetActive(true);
			return ret;
		}
		
		arrowOverlays.Add(position, ChipSpawner.singleton.arrowOverlayPools[positionOverlayDictionary[position]].GetObjectFromPool());
		arrowOverlays[position].SetActive(true);
		
		return arrowOverlays[position];
	}
	
	public virtual void AddNotConnectedOverlays() {
	}
	
	protected void ShowDragOverlays(bool show = true) {
		for(int i = 0; i < dragOverlays.Count; i++) {
			GetCutoutOverlay(dragOverlays[i]).SetActive(show);
		}
	}
	
	/// <summary>
	/// In loop edit mode the arrows can only be hidden, never shown.
	/// </summary>
	protected void ShowNotConnectedOverlays(bool show = true) {
		if(show && PuzzleManager.singleton.loopEditMode) {
			return;
		}

		for(int i = 0; i < notConnectedOverlays.Count; i++) {
			GetArrowOverlay(notConnectedOverlays[i]).SetActive(show);
		}
	}
	
	/// <summary>
	/// Gives the pooled overlays back and removes their keys, so the next Get call takes fresh ones
	/// from the pool.
	/// </summary>
	public void ReturnOverlays() {
		for(int i = 0; i < dragOverlays.Count; i++) {
			if(cutoutOverlays.ContainsKey(dragOverlays[i])) {
				ChipSpawner.singleton.chipConnectionOverlayPools[positionOverlayDictionary[dragOverlays[i]]].ReturnObjectToPool(cutoutOverlays[dragOverlays[i]]);
				cutoutOverlays.Remove(dragOverlays[i]);
			}
		}
		
		for(int i = 0; i < notConnectedOverlays.Count; i++) {
			if(arrowOverlays.ContainsKey(notConnectedOverlays[i])) {
				ChipSpawner.singleton.arrowOverlayPools[positionOverlayDictionary[notConnectedOverlays[i]]].ReturnObjectToPool(arrowOverlays[notConnectedOverlays[i]]);
				arrowOverlays.Remove(notConnectedOverlays[i]);
			}
		}
	}

	protected void SetGhostConnection(Connection c, Chip chip) {
		Connection.ConnectionType storeCT = c.connectionType;
		if(chip.chipType == ChipTypes.X) {
			c.connectionType = Connection.ConnectionType.GhostExcitatory;
		}else if(chip.chipType == ChipTypes.I) {
			c.connectionType = Connection.ConnectionType.GhostInhibitory;
		}else{
			c.connectionType = Connection.ConnectionType.GhostNormal;
		}
		
		if(c.connectionType != storeCT) {
			c.UpdateConnection(chip, true, true);
		}
	}
}
