// The Castle window system (job 35), through the cuiWindowManager_Unity of the persistent scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Castle;
using Castle.Layouts;
using Castle.Units;
using UnityEngine;
using Xunit;

/// <summary>
/// Drives Castle windows through the persistent scene's window manager. Each test boots the game
/// and builds windows in code or from layout files. One frame then lets the manager lay them out,
/// and the test checks positions, sizes, text fitting, focus and clicks sent as Castle mouse
/// events. The viewport is 1920 by 1080 unless a test changes it.
/// </summary>
public class CastleWindowTests {
	static Vector2i V(int x, int y) {
		return new Vector2i(x, y);
	}

	// The scene's window manager with a full-screen top window.
	static cuiWindow Top(out cuiWindowManager_Unity wm) {
		TestGame.Boot();
		wm = cuiWindowManager_Unity.get();
		var top = cuiWindow.makeWindow(null);
		top.Name = "Top";
		top.RelativeSize = new Vector2f(1f, 1f);
		wm.setTopWindow(top);
		// One frame lays out the new top window before the caller goes on.
		Player.Frame();
		return top;
	}

	/// <summary>
	/// A press and then a release at the same point, sent as two mouse events.
	/// </summary>
	static void Click(int x, int y) {
		TestGame.CastleMouse(x, y, true);
		TestGame.CastleMouse(x, y, false);
	}

	[Fact]
	public void RelativeLayoutFollowsTheViewport() {
		TestGame.Boot();
		var wm = cuiWindowManager_Unity.get();
		var top = cuiWindow.makeWindow(null);
		top.RelativeSize = new Vector2f(0.5f, 0.5f);
		var side = cuiWindow.makeWindow(top);
		side.RelativePos = new Vector2f(0.5f, 0.25f);
		side.RelativeSize = new Vector2f(0.5f, 0.5f);
		var box = cuiWindow.makeWindow(side);
		box.Pos = V(10, 10);
		box.Size = V(20, 20);
		wm.setTopWindow(top);
		Player.Frame();
		// Top is half of 1920 by 1080. Side sits at half its width and a quarter of its height,
		// which is 480,135. The box's fixed offset of 10 puts it at 490,145 on screen.
		Assert.Equal(V(960, 540), top.Size);
		Assert.Equal(V(480, 135), side.Pos);
		Assert.Equal(V(480, 270), side.Size);
		Assert.Equal(V(490, 145), box.ScreenPos);

		// At 1000 by 800 the relative values follow (top 500 by 400, side at 250,100). The box
		// keeps its absolute 20 by 20 and lands at 260,110.
		Screen.SetResolution(1000, 800, false);
		Player.Frame();
		Assert.Equal(V(500, 400), top.Size);
		Assert.Equal(V(250, 100), side.Pos);
		Assert.Equal(V(250, 200), side.Size);
		Assert.Equal(V(20, 20), box.Size);
		Assert.Equal(V(260, 110), box.ScreenPos);
	}

	[Fact]
	public void TextControlFitsItsTextAndWidthStylerFollowsWithinRange() {
		cuiWindowManager_Unity wm;
		var top = Top(out wm);
		var caption = dtText.makeText(new dtManager(), "caption", "Hi");
		var label = cuiLabel.makeLabel(top, string.Empty, "Caption");
		label.ExtendWindowToFitText = Defines.WindowDimension.WIDTH;
		label.setText(caption);
		var box = cuiWindow.makeWindow(top);
		box.Size = V(5, 30);
		var styler = new cuiStylerTextWidthSize();
		styler.Source = label;
		styler.Target = box;
		styler.Range = V(50, 100);
		// The default font advances 7 pixels a character.
		Assert.Equal(14, label.Size.x);
		// The styler copies the label's width into the box, clamped to Range. So 14 is raised to
		// 50, 63 is kept, and 22 characters (154 pixels) are cut to 100.
		Assert.Equal(V(50, 30), box.Size);
		caption.RawValue = "Greetings";
		Assert.Equal(63, label.Size.x);
		Assert.Equal(V(63, 30), box.Size);
		caption.RawValue = "Greetings_to_everybody";
		Assert.Equal(154, label.Size.x);
		Assert.Equal(V(100, 30), box.Size);

		// A text control of fixed width grows in height as its text wraps.
		var area = cuiLabel.makeLabel(top, "aaaa bbbb", "Area");
		area.Size = V(70, 1);
		// Nine characters (63 pixels) fit in width 70 on one line of 17. Fourteen characters wrap
		// to a second line, which gives 34.
		Assert.Equal(17, area.Size.y);
		area.Value = "aaaa bbbb cccc";
		Assert.Equal(34, area.Size.y);
	}

	[Fact]
	public void ClickFocusesTheTopmostShownWindowAndReachesItsHandler() {
		cuiWindowManager_Unity wm;
		var top = Top(out wm);
		var back = cuiButton_Unity.makeButton_Unity(top, "Back", "Back");
		back.Pos = V(100, 100);
		back.Size = V(200, 200);
		var front = cuiButton_Unity.makeButton_Unity(top, "OK", "OK");
		front.Pos = V(150, 100);
		front.Size = V(50, 20);
		var clicks = new List<string>();
		back.OnClickDelegate += b => clicks.Add("back");
		front.OnClickDelegate += b => clicks.Add("front");
		front.OnReleaseDelegate += b => clicks.Add("front up");
		var focus = new List<bool>();
		front.onWindowFocus += (w, f) => focus.Add(f);
		Player.Frame();

		// The point lies inside both buttons. Front, added after back, gets the click, the focus
		// and its release handler.
		Click(160, 105);
		Assert.Same(front, wm.FocusedWindow);
		Assert.Equal(new[] { "front", "front up" }, clicks);
		Click(110, 105);
		Assert.Same(back, wm.FocusedWindow);
		Assert.Equal(new[] { true, false }, focus);

		front.Show = false;
		clicks.Clear();
		// With front hidden, the same point reaches back underneath.
		Click(160, 105);
		Assert.Same(back, wm.FocusedWindow);
		Assert.Equal(new[] { "back" }, clicks);
	}

	[Fact]
	public void WidgetMovesAndResizesItsWindowByDragging() {
		cuiWindowManager_Unity wm;
		var top = Top(out wm);
		var target = cuiWindow.makeWindow(top);
		target.Pos = V(400, 300);
		target.Size = V(200, 100);
		var widget = new WYSWidget();
		widget.assign(target);
		Player.Frame();

		// A press at the window's middle followed by a move of 30,20 shifts it from 400,300 to
		// 430,320 and keeps its size.
		TestGame.CastleMouse(500, 350, true);
		TestGame.CastleMouse(500, 350, true);
		TestGame.CastleMouse(530, 370, true);
		TestGame.CastleMouse(530, 370, false);
		Assert.Equal(V(430, 320), target.Pos);
		Assert.Equal(V(200, 100), target.Size);

		// The south-east handle sits at the window's lower right corner.
		TestGame.CastleMouse(635, 425, true);
		// The corner is now at 630,420, so the press at 635,425 takes the handle. Dragging it by
		// 30,20 grows the window from 200 by 100 to 230 by 120 and leaves its position alone.
		TestGame.CastleMouse(665, 445, true);
		TestGame.CastleMouse(665, 445, false);
		Assert.Equal(V(430, 320), target.Pos);
		Assert.Equal(V(230, 120), target.Size);
		Assert.Equal(V(230, 120), widget.SEButton.Pos);
	}

	[Fact]
	public void LayoutModelShowsTheLayoutWithItsTexts() {
		TestGame.Boot();
		var wm = cuiWindowManager_Unity.get();
		string dir = TestGame.TempDir();
		// A fresh uid keeps this text apart from any text another test left in the shared text
		// manager.
		string uid = "title" + Guid.NewGuid().ToString("N");
		File.WriteAllText(Path.Combine(dir, "texts.xml"), "<castle_dynamictext><text><uid>" + uid + "</uid><value>Robot Band</value></text></castle_dynamictext>");
		File.WriteAllText(Path.Combine(dir, "page.xml"), @"<castle_layout>
<window type='cuiWindow' name='Page'><attribute key='RelativeSize' value='1,0.5'/>
  <window type='cuiLabel' name='Title'><attribute key='dtText' value='" + uid + @"'/><attribute key='Pos' value='10,20'/>
    <attribute key='ExtendWindowToFitText' value='WIDTH'/></window>
  <window type='cuiButton' name='Play'><attribute key='Text' value='Play'/><attribute key='RelativePos' value='0.5,0.5'/></window>
  <window type='cuiWindow' name='Underline'><attribute key='Size' value='1,4'/>
    <styler type='cuiStylerTextWidthSize'><attribute key='Target' value='.'/><attribute key='SourcePath' value='../Title'/>
      <attribute key='Range' value='0,500'/></styler></window>
</window></castle_layout>");
		var model = new LayoutModelBase { LayoutPath = Path.Combine(dir, "page.xml"), MainTextPath = Path.Combine(dir, "texts.xml") };
		wm.setTopWindow(model.TopWindow);
		Player.Frame();
		var page = wm.getTopWindow();
		// RelativeSize 1,0.5 gives 1920 by 540, and Play's RelativePos 0.5,0.5 of that gives
		// 960,270.
		Assert.Equal(V(1920, 540), page.Size);
		var title = (cuiTextControl)page.getWindowByPath("Title", false, false);
		Assert.Equal("Robot Band", title.Value);
		Assert.Equal(V(10, 20), title.Pos);
		Assert.Equal(35, title.Size.x);
		var play = Assert.IsAssignableFrom<cuiButton>(page.getWindowByPath("/Page/Play", false, false));
		Assert.Equal("Play", play.Value);
		Assert.Equal(V(960, 270), play.Pos);
		Assert.Equal(35, page.getWindowByName("Underline").Size.x);

		// Setting the raw value refits the title. The Underline's styler reads the title through
		// SourcePath and follows its width within 0 to 500.
		dtManager.getDTManager().getText(uid, false).RawValue = "Robot_Band";
		Assert.Equal(70, page.getWindowByName("Underline").Size.x);
		model.destroy();
		// Destroying the model removes the texts it loaded.
		Assert.False(dtManager.getDTManager().hasText(uid));
	}

	[Fact]
	public void UpdateOnceRunsAQueuedActionOnceOnTheNextFrame() {
		TestGame.Boot();
		var wm = cuiWindowManager_Unity.get();
		int runs = 0;
		Defines.OnWindowUpdate action = () => runs++;
		// The action is added twice from a worker thread. It does not run there, it runs only once
		// on the next frame, and it does not stay queued after that.
		var worker = new Thread(() => { wm.OnUpdateOnce += action; wm.OnUpdateOnce += action; });
		worker.Start();
		worker.Join();
		Assert.Equal(0, runs);
		Player.Frame();
		Assert.Equal(1, runs);
		Player.Frame();
		Assert.Equal(1, runs);
	}
}
