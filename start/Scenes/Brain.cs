// The Brain scene (Scenes.Brain): one channel's brain. BrainManager with its cameras and render texture, the loop
// sequence (BrainSeq, its item prefab and the "add loop" tile), the brain line (BrainNav with the loop sphere, the
// play node and the effect node prefab), the connection lines, the background colour, the effect parameter window
// with its close button, the copy/paste button and the Studio button. Prefabs are blank placeholders under an
// inactive holder, as assets would be.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	static partial void RegisterBrain();
	static partial void RegisterBrain() { builders[(int)Scenes.Brain] = BuildBrainScene; }

	static void BuildBrainScene(Scene scene) {
		var holder = Blank("Prefabs").transform;
		holder.gameObject.SetActive(false);
		Blank("Pool Parent");

		var foreground = Blank("Foreground Cameras").transform;
		var cam = Add<Camera>("Main Camera", foreground);
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0f, 0f, -10f);

		var bg = Add<BrainCamBGColor>("Brain BG Camera");
		bg.cam = bg.gameObject.AddComponent<Camera>();
		bg.brainBGSphere = Blank("Brain Sphere", bg.transform).transform;
		bg.brainBGMat = new Material((Shader)null);
		bg.brainPieceMat = new Material((Shader)null);

		// The brain line runs from the sequence node on the left to its end on the right.
		var nav = Add<BrainNav>("BrainNav");
		// Nodes are tapped through a collider of a loop picture's size (1x2), behind the 1x1 tile (or effect label) that
		// sits in front of their middle: the tile takes taps there, the node above and below it.
		var nodeSize = new Vector3(1f, 2f, 0.5f);
		var seqNode = Add<BrainNavNode>("SeqNode", nav.transform);
		seqNode.node = BrainNav.Nodes.Seq;
		seqNode.gameObject.AddComponent<BoxCollider>().size = nodeSize;
		seqNode.Draggable = false;
		nav.seqNode = seqNode.transform;
		nav.seqNode.position = new Vector3(-6f, 0f, 0f);
		nav.brainLineStart = nav.seqNode;
		nav.brainLineEnd = Blank("LineEnd", nav.transform).transform;
		nav.brainLineEnd.position = new Vector3(6f, 0f, 0f);
		nav.center = Blank("Center", nav.transform).transform;
		var loopNode = Add<BrainNavNode>("LoopNode", nav.transform);
		loopNode.node = BrainNav.Nodes.Loops;
		loopNode.gameObject.AddComponent<BoxCollider>().size = nodeSize;
		loopNode.Draggable = false;
		nav.loopNode = loopNode.transform;
		nav.loopSphere = Add<BrainLoopSphere>("LoopSphere", loopNode.transform);
		// An open sphere's collider (1.5 times its radius) encloses its tags and reaches the nodes beside it: a press goes
		// to a tag or another node along the ray, else to the sphere, which turns in place when dragged. Nodes and tags
		// stay in place when dragged.
		nav.loopSphere.gameObject.AddComponent<SphereCollider>();
		nav.loopSphere.Draggable = false;
		nav.loopSphere.tagPrefab = BrainLoopPrefab(holder);

		var effectNode = Add<BrainNavNode>("EffectNode", holder);
		effectNode.node = BrainNav.Nodes.Effects;
		effectNode.gameObject.AddComponent<BoxCollider>().size = nodeSize;
		effectNode.Draggable = false;
		var effectSphere = Add<BrainEffectSphere>("EffectSphere", effectNode.transform);
		effectSphere.gameObject.AddComponent<SphereCollider>();
		effectSphere.Draggable = false;
		var effect = Add<BrainEffect>("BrainEffect", holder);
		effect.gameObject.AddComponent<BoxCollider>();
		effect.Draggable = false;
		effect.label = Add<TextMesh>("Label", effect.transform);
		effectSphere.tagPrefab = effect.gameObject;
		nav.effectNodePrefab = effectNode.gameObject;

		var connections = Add<BrainConnectionManager>("BrainConnectionManager");
		var line = Add<BrainConnectionLine>("BrainConnectionLine", holder);
		line.gameObject.AddComponent<LineRenderer>();
		line.gameObject.AddComponent<AudioSource>();
		connections.brainConnectionLinePrefab = line.gameObject;

		// The sequence hangs under a parent it scrolls against; items are pooled from the prefab.
		var seq = Add<BrainSeq>("BrainSeq", Blank("SeqParent").transform);
		var item = Add<BrainSeqItem>("BrainSeqItem", holder);
		item.label = Add<TextMesh>("Label", item.transform);
		item.boxCollider = item.gameObject.AddComponent<BoxCollider>();
		item.scaleParent = Blank("Scale", item.transform).transform;
		seq.brainSeqItem = item.gameObject;
		seq.AddLoopBrainSeqItem = Add<AddLoopBrainSeqItem>("AddLoop", seq.transform);
		seq.AddLoopBrainSeqItem.gameObject.AddComponent<BoxCollider>();

		// The 2D UI, BrainManager's uiRoot: hidden while zooming into a loop; the brain's clicks need it shown.
		var canvas = Blank("Canvas 2D").transform;
		var manager = Add<BrainManager>("BrainManager");
		manager.uiRoot = canvas.gameObject;
		manager.brainBGCamera = bg.cam;
		manager.bgCubesRenderTexture = new RenderTexture(64, 32, 0);
		manager.foregroundCamerasParentTransform = foreground;
		manager.completionLabel = Add<ChannelCompletionLabel>("CompletionLabel", canvas);
		manager.completionLabel.label = manager.completionLabel.gameObject.AddComponent<Text>();

		var play = Add<BrainNavNode>("PlaySongButton", canvas);
		play.node = BrainNav.Nodes.PlayButton;
		var playSong = play.gameObject.AddComponent<BrainPlaySong>();
		playSong.node = play;
		playSong.label = Add<Text>("Label", play.transform);
		Button(play.gameObject, playSong.Clicked);
		manager.playSongButton = play.gameObject;
		var studio = Add<LoadStudio>("StudioButton", canvas);
		Button(studio.gameObject, studio.OnClickLoadStudio);

		var window = Add<BrainEffectsParamWindow>("EffectParamWindow", canvas);
		window.effectNameLabel = Add<Text>("EffectName", window.transform);
		window.scrollParent = Blank("Params", window.transform).transform;
		Button(Blank("Close", window.transform), manager.HideEffectsParamWindow);
		var widget = Add<ParamWidget>("ParamWidget", holder);
		widget.label = Add<Text>("Label", widget.transform);
		widget.slider = Add<Slider>("Slider", widget.transform);
		UnityEventTools.AddVoidPersistentListener(widget.slider.onValueChanged, widget.OnValueChange);
		window.paramWidgetPrefab = widget.gameObject;
		manager.effectParamWindowGO = window.gameObject;
		manager.brainEffectsParamWindow = window;

		var copy = Add<BrainCopyEffects>("BrainCopyEffects", canvas);
		copy.copyPasteButton = Add<CopyPasteButton>("CopyPasteButton", copy.transform);
		copy.copyPasteButton.label = Add<Text>("Label", copy.copyPasteButton.transform);
		copy.copyPasteButton.button = copy.copyPasteButton.gameObject.AddComponent<Button>();
		UnityEventTools.AddPersistentListener(copy.copyPasteButton.button.onClick, copy.Clicked);
	}

	// A loop tile: its collider for clicks, its picture and cube background quads, labels, status icon, stars and start/end arrows.
	static GameObject BrainLoopPrefab(Transform holder) {
		var loop = Add<BrainLoop>("BrainLoop", holder);
		loop.gameObject.AddComponent<BoxCollider>();
		loop.Draggable = false;
		loop.loopTexture = BrainQuad("LoopTexture", loop.transform).gameObject;
		loop.cubeBGQuad = BrainQuad("CubeBG", loop.transform);
		loop.cubeBGRenderer = loop.cubeBGQuad.GetComponent<Renderer>();
		loop.creativeLabel = Add<TextMesh>("CreativeLabel", loop.transform);
		loop.scoreLabel = Add<TextMesh>("Score", loop.transform);
		loop.statusQuadSprite = Add<SpriteRenderer>("Status", loop.transform);
		loop.lockedSprite = new Sprite { name = "Locked" };
		loop.unlockedSprite = new Sprite { name = "Unlocked" };
		loop.checkmarkSprite = new Sprite { name = "Checkmark" };
		loop.whiteBG = Blank("WhiteBG", loop.transform);
		loop.stars = new SpriteRenderer[3];
		for (int i = 0; i < 3; i++) {
			loop.stars[i] = Add<SpriteRenderer>("Star " + i, loop.transform);
		}
		loop.startArrow = Blank("StartArrow", loop.transform);
		loop.endArrow = Blank("EndArrow", loop.transform);
		return loop.gameObject;
	}

	static Quad BrainQuad(string name, Transform parent) {
		var go = Blank(name, parent);
		go.AddComponent<MeshFilter>();
		go.AddComponent<MeshRenderer>();
		var quad = go.AddComponent<Quad>();
		quad.material = new Material((Shader)null);
		return quad;
	}
}
