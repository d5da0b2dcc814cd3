using System;
using System.Collections.Generic;
using Castle;
using Castle.Units;
using System.Threading;
using UnityEngine;
using Object = UnityEngine.Object;

public class cuiWindowManager_Unity : MonoBehaviour, cuiWindowManager
{
	private static GameObject holdingWindow = null;
	public static GameObject HoldingWindow
	{
		get
		{
			// Looks up a scene object by name before taking one from the pool, so every manager
			// shares one holding object; the pooled one is placed at z -1000.
			if (holdingWindow == null)
			{
				holdingWindow = GameObject.Find("Castle.Holding");
				if (holdingWindow == null)
				{
					holdingWindow = cauGameObjectPool.Withdraw("Castle.Holding");
					holdingWindow.transform.position = new Vector3(
					  holdingWindow.transform.position.x,
					  holdingWindow.transform.position.y,
					  -1000);
				}
			}
			// The name is reset each time because GameObject.Find locates this object by that
			// name.
			if (holdingWindow.name != ("Castle.Holding"))
			{
				holdingWindow.name = "Castle.Holding";
			}

			return holdingWindow;
		}
	}
	
	public string _name = "CastleTopWindow";
	/// <summary>Name of Top Window</summary>
	public virtual string Name
	{ 
		get {return _name;}
		set { 
			_name = value;
			this.gameObject.name = value;
		}
	}
	
	protected float _fontSizeScaleFactor = 1.0f;
	public float fontSizeScaleFactor = 1.0f;

	public float FontSizeScaleFactor
    {
        get{return _fontSizeScaleFactor;}
        set
        {
			if (_fontSizeScaleFactor != value)
			{
				_fontSizeScaleFactor = value;
				fontSizeScaleFactor = _fontSizeScaleFactor;
				
				if (OnFontSizeScaleFactorChange != null)
					OnFontSizeScaleFactorChange(this);
			}
        }
    }
	public event Defines.BasicDelegate OnFontSizeScaleFactorChange;
	
	/// <summary>
	/// Each cuiWindowManager that gets instantiated creates a list of itself,
	/// -> Unity wants to access static variables from MonoBehaviour, but the Awake etc are instance methods..
	/// </summary>
	protected static List<cuiWindowManager_Unity> instances = new List<cuiWindowManager_Unity>();
	public static cuiWindowManager_Unity get()
	{
		if (instances.Count > 0)
			return cuiWindowManager_Unity.instances[0];
		else
			return null;
	}
	public static List<cuiWindowManager_Unity> getAll()
	{
		return instances;
	}

    /// <summary>Increment the z value for each window towards the camera by this amount</summary>
    public virtual float CastleDepthIncrement
    { get { return 0.0f; } }
    /// <summary>Set the starting value for the depth of the first window, starting at 0.0f.</summary>
    public virtual float CastleCameraDepth
    { get { return 0.0f; } set { } }
	
	
	/// <summary>
	/// Returns the Layer that the Castle should use.. generally the CastleGUI Layer
	/// </summary>
	public virtual int CASTLE_LAYER { get { return 0; } }
	
	/// <summary>
	/// Returns the GuiHome object from the cuiWindowManager_Unity attached to the Castle camera.
	/// </summary>
	public virtual GameObject GuiHome //"CastleGUIHome"
	{
		get {
			return this.gameObject;
		}
	}
    public Camera camera
    { get { return this.GUICamera; } }
	public virtual Camera GUICamera
	{
		get
		{
			// Any exception from the camera lookup is swallowed and null is returned.
			try
			{
				return this.GetComponent<Camera>();
			}
			catch (Exception)
			{
				return null;
			}
		}
	}

    /// <summary> Enables/disables the debugging of windows to the console. </summary>
    public bool debugWindows;
    public bool DebugWindows
    {
        get { return this.debugWindows; }
        set { this.debugWindows = value; }
    }
    
	public static cuiWindowManager make()
	{
		var go = new GameObject("Castle.Instance");
		return go.AddComponent<cuiWindowManager_Unity>();
	}

	public virtual Ray createRayCast(Vector2i screenPt)
	{
		return this.camera.ScreenPointToRay(new Vector3(screenPt.x, screenPt.y, 0));
	}

	public bool AutoResizeViewportToWindowSize
	{
		get {return autoResizeViewportToWindowSize;}
		set {autoResizeViewportToWindowSize = value;}
	}
	
	/// <summary>
	/// Called via Unity when it starts.
	/// Starts the Castle.
	/// </summary>
	private bool started = false;
	public bool AutoDPI = false;
	public bool EnableMultitouch = false;
	public bool VisibleInHiearchy = true;
	public bool autoResizeViewportToWindowSize = true;
	public void Start()
	{
		// Records the thread Unity calls Start and Update on, so InUpdateLoop can tell whether the
		// caller is on that thread.
		updateThreadID = Thread.CurrentThread.ManagedThreadId;
		// Guards against a second Start on the same component, which would otherwise add this
		// instance to the static list twice.
		if (started)
		{
			Debug.Log("WindowManager already started");
			return;
		}
		
		this.Name = _name;
		transform.position = new Vector3(0f,0f,0f);
		started = true;
		_Start();
	}

	protected virtual void _Start()
	{
		// Instances are added here and removed in destroy and OnDestroy; get() returns the first
		// one started.
		instances.Add(this);
		var sess = Castle.SessionLogManager.get();
		
		Defines.UseCastleImpl = Defines.CastleImplementation.UNITY_GUI;

		// A viewport assigned before Start is kept unchanged, and it then gets none of these
		// resize subscriptions.
		if (Viewport == null)
		{
			Viewport = new cuiViewport_Unity();
			Viewport.WindowManager = this;
			Viewport.OnResolutionChange += onViewportEvent;
			Viewport.onScreenSizeChange += onViewportEvent;
			Viewport.OnViewportRegionChange += onViewportEvent;
			
			if (AutoResizeViewportToWindowSize)
			{
				Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
				Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
				Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
				Viewport.CastleSpaceCenter = Viewport.ScreenSize/2f;
			}
			
			Viewport.UseUnityDPI = AutoDPI;
			Viewport.update();

			if (topWindow != null)
				topWindow.updateWindowPose(true);
		}
		
		if (this.InputCollector == null)
		{
			this.InputCollector = new cuiInputCollector_Unity();
		}
	}

	private cuiViewport viewport;
	/// <summary>
	/// Specify how Castle Space maps to Screen Space, esentially setting
	/// the top-left pixel of the Windows.
	/// </summary>
	/// <param name="viewport">The viewport to use</param>
	public virtual void setViewport(cuiViewport viewport)
	{
		this.viewport = viewport;
	}
	public cuiViewport getViewport()
	{
		return this.viewport;
	}
	public cuiViewport Viewport
	{
		get
		{
			return viewport;
		}
		set
		{
			viewport = value;
		}
	}

	public event Defines.BasicWindowDelegate OnSetTopWindow;
	
	/// <summary>
	/// Specify the top window
	/// </summary>
	/// <param name="window">The Window to set as the top window.</param>
	protected cuiWindow topWindow;
	public virtual void setTopWindow(cuiWindow window)
	{
		topWindow = window;
		if (window != null)
			topWindow.WindowManager = this;
		if (OnSetTopWindow != null)
		{
			OnSetTopWindow(window);
		}
		notifyWindowOrderChange();
	}
	
	/// <summary>
	/// Return the top window
	/// </summary>
	/// <returns></returns>
	public cuiWindow getTopWindow()
	{
		return topWindow;
	}
	public virtual bool isTopWindow(cuiWindow window)
	{
		return window == topWindow;
	}

	/// <summary>
	/// Called when Unity is stopping.
	/// </summary>
	public  virtual void destroy()
	{
		destroyAllWindows();
		instances.Remove(this);
		
		cauGameObjectPool.DestroyThis(this.gameObject);
	}
	
	/// <summary>
	/// Destroy the whole window stack
	/// </summary>
	public virtual void destroyAllWindows()
	{
		// Clearing the top window through setTopWindow raises OnSetTopWindow with null and marks
		// the order for rebuilding.
		if (topWindow != null)
			topWindow.destroy();
		
		setTopWindow(null);
	}
	
	/// <summary>
	/// Draws the whole GUI
	/// </summary>
	public virtual void draw()
	{
		if (viewport != null)
		{
			viewport.preDraw();
		}
		else
		{
			Debug.LogError("cuiWindowManager.draw Error - No Viewport Assigned");
		}

		if (topWindow != null)
			topWindow.draw();
	}
	
	/// <summary>
	/// Collect and distribute DOWN AND CENTER
	/// input events from the InputCollector
	/// via the OnMouseEvent delegate.
	/// </summary>
    private cuiInputCollector inputCollector;

	public cuiInputCollector InputCollector
	{
		get
		{
			return inputCollector;
		}

		set
		{
			inputCollector = value;
		}
	}
	
	public void input()
	{
		
		try
		{
			// Any exception while collecting or distributing input is logged and the whole frame's
			// input is dropped, not passed on.
			InputCollector.collect();
			
			///Query Multitouch 
			cuiTouchGroupEvent touchEvents = null;
			if (EnableMultitouch)
				touchEvents = InputCollector.getTouchEvents();
			
			/// Query mouse
			cuiMouseEvent mouseEvents = new cuiMouseEvent(InputCollector.getMouseEvents(), InputCollector.getMousePos(viewport));
			
			// Query key events
			cuiKeyEvent keyEvents = new cuiKeyEvent(InputCollector.getKeyEvents(), InputCollector.getRawKeyStroke());
			
			List<cuiInputEvent> inputEvents = new List<cuiInputEvent>();
			// Touch events enter the list only when multitouch is on, since touchEvents stays null
			// otherwise.
			if (EnableMultitouch)
				inputEvents.Add(touchEvents);
			inputEvents.Add(mouseEvents);
            inputEvents.Add(keyEvents);

			distributeInput(inputEvents);
		}
		catch(System.Exception e)
		{
			UnityEngine.Debug.LogException(e);
		}
	}
	
	public void distributeInput(List< cuiInputEvent > inputEvents)
	{
		// Windows get the events before the OnTouchEvent, OnMouseEvent and OnKeyEvent subscribers,
		// which see the same list afterwards.
		distributeInput(inputEvents, orderList);

		foreach (cuiInputEvent inputEvent in inputEvents)
		{
			if (inputEvent is cuiTouchGroupEvent && OnTouchEvent != null)
				OnTouchEvent((cuiTouchGroupEvent)inputEvent);
			else if (inputEvent is cuiMouseEvent && OnMouseEvent != null)
				OnMouseEvent((cuiMouseEvent)inputEvent);
			else if (inputEvent is cuiKeyEvent && OnKeyEvent != null)
                OnKeyEvent((cuiKeyEvent)inputEvent);
		}
	}

	public static void distributeInput(List<cuiInputEvent> inputEvents, LinkedList<cuiWindow> toList)
	{
		// Walks from the last node back to the first, so the window at the end of orderList gets
		// first call to handleInput; every window in the list is called, and nothing here stops
		// the walk once one window has handled an event.
		for (LinkedListNode<cuiWindow> node = toList.Last; node != null; node = node.Previous)
		{
			node.Value.handleInput(inputEvents);
		}
	}
	
	public virtual void OnGUI()
	{
		draw();
	}
	
	public event Defines.OnWindowUpdate OnUpdate;
	private event Defines.OnWindowUpdate _onUpdateOnce;
	public event Defines.OnWindowUpdate OnUpdateOnce
	{
		add
		{
			// A delegate already in the invocation list is not added again, so subscribing twice
			// before the next Update still runs it once.
			if (_onUpdateOnce == null || Array.IndexOf(_onUpdateOnce.GetInvocationList(), value) < 0)
				_onUpdateOnce += value;
		}
		remove { _onUpdateOnce -= value; }
	}
	
	private event Defines.OnWindowUpdate _onNextFrameUpdate;
	public event Defines.OnWindowUpdate OnNextFrameUpdate
	{
		add
		{
			// Same duplicate guard as OnUpdateOnce; these callbacks run at the start of Update,
			// before topWindow.update.
			if (_onNextFrameUpdate == null || Array.IndexOf(_onNextFrameUpdate.GetInvocationList(), value) < 0)
				_onNextFrameUpdate += value;
		}
		remove { _onNextFrameUpdate -= value; }
	}
	
	public virtual void Update()
	{
		updateThreadID = Thread.CurrentThread.ManagedThreadId;
		
		if (autoResizeViewportToWindowSize)
		{
			// Runs every frame while auto-resize is on, overwriting any resolution or region set
			// from outside; the center is half the screen, e.g. 1920x1080 gives 960,540.
			Viewport.Resolution = new Vector2i(Screen.width, Screen.height);
			Viewport.ViewportRegion = new Regioni(0, 0, Screen.width, Screen.height);
			Viewport.ScreenSize = new Vector2i(Screen.width, Screen.height);
			Viewport.CastleSpaceCenter = Viewport.ScreenSize/2f;
		}
		// Viewport must already exist, as _Start creates it; an Update reaching this line with no
		// viewport throws.
		Viewport.update();
		input();
		
		// Copies the public field into the property so an edit to the field raises
		// OnFontSizeScaleFactorChange on the next frame; the property only fires when the value
		// actually differs.
		FontSizeScaleFactor = fontSizeScaleFactor;
		  
		/*
		 * Get elapsed time since last frame draw
		 */
		DateTime nextRequest = DateTime.Now;
		// last is left at its default value until the first Update ends, so the first elapsed time
		// is measured from that default rather than from a real previous frame.
		TimeSpan ts = nextRequest.Subtract( this.last );
		this.elapsedTime = (float) ts.TotalSeconds;
		
		if (_onNextFrameUpdate != null)
		{
			// The list is copied and the event cleared before any call, so a callback that
			// subscribes again is queued for the next frame rather than run twice now, and one
			// that throws leaves the rest of this frame's list uncalled.
			var funcs = _onNextFrameUpdate.GetInvocationList();
			_onNextFrameUpdate = null;
			for (int i = 0; i < funcs.Length; i++)
			{
				funcs[i].DynamicInvoke();
			}
		}
		
		if (topWindow != null)
		{
			topWindow.update();
		}

		if (OnUpdate != null)
		{
			OnUpdate();
		}
		
		if (_onUpdateOnce != null)
		{
			// Cleared before invoking for the same reason as the next-frame list; these run after
			// topWindow.update and OnUpdate, so they see this frame's window state.
			var funcs = _onUpdateOnce.GetInvocationList();
			_onUpdateOnce = null;
			for (int i = 0; i < funcs.Length; i++)
			{
				funcs[i].DynamicInvoke();
			}
		}
		
		last = nextRequest;
	}

	public virtual void LateUpdate()
	{
		// Window order is rebuilt at most once per frame however many times
		// notifyWindowOrderChange was called; the flag starts true so the first LateUpdate always
		// builds orderList.
		if (windowOrderChanged)
		{
			calculateWindowOrder();
			updateCameraDistanceToWindowStack();
			windowOrderChanged = false;
		}
		
		// The first pose update after a top window exists is forced once here, after order and
		// depth have been calculated.
		if (this.firstUpdate && topWindow != null)
		{
			this.firstUpdate = false;
			topWindow.updateWindowPose(true);
		}
	}
	
	bool firstUpdate = true;
	
	private static int updateThreadID = -1;
	
	public static bool InUpdateLoop
	{
		get
		{
			return updateThreadID == Thread.CurrentThread.ManagedThreadId;
		}
	}
	public bool isInUpdateLoop()
	{
		return InUpdateLoop;
	}

	protected virtual void onViewportEvent(Vector2i size)
	{
		if (topWindow != null)
			topWindow.updateWindowPose(true);

		UpdateRequest();
	}
	protected void onViewportEvent(Regioni size)
	{
		if (topWindow != null)
			topWindow.updateWindowPose(true);

		UpdateRequest();
	}
	
	/// <summary>
	/// Called from Unity when it's letting go of this thing
	/// </summary>
	public virtual void OnDestroy()
	{
		// The window stack is destroyed here too, so it is torn down when Unity destroys the
		// object even if destroy() was never called.
		instances.Remove(this);
		if (topWindow != null)
			topWindow.destroy();
	}
	
	
	protected bool updateRequest = true;
	
	protected int totalDepth = 0;
	public int TotalWindowDepth
	{
		get { return this.totalDepth; }
	}
	protected bool windowOrderChanged = true;
	protected LinkedList<cuiWindow> orderList = new LinkedList<cuiWindow>();
	protected virtual void calculateWindowOrder()
	{
		orderList.Clear();
		if (topWindow != null)
		{
			// Window order starts at depth 0 and totalDepth receives the depth the stack reaches;
			// orderList stays empty when there is no top window, so input then reaches no window.
			topWindow.calculateWindowOrder(0, out totalDepth, orderList);
		}
		// orderList now has the total list
	}
	protected virtual void updateCameraDistanceToWindowStack()
	{
	}
	
	protected DateTime last;
	protected float elapsedTime = 0;
	
	public float getElapsedTime()
	{
		return elapsedTime;
	}
	
	private cuiWindow focusedWindow = null;

	public cuiWindow FocusedWindow
	{
		get
		{
			return focusedWindow;
		}
		set
		{
			// Setting the same window again raises no events. The old and new windows both get
			// distribute_onWindowFocus, and the instance and static events run afterwards with the
			// new value, which may be null.
			if (value == focusedWindow)
				return;

			cuiWindow oldWindow = focusedWindow;
            focusedWindow = value;

			if (oldWindow != null)
			{
				oldWindow.distribute_onWindowFocus();
			}

			if (focusedWindow != null)
			{
				focusedWindow.distribute_onWindowFocus();
			}

			// distribute window focus event
			if (OnFocusWindow != null)
				OnFocusWindow(focusedWindow);

			if (OnFocusWindow_Global != null)
				OnFocusWindow_Global(focusedWindow);
		}
	}

    public void setWindowFocus(cuiWindow focusedWindow)
    {
		FocusedWindow = focusedWindow;
    }
	
	public event Defines.BasicWindowDelegate OnFocusWindow;
	public static event Defines.BasicWindowDelegate OnFocusWindow_Global;

	public event Defines.MouseEventDelegate OnMouseEvent;
    public event Defines.KeyEventDelegate OnKeyEvent;
	public event Defines.TouchGroupEventDelegate OnTouchEvent;
	
	public void notifyWindowOrderChange()
	{
		windowOrderChanged = true;
	}
	
	/// <summary>
	/// Signal the need to redraw
	/// If there's no update request
	/// then the screen does not get cleared and will
	/// render one in back of the other repeatedly
	/// </summary>
	public virtual void UpdateRequest()
	{
		updateRequest = true;
	}
}
