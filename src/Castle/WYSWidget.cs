/*
 * Attaches an editing overlay to one target window. It provides four 20x20 corner buttons for
 * resizing, mouse dragging for moving, arrow keys for one-unit nudges, and a double-click text
 * editor for static text controls. assign reparents the overlay pieces under the target and
 * subscribes update, onMouseClick and onKeyInput to its events; unAssign detaches them again. Each
 * update converts the mouse movement since a drag began from screen pixels into viewport
 * resolution units and applies it through updatePose. Clicks reported by the window manager pick a
 * new target through onFocusClick.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Castle {
  public class WYSWidget : cuiObject {

    /// <summary>
    /// Seconds allowed between two clicks for them to count as a double click; update clears the
    /// pending click once this has passed.
    /// </summary>
    protected float clickTimeoutThresh = .5f;
    protected float clickTime;
    protected bool handlingClick = false;
    protected int clickedX = 0;
    protected int clickedY = 0;
    /// <summary>
    /// A second click counts as nearby only when both its x and y offsets lie strictly inside plus
    /// or minus this value, so 4 pixels qualifies and 5 does not.
    /// </summary>
    protected int nearbyClickWindowSz = 5;

    protected cuiWindow targetWindow = null;

    /// <summary>
    /// Lists the overlay's top-level pieces in the order NW, NE, SW, SE, then the editor window.
    /// </summary>
    public System.Collections.Generic.List<object> childButtons = new List<object>() { };

    protected cuiWindowManager winMgr;
    protected cuiViewport viewport;

    public cuiButton NEButton;
    public cuiButton NWButton;
    public cuiButton SEButton;
    public cuiButton SWButton;

    public WYSWidget() {
      // The buttons are created without a parent and are only attached in assign;
      // onResizeButtonClick chooses the corner by Name, so these names must match the strings it
      // compares.
      NEButton = cuiButton_Unity.makeButton_Unity(null);
      NEButton.Name = "NE";
      NEButton.Pos = new Castle.Units.Vector2i(0, 0);
      NEButton.Size = new Castle.Units.Vector2i(20, 20);
      NEButton.OnClickDelegate += onResizeButtonClick;
      NEButton.OnReleaseDelegate += onResizeButtonRelease;

      NWButton = cuiButton_Unity.makeButton_Unity(null);
      NWButton.Name = "NW";
      NWButton.Pos = new Castle.Units.Vector2i(0, 0);
      NWButton.Size = new Castle.Units.Vector2i(20, 20);
      NWButton.OnClickDelegate += onResizeButtonClick;
      NWButton.OnReleaseDelegate += onResizeButtonRelease;

      SEButton = cuiButton_Unity.makeButton_Unity(null);
      SEButton.Name = "SE";
      SEButton.Pos = new Castle.Units.Vector2i(0, 0);
      SEButton.Size = new Castle.Units.Vector2i(20, 20);
      SEButton.OnClickDelegate += onResizeButtonClick;
      SEButton.OnReleaseDelegate += onResizeButtonRelease;

      SWButton = cuiButton_Unity.makeButton_Unity(null);
      SWButton.Name = "SW";
      SWButton.Pos = new Castle.Units.Vector2i(0, 0);
      SWButton.Size = new Castle.Units.Vector2i(20, 20);
      SWButton.OnClickDelegate += onResizeButtonClick;
      SWButton.OnReleaseDelegate += onResizeButtonRelease;

      // The editor window starts hidden and is shown only by activateTextEditor; the label and
      // text area are its children.
      textEditorWindow = cuiWindow.makeWindow(null);
      textEditorWindow.DebugBorder = true;
      textEditorWindow.Size = new Castle.Units.Vector2i(300, 200);
      textEditorWindow.Pos = new Castle.Units.Vector2i(0, 0);
      textEditorWindow.Show = false;

      textValueLabel = cuiLabel.makeLabel(textEditorWindow, "Value:", "textValueLabel");
      textValueLabel.Pos = new Castle.Units.Vector2i(0, 20);
      textValueLabel.Size = new Castle.Units.Vector2i(50, 20);

      textArea = cuiTextArea.makeTextArea(textEditorWindow);
      textArea.Pos = new Castle.Units.Vector2i(60,20);
      textArea.Size = new Castle.Units.Vector2i(230, 160);

      childButtons.Add(NWButton);
      childButtons.Add(NEButton);
      childButtons.Add(SWButton);
      childButtons.Add(SEButton);
      childButtons.Add(textEditorWindow);
      }

    /// <summary>
    /// Mouse position and target geometry captured when a drag starts; update measures each frame's
    /// offset against these values.
    /// </summary>
    protected float mouse_init_x;
    protected float mouse_init_y;
    protected int target_init_x;
    protected int target_init_y;
    protected int target_init_width;
    protected int target_init_height;
    protected float xOffset;
    protected float yOffset;

    /// <summary>
    /// Which corner is being dragged; set by onResizeButtonClick and all cleared on release.
    /// </summary>
    protected bool resizeNE;
    protected bool resizeNW;
    protected bool resizeSE;
    protected bool resizeSW;

    /// <summary>
    /// True only for cuiTextControl targets that are not cuiTextControlDynamic.
    /// </summary>
    protected bool allowTextValueEditor;
    
    public cuiWindow textEditorWindow;

    private cuiLabel textValueLabel;
    private cuiTextArea textArea;

    public void assign(cuiWindow target) {
      // Clicking one of the overlay's own pieces must not retarget the widget onto itself.
      if(isWidgetMember(target)){
        return;
        }
      // The previous target is detached first, so its events stop driving this widget.
      if (this.targetWindow != null) {
        unAssign();
        }

      targetWindow = target;

      if(targetWindow != null){

        // Setting WinMgr moves the onFocusClick subscription to this target's window manager.
        this.WinMgr = targetWindow.WindowManager;

        if(targetWindow is cuiTextControl  && !(targetWindow is cuiTextControlDynamic) ){
          allowTextValueEditor = true;
          }else{
          allowTextValueEditor = false;
          }

        if(NEButton != null){
          NEButton.Parent = targetWindow;
          }
        if(NWButton != null){
          NWButton.Parent = targetWindow;
          }
        if(SEButton != null){
          SEButton.Parent = targetWindow;
          }
        if(SWButton != null){
          SWButton.Parent = targetWindow;
          }
        if(textEditorWindow != null){
          textEditorWindow.Parent = targetWindow;
          }

        target_init_x = targetWindow.Pos.x;
        target_init_y = targetWindow.Pos.y;
        target_init_width = targetWindow.Size.x;
        target_init_height = targetWindow.Size.y;

        targetWindow.OnUpdateEvent += update;
        targetWindow.OnMouseEvent += onMouseClick;
        targetWindow.OnKeyEvent += onKeyInput;

        // The viewport supplies the screen-to-resolution ratios in update and the width limit used
        // to place the text editor.
        viewport = this.WinMgr.getViewport();

        updateWidgetMemberPositions();
        }
      }

    public void unAssign() {
      NEButton.Parent = null;
      NWButton.Parent = null;
      SEButton.Parent = null;
      SWButton.Parent = null;
      textEditorWindow.Parent = null;

      if (targetWindow != null) {
        targetWindow.OnUpdateEvent -= update;
        targetWindow.OnMouseEvent -= onMouseClick;
        targetWindow.OnKeyEvent -= onKeyInput;
        }

      // Any drag in progress ends and the editor is hidden before the target reference is dropped.
      releaseState();
      deactivateTextEditor();
      target_init_x = 0;
      target_init_y = 0;
      target_init_width = 0;
      target_init_height = 0;
      targetWindow = null;
      }

    /// <summary>
    /// Unlike activateReposition, this sets RESIZE from any state and always takes a fresh snapshot
    /// of position and size.
    /// </summary>
    public void activateResize() {
      state = STATE.RESIZE;
      mouse_init_x = Input.mousePosition.x;
      mouse_init_y = Input.mousePosition.y;
      target_init_x = targetWindow.Pos.x;
      target_init_y = targetWindow.Pos.y;
      target_init_width = targetWindow.Size.x;
      target_init_height = targetWindow.Size.y;
      }

    /*Shows the text value editor for the target window
     * 
     */
    public void activateTextEditor(){
      if(!allowTextValueEditor){
        return;
        }

      // The editor goes to the right unless it would pass the viewport width. For example, a
      // target 200 wide at screen x 900, with a 300-wide editor and a 20-wide button, reaches
      // 1420; at a resolution of 1280 the editor moves left to x -320.
      bool showRight = true;
      int rightWidgetX = 0;
      if(textEditorWindow != null && NEButton != null){
        rightWidgetX = targetWindow.Size.x 
          + targetWindow.getScreenPos().x
          + textEditorWindow.Size.x
          + NEButton.Size.x;
        }
      if(rightWidgetX > viewport.Resolution.x){
        showRight = false;
        }

      if(showRight){
        textEditorWindow.Pos = new Castle.Units.Vector2i(targetWindow.Size.x + NWButton.Size.x, 0);
        }else{
        textEditorWindow.Pos = new Castle.Units.Vector2i(-textEditorWindow.Size.x - NEButton.Size.x, 0);
        }

      // The casts rely on allowTextValueEditor having been set only for cuiTextControl targets.
      textArea.setText(((cuiTextControl)targetWindow).Text);
      textArea.Value = ((cuiTextControl)targetWindow).Text.RawValue;

      textEditorWindow.Show = true;
      }

    public void deactivateTextEditor(){
      if (textEditorWindow != null) {
        textEditorWindow.Show = false;
        }
      }

    public void activateReposition() {
      // A reposition can only start from idle, so it never replaces a resize that is already in
      // progress.
      if (state == STATE.NONE) {
        state = STATE.REPOS;
        mouse_init_x = Input.mousePosition.x;
        mouse_init_y = Input.mousePosition.y;
        target_init_x = targetWindow.Pos.x;
        target_init_y = targetWindow.Pos.y;
        }
      }

    public void releaseState() {
      state = STATE.NONE;
      if (targetWindow != null) {
        // The snapshot is retaken so that the next drag starts from wherever the window ended up.
        target_init_x = targetWindow.Pos.x;
        target_init_y = targetWindow.Pos.y;
        }
      }

    double ratio_w;
    double ratio_h;

    STATE state = STATE.NONE;
    CLICKSTATE clickstate = CLICKSTATE.NONE;

    public void update() {
      // Converts screen pixels into resolution units; with a screen width of 1920 and a resolution
      // of 1280 the ratio is 1.5, so a 150-pixel mouse move gives an xOffset of 100.
      ratio_w = this.viewport.ScreenSize.x / (double)this.viewport.Resolution.x;
      ratio_h = this.viewport.ScreenSize.y / (double)this.viewport.Resolution.y;

      float mouse_pos_x = Input.mousePosition.x;
      float mouse_pos_y = Input.mousePosition.y;

      // Offsets are recomputed every frame, even when idle, but are applied only in the RESIZE or
      // REPOS state.
      xOffset = (float)((1 / ratio_w) * (mouse_pos_x - mouse_init_x));
      yOffset = (float)((1 / ratio_h) * (mouse_pos_y - mouse_init_y));

      if (state == STATE.RESIZE) {
        // Unity's mouse y grows upward while window y grows downward. Dragging NE up by 10 gives a
        // yOffset of 10, so the top edge rises by 10 and the height grows by 10, while x stays put
        // and the width follows the mouse.
        if (resizeNE) {
          int new_width = (int)(target_init_width + xOffset);
          int new_height = (int)(target_init_height + yOffset);
          int new_pos_x = targetWindow.Pos.x;
          int new_pos_y = (int)(target_init_y - yOffset);

          updatePose(new_width, new_height, new_pos_x, new_pos_y);

          updateWidgetMemberPositions();
          }

        if (resizeNW) {
          // The left edge follows the mouse, so the width shrinks by exactly the amount x moves
          // right.
          int new_width = (int)(target_init_width - xOffset);
          int new_height = (int)(target_init_height + yOffset);
          int new_pos_x = (int)(target_init_x + xOffset);
          int new_pos_y = (int)(target_init_y - yOffset);

          updatePose(new_width, new_height, new_pos_x, new_pos_y);
          updateWidgetMemberPositions();
          }

        // The top edge stays fixed; dragging down by 10 gives a yOffset of -10, so the height
        // grows by 10.
        if (resizeSE) {
          int new_width = (int)(target_init_width + xOffset);
          int new_height = (int)(target_init_height - yOffset);
          int new_pos_x = targetWindow.Pos.x;
          int new_pos_y = target_init_y;

          updatePose(new_width, new_height, new_pos_x, new_pos_y);
          updateWidgetMemberPositions();
          }

        if (resizeSW) {
          int new_width = (int)(target_init_width - xOffset);
          int new_height = (int)(target_init_height - yOffset);
          int new_pos_x = (int)(target_init_x + xOffset);
          int new_pos_y = target_init_y;

          updatePose(new_width, new_height, new_pos_x, new_pos_y);
          updateWidgetMemberPositions();
          }
        }

      if (state == STATE.REPOS) {
        // Moves the window by the mouse offset, inverting y, and keeps its current size.
        int new_pos_x = (int)(target_init_x + xOffset);
        int new_pos_y = (int)(target_init_y - yOffset);

        updatePose(targetWindow.Size.x, targetWindow.Size.y, new_pos_x, new_pos_y);
        }

      if (clickstate != CLICKSTATE.NONE) {
        // Time.time is in seconds, so a single click older than clickTimeoutThresh no longer pairs
        // with the next click.
        if (Time.time - clickTime > clickTimeoutThresh) {
          clickTimeout();
          }
        }


      }

    /// <summary>
    /// In relative mode the pixel value is turned back into a relative one using the current
    /// pixels-per-unit. For example, Pos.x 400 with RelativePos.x 0.5 gives 800 per unit, so a new
    /// x of 480 becomes 0.6. Size is converted the same way.
    /// </summary>
    protected void updatePose(int new_width, int new_height, int new_pos_x, int new_pos_y) {
      if (!targetWindow.UseRelativePos) {
        targetWindow.Pos = new Castle.Units.Vector2i(new_pos_x, new_pos_y);
        } else {
        targetWindow.RelativePos = new Castle.Units.Vector2f(new_pos_x/(targetWindow.Pos.x/targetWindow.RelativePos.x), new_pos_y/(targetWindow.Pos.y/targetWindow.RelativePos.y));
        }

      if (!targetWindow.UseRelativeSize) {
        targetWindow.Size = new Castle.Units.Vector2i(new_width, new_height);
        } else {
        targetWindow.RelativeSize = new Castle.Units.Vector2f(new_width/(targetWindow.Size.x/targetWindow.RelativeSize.x), new_height/(targetWindow.Size.y/targetWindow.RelativeSize.y));
        }

      }

    protected void updateWidgetMemberPositions() {
      if(targetWindow != null){
        if (NEButton != null) {
          // Positions are relative to the target, since the buttons are parented to it. The NE and
          // SE buttons sit just past the right edge, and the NW and SW buttons sit 20 units left
          // of the origin.
          NEButton.Pos = new Castle.Units.Vector2i(targetWindow.Size.x, -10);
          }
        if (NWButton != null) {
          NWButton.Pos = new Castle.Units.Vector2i(-20, -10);
          }
        if (SEButton != null) {
          SEButton.Pos = new Castle.Units.Vector2i(targetWindow.Size.x, targetWindow.Size.y);
          }
        if (SWButton != null) {
          SWButton.Pos = new Castle.Units.Vector2i(-20, targetWindow.Size.y);
          }

        int rightWidgetX = 0;
        if(textEditorWindow != null && NEButton != null){
          rightWidgetX = targetWindow.Size.x 
            + targetWindow.getScreenPos().x
            + textEditorWindow.Size.x
            + NEButton.Size.x;
          }

        bool showRight = true;
        if(rightWidgetX > viewport.Resolution.x){
          showRight = false;
          }


        // Places the editor by the same right-or-left rule as activateTextEditor, so it follows
        // the target as the target is resized.
        if (NWButton != null && NEButton != null) {
          if (showRight) {
            textEditorWindow.Pos = new Castle.Units.Vector2i(targetWindow.Size.x + NWButton.Size.x, 0);
            } else {
            textEditorWindow.Pos = new Castle.Units.Vector2i(-textEditorWindow.Size.x - NEButton.Size.x, 0);
            }
          }
        }

      }

    protected void onResizeButtonClick(cuiButton sender) {
      // The geometry snapshot is taken before the corner flag is set, so the first update measures
      // from the moment of the click.
      activateResize();

      if (sender.Name == "NE") {
        resizeNE = true;
        }
      if (sender.Name == "NW") {
        resizeNW = true;
        }
      if (sender.Name == "SE") {
        resizeSE = true;
        }
      if (sender.Name == "SW") {
        resizeSW = true;
        }
      }

    protected void onResizeButtonRelease(cuiButton sender) {
      // The snapshot is retaken from the final geometry, and every corner flag is cleared so that
      // the next click starts a clean resize.
      releaseState();
      target_init_width = targetWindow.Size.x;
      target_init_height = targetWindow.Size.y;
      target_init_x = targetWindow.Pos.x;
      target_init_y = targetWindow.Pos.y;

      resizeNE = false;
      resizeNW = false;
      resizeSE = false;
      resizeSW = false;
      }


    protected void onKeyInput(cuiKeyEvent keyEvent){
      // Only events that nothing else has used are handled. UP lowers y because window y grows
      // downward, and a handled arrow is marked used.
      if(!keyEvent.Used){
        Castle.Units.Vector2i pos = targetWindow.Pos;
        bool shift = false;
        if(keyEvent.isKey(Defines.Keycode.UP, cuiKeyEvent.KeyState.PRESS)){
          pos.y+= -1;
          shift = true;
          }else if(keyEvent.isKey(Defines.Keycode.DOWN, cuiKeyEvent.KeyState.PRESS)){
          pos.y += 1;
          shift = true;
          }else if(keyEvent.isKey(Defines.Keycode.RIGHT, cuiKeyEvent.KeyState.PRESS)){
          pos.x += 1;
          shift = true;
          }else if(keyEvent.isKey(Defines.Keycode.LEFT, cuiKeyEvent.KeyState.PRESS)){
          pos.x += -1;
          shift = true;
          }


        if(shift){
          updatePose(targetWindow.Size.x, targetWindow.Size.y, pos.x, pos.y);
          keyEvent.use();
          }

        }

      }


    protected void onMouseClick(cuiMouseEvent ev){
      // While button 0 reports DOWN inside the target, a reposition starts from idle; any other
      // button-0 state ends a reposition. A PRESS inside the target feeds double-click detection.
      if (ev.button(0) == cuiMouseEvent.MouseState.DOWN) {
        if(state == STATE.NONE){
          if(targetWindow.containsScreenPos(ev.Pos)){
            activateReposition();
            }
          }
        }else {
        if(state == STATE.REPOS){
          releaseState();
          }
        }

      if (ev.button(0) == cuiMouseEvent.MouseState.PRESS) {
        if(targetWindow.containsScreenPos(ev.Pos)){
          handleClick();
          }
        }
      }


    protected void onFocusClick(cuiMouseEvent ev){
      if(ev.button(0) == cuiMouseEvent.MouseState.PRESS){

        // Picks the window under the pointer, focuses it and retargets the widget; assign ignores
        // overlay pieces, so clicking a corner button keeps the current target.
        var pickedWindow = winMgr.getTopWindow().getWindowByFocus(ev.Pos);

        winMgr.setWindowFocus(pickedWindow);
        assign(pickedWindow);
        }
      }

    public bool isWidgetMember(cuiWindow window){
      return window == NEButton
        || window == NWButton
        || window == SEButton
        || window == SWButton
        || window == textValueLabel
        || window == textArea
        || window == textEditorWindow;
      }

    /// <summary>
    /// DOUBLE lasts only inside handleClick, which resets it to NONE at once after opening the
    /// editor.
    /// </summary>
    enum CLICKSTATE{
      NONE,
      SINGLE,
      DOUBLE,
      }

    enum STATE {
      NONE,
      RESIZE,
      REPOS,
      }

    protected void handleClick(){
      // A first click records its time and position. A second click near it becomes a double
      // click, and a second click farther away restarts the single-click timer from the new spot.
      if(clickstate == CLICKSTATE.NONE){
        clickTime = Time.time;
        clickstate = CLICKSTATE.SINGLE;
        clickedX = (int)(Input.mousePosition.x);
        clickedY = (int)(Input.mousePosition.y);
        }else if(clickstate == CLICKSTATE.SINGLE && nearbyClick()){
        clickstate = CLICKSTATE.DOUBLE;        
        }else if(clickstate == CLICKSTATE.SINGLE && !nearbyClick()){
        clickTime = Time.time;
        clickstate = CLICKSTATE.SINGLE;
        clickedX = (int)(Input.mousePosition.x);
        clickedY = (int)(Input.mousePosition.y);
        }

      if(clickstate == CLICKSTATE.DOUBLE){
        clickstate= CLICKSTATE.NONE;
        activateTextEditor();
        }
      
      }

    protected void clickTimeout(){
      clickstate = CLICKSTATE.NONE;
      }


    protected bool nearbyClick(){
      bool near = false;

      // Compares the current mouse position with the stored first click on each axis
      // independently, which gives a square window rather than a circle.
      var x = (int)Input.mousePosition.x;
      var y = (int)Input.mousePosition.y;

      var dx = clickedX - x;
      var dy = clickedY - y;

      if(dx < nearbyClickWindowSz && dx > -nearbyClickWindowSz && dy < nearbyClickWindowSz && dy > -nearbyClickWindowSz){
        near = true;
        }
      
      return near;
      }

    public cuiWindowManager WinMgr {
      get { return winMgr; }
      set {
        // The subscription moves only when the manager actually changes, so retargeting within the
        // same manager never adds onFocusClick twice.
        if (this.winMgr != value) {
          if (this.winMgr != null) {
            this.winMgr.OnMouseEvent -= onFocusClick;
            }
          this.winMgr = value;
          this.winMgr.OnMouseEvent += onFocusClick;
          }
        }
      }
    }
  }
