// The host: does what the engine's player and the scenes' inspectors would do. It builds the
// Loading and GamePlay scenes, runs the frame loop and reads commands, one a line (see README.md),
// printing what the player would see and hear.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using GameGlobalInfo;

/// <summary>
/// Not applied to Main, since the line above is unnumbered.
/// </summary>
public static class Host {
	/// <summary>
	/// Order matters: BuildGamePlay sets the first three clips to loop and the rest to play once,
	/// and Show reports the last clip in this list that is playing.
	/// </summary>
	static string[] clips = { "PlayerWalk", "LeftRound", "RightRound", "Eat", "Jump", "Death" };
	/// <summary>
	/// Indexed in step with the quota arrays in BuildGamePlay, so kind k uses quotas[k]; each name
	/// plus "Man" or "Woman" becomes a target's name and tag, such as "SwimMan".
	/// </summary>
	static string[] kinds = { "Swim", "Boat", "Yacht", "Beach", "House" };
	/// <summary>
	/// Set only when GamePlay is built; a later scene load marks it destroyed, so `if (whale)` is
	/// false in any other scene although the reference stays.
	/// </summary>
	static GameObject whale;
	static PlayerController player;
	/// <summary>
	/// The one TouchController that the "stick" command writes to; PlayerController and KillScript
	/// are given this same component.
	/// </summary>
	static TouchController stick;
	static List<GameObject> shown = new List<GameObject>();	// windows and panels that show lists
	static GUITexture guiTexture;
	static GUIText guiText;

	public static void Main(string[] args) {
		// Both arguments must be present to be used, so "Host 400 240" sets the screen size and a
		// single argument is ignored in favour of 800x480.
		Start(args.Length > 1 ? int.Parse(args[0]) : 800, args.Length > 1 ? int.Parse(args[1]) : 480);
		string line;
		// Stops at end of input or once a script has called Application.Quit.
		while (!Engine.quit && (line = Console.ReadLine()) != null) {
			try {
				Do(line);
			} catch (Exception e) {
				// SendMessage reaches scripts through reflection, which wraps their exceptions in
				// TargetInvocationException, so the inner message is the one printed.
				Console.WriteLine("error: " + (e.InnerException ?? e).Message);
			}
		}
	}

	public static void Start(int width, int height) {
		Screen.SetResolution(width, height, false);
		Engine.quit = false;
		// Engine.Load looks up scene builders here by name; a name with no builder loads an empty
		// scene.
		Engine.levels["Loading"] = delegate { new GameObject("Loading").AddComponent<LoadingScript>(); };
		Engine.levels["GamePlay"] = BuildGamePlay;
		// LoadLevel only records the pending name; the direct Load that follows builds Loading at
		// once, so Start returns with a scene ready. Calling Start again destroys the current
		// scene and starts over.
		Application.LoadLevel("Loading");
		Engine.Load();
	}

	public static void Do(string line) {
		// Words are split on single spaces, so a double space yields an empty word, and a missing
		// word throws IndexOutOfRangeException, which Main prints as an error.
		string[] w = line.Trim().Split(' ');
		switch (w[0]) {
		case "wait":
			// Seconds become 60 fps frames, rounded, with at least one: "wait 0.5" runs 30 frames
			// and "wait 0.001" runs 1.
			int frames = Math.Max(1, (int)Math.Round(Number(w[1]) * 60));
			for (int i = 0; i < frames && !Engine.quit; i++) Engine.Frame(1 / 60f);
			break;
		case "stick":
			stick.horizontal = Number(w[1]);
			stick.vertical = Number(w[2]);
			break;
		// The key is held for the next frame only, because Engine.Frame clears the key list when
		// it ends; a name that is not a KeyCode member throws.
		case "key": Engine.keys.Add((KeyCode)Enum.Parse(typeof(KeyCode), w[1])); break;
		// Calls the named method on every behaviour of the whale, with a null argument.
		case "tap": ToWhale(w[1], null); break;
		case "enter": ToWhale("OnTriggerEnter", Find(w[1]).GetComponent<Collider>()); break;
		case "hit": ToWhale("OnCollisionEnter", Contact(w[1])); break;
		case "leave": ToWhale("OnCollisionExit", Contact(w[1])); break;
		// The object is active, tagged with its own name, carries a collider and has no parent; it
		// stays until the next scene load.
		case "put":
			GameObject o = Make(w[1], true, null);
			o.tag = w[1];
			o.AddComponent<Collider>();
			o.transform.position = new Vector3(Number(w[2]), Number(w[3]), Number(w[4]));
			break;
		case "show": Show(); break;
		case "":
			break;
		default:
			if (!w[0].StartsWith("#")) Console.WriteLine("unknown command: " + line);
			break;
		}
	}

	static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	static void ToWhale(string methodName, object value) {
		if (whale) whale.SendMessage(methodName, value);
		else Console.WriteLine("no whale in " + Application.loadedLevelName);
	}

	static GameObject Find(string tag) {
		// Only active objects with that tag are searched, and the first one in scene order that
		// has a collider is returned.
		foreach (GameObject o in GameObject.FindGameObjectsWithTag(tag))
			if (o.GetComponent<Collider>() != null) return o;
		throw new ArgumentException("nothing tagged " + tag);
	}

	static Collision Contact(string tag) {
		Collision c = new Collision();
		c.gameObject = Find(tag);
		return c;
	}

	static void Show() {
		// The level is shown one-based, so selLevelNo 0 prints "level 1".
		Console.WriteLine("scene " + Application.loadedLevelName + ", level " + (GlobalInfo.selLevelNo + 1) + ", timeScale " + Time.timeScale + ", MaxLevel " + GlobalInfo.getMaxLevel());
		if (!whale) return;
		Animation anim = whale.GetComponent<Animation>();
		string clip = "none";
		foreach (string c in clips)
			if (anim.IsPlaying(c)) clip = c + " x" + anim[c].speed;
		Console.WriteLine("whale " + whale.transform.position + " facing " + whale.transform.forward + ", clip " + clip);
		// markers is the count of rects drawn in the last frame's OnGUI, because Engine.Frame
		// clears and refills GUI.drawn on every frame.
		Console.WriteLine("time bar " + player.timeSlider.value.ToString("F2", CultureInfo.InvariantCulture)
			+ ", fade " + player.fadePlane.renderer.material.color.a.ToString("F2", CultureInfo.InvariantCulture) + ", markers " + GUI.drawn.Count);
		string names = "";
		foreach (GameObject o in shown)
			if (o.activeSelf) names += " " + o.name;
		Console.WriteLine("shown:" + names);
		// Labels appear only while they are active in the hierarchy and have text; Label() creates
		// them inactive, so they stay hidden until a script activates them.
		foreach (GameObject o in Engine.scene) {
			UILabel label = o.GetComponent<UILabel>();
			if (label != null && label.text != null && o.activeInHierarchy) Console.WriteLine("label " + o.name + ": " + label.text);
		}
		Console.WriteLine("gui: inset " + guiTexture.pixelInset + ", offset " + guiText.pixelOffset + ", font " + guiText.fontSize);
	}

	/// <summary>
	/// The constructor already adds the object to Engine.scene; a parent affects activeInHierarchy
	/// only, never position.
	/// </summary>
	static GameObject Make(string name, bool active, GameObject parent) {
		GameObject o = new GameObject(name);
		o.SetActive(active);
		if (parent != null) o.transform.parent = parent.transform;
		return o;
	}

	/// <summary>
	/// The window is created inactive and recorded in shown, so Show lists it once a script
	/// activates it.
	/// </summary>
	static GameObject Window(string name) {
		GameObject o = Make(name, false, null);
		shown.Add(o);
		return o;
	}

	static UILabel Label(string name) { return Make(name, false, null).AddComponent<UILabel>(); }

	static T Part<T>(string name) where T : Component, new() { return Make(name, true, null).AddComponent<T>(); }

	static AudioClip Clip(string name) {
		AudioClip c = new AudioClip();
		c.name = name;
		return c;
	}

	// What the GamePlay scene's inspectors hold: every public field of PlayerController and KillScript.
	static void BuildGamePlay() {
		// Each GamePlay build (retry, next level) makes new windows, and the old ones were
		// destroyed by the load.
		shown.Clear();
		whale = new GameObject("Whale");
		player = whale.AddComponent<PlayerController>();
		KillScript kill = whale.AddComponent<KillScript>();
		whale.AddComponent<Rigidbody>();
		player.playerAnimation = whale.AddComponent<Animation>();
		for (int i = 0; i < clips.Length; i++) {
			AnimationClip c = new AnimationClip();
			// i < 3 covers PlayerWalk, LeftRound and RightRound.
			c.wrapMode = i < 3 ? WrapMode.Loop : WrapMode.Once;
			player.playerAnimation.AddClip(c, clips[i]);
		}
		// The chained assignment gives the host, PlayerController and KillScript one shared
		// TouchController.
		stick = player.myTouchController = kill.myTouchController = Part<TouchController>("TouchController");
		kill.playerCtl = player;

		// Five level sets, each with quota "…Man" targets and one "…Woman" target of every kind it asks for.
		int[][] quotas = { GlobalInfo.swimmanKills, GlobalInfo.boatmanKills, GlobalInfo.yachtmanKills, GlobalInfo.beachmanKills, GlobalInfo.housemanKills };
		player.levelSets = new GameObject[5];
		player.playerStartPositions = new Transform[5];
		for (int level = 0; level < 5; level++) {
			// Every level set starts inactive; the "man" children under it are inactive with it.
			player.levelSets[level] = Make("Level" + (level + 1), false, null);
			player.playerStartPositions[level] = Make("Start" + (level + 1), true, null).transform;
			// Start points are 1000 units apart on x, so level 2's start is at (1000, 0, 0) and
			// the sets never overlap.
			player.playerStartPositions[level].position = new Vector3(level * 1000, 0, 0);
			for (int k = 0; k < kinds.Length; k++)
				for (int n = 0; quotas[k][level] > 0 && n <= quotas[k][level]; n++) {
					GameObject target = Make(kinds[k] + (n < quotas[k][level] ? "Man" : "Woman"), true, player.levelSets[level]);
					target.tag = target.name;
					// Kind k sits at x offset k*2-4 (-4 to 4) and row n at z = 10+2n, so for level
					// 0 the third SwimMan is at (-4, 0, 14).
					target.transform.position = new Vector3(level * 1000 + k * 2 - 4, 0, 10 + n * 2);
					target.AddComponent<Collider>();
					ManScript man = target.AddComponent<ManScript>();
					// Each target gets a child tagged TargetMan at the same position.
					man.man = Make("man", true, target);
					man.man.tag = "TargetMan";
					man.man.transform.position = target.transform.position;
				}
		}

		player.scorePos1 = Make("scorePos1", true, null).transform;
		player.scorePos2 = Make("scorePos2", true, null).transform;
		player.swimmanScore = Label("swimmanScore");
		player.boatmanScore = Label("boatmanScore");
		player.yachtmanScore = Label("yachtmanScore");
		player.beachmanScore = Label("beachmanScore");
		player.housemanScore = Label("housemanScore");
		// The "Pos" fields point at the same objects as the labels.
		player.swimmanScorePos = player.swimmanScore.gameObject;
		player.boatmanScorePos = player.boatmanScore.gameObject;
		player.yachtmanScorePos = player.yachtmanScore.gameObject;
		player.beachmanScorePos = player.beachmanScore.gameObject;
		player.housemanScorePos = player.housemanScore.gameObject;
		player.LevelLabel = Label("LevelLabel");

		// Active from the start and listed first in shown, so normal play prints "shown:
		// uiControlls TouchController".
		player.uiControlls = kill.uiControlls = Make("uiControlls", true, null);
		shown.Add(player.uiControlls);
		shown.Add(stick.gameObject);
		player.pauseWin = Window("pauseWin");
		player.exitWin = Window("exitWin");
		player.FailedWin = kill.FailedWin = Window("FailedWin");
		player.CongratWin = kill.CongratWin = Window("CongratWin");
		kill.lastCongratWin = Window("lastCongratWin");
		player.mainpanel = Window("mainpanel");
		player.jiankangpanel = Window("jiankangpanel");
		kill.renwupanel = Window("renwupanel");
		player.waterParticle = Window("waterParticle");
		// Parented under their windows, so they are active in the hierarchy only while that window
		// is.
		kill.congswimScoreLabel = Make("congswimScoreLabel", true, kill.CongratWin).AddComponent<UILabel>();
		kill.lastCongswimScoreLabel = Make("lastCongswimScoreLabel", true, kill.lastCongratWin).AddComponent<UILabel>();
		player.timeSlider = kill.timeSlider = Part<UISlider>("timeSlider");
		player.fadePlane = kill.fadePlane = Make("fadePlane", true, null);
		// The Renderer gives the fade plane a material whose alpha Show prints as "fade".
		player.fadePlane.AddComponent<Renderer>();

		kill.bloodPaticle = Part<ParticleSystem>("bloodPaticle");
		kill.killWaterPaticle = Part<ParticleSystem>("killWaterPaticle");
		kill.deckPaticle = Part<ParticleSystem>("deckPaticle");
		player.gameAudioSource = Part<AudioSource>("gameAudioSource");
		player.gameAudioSource.clip = Clip("music");
		kill.whaleAudio = Part<AudioSource>("whaleAudio");
		kill.killAudioSrc = Part<AudioSource>("killAudioSrc");
		player.breakSound = kill.breakSound = Clip("breakSound");
		player.playerVoice = Clip("playerVoice");
		kill.deaManVoice = Clip("deaManVoice");
		kill.deaWomanVoice = Clip("deaWomanVoice");
		player.TargetTexture = new Texture2D(64, 64);

		Camera cam = Part<Camera>("Main Camera");
		cam.gameObject.tag = "MainCamera";
		// Placed 2 up and 10 back from the selected start, so selLevelNo must be 0 to 4 or the
		// array index throws.
		cam.transform.position = player.playerStartPositions[GlobalInfo.selLevelNo].position + new Vector3(0, 2, -10);

		// A GUI root laid out for 800x480.
		GameObject gui = Make("GUI", true, null);
		gui.AddComponent<GuiScale>();
		// These values are laid out for 800x480; Show prints them as they stand after the scripts
		// have run.
		guiTexture = Make("GUITexture", true, gui).AddComponent<GUITexture>();
		guiTexture.pixelInset = new Rect(10, 20, 100, 50);
		guiText = Make("GUIText", true, gui).AddComponent<GUIText>();
		guiText.pixelOffset = new Vector2(40, 60);
		guiText.fontSize = 20;

		// The three props share one position; their tags let "hit Plane", "enter Building" and
		// "enter Deck" find them.
		foreach (string prop in new string[] { "Plane", "Building", "Deck" }) {
			GameObject o = Make(prop, true, null);
			o.tag = prop;
			o.AddComponent<Collider>();
			o.transform.position = new Vector3(0, -5, 50);
		}
	}
}
