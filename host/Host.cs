// The start: does the Unity player's part on the engine stand-in. It builds each scene's objects, as the engine
// would from the scene files, and feeds the game the commands typed on standard input (see README.md).
using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using UnityEngine;
using Vellazo;

public static class Host
{
	/// <summary>
	/// The optional first argument is the cache folder for progress and PlayerPrefs; without it
	/// Engine.Reset falls back to a Vellazo folder in the system temp path.
	/// </summary>
	public static void Main(string[] args)
	{
		Start(args.Length > 0 ? args[0] : null);
		Run(Console.In);
	}

	// A fresh engine with its cache (the user's progress and PlayerPrefs) in the folder given, then the Loading scene.
	public static void Start(string cachePath = null)
	{
		// Reset must come first: it clears the scene list and every object, so the registrations
		// below start again from index 0 and a second Start in the same process begins fresh.
		Engine.Reset(cachePath);
		// Registration order is build order, so Loading gets index 0, MainMenu 1, Credits 2,
		// Stage1 3 and so on; that index is what OnLevelWasLoaded receives.
		Scene("Loading", Loading);
		Scene("MainMenu", MainMenu);
		Scene("Credits", Credits);
		// All stages share one builder, and only the view, controller and initial-cloud types
		// differ; Stage1 and Stage1Survival pass null, so they get no initial cloud.
		Scene("Stage1", () => Stage(typeof(StageViewController), typeof(StageController), null));
		Scene("Stage2", () => Stage(typeof(Stage2ViewController), typeof(StageControllerStage2), typeof(ClounInitial)));
		Scene("Stage3", () => Stage(typeof(Stage3ViewController), typeof(StageControllerStage3), typeof(ClounInitial3)));
		Scene("Stage1Survival", () => Stage(typeof(Stage1ViewControllerSurvival), typeof(StageControllerStage1Survival), null));
		Scene("Stage2Survival", () => Stage(typeof(Stage2ViewControllerSurvival), typeof(StageControllerStage2Survival), typeof(ClounInitial)));
		Scene("Stage3Survival", () => Stage(typeof(Stage3ViewControllerSurvival), typeof(StageControllerStage3Survival), typeof(ClounInitial3)));
		Scene("Stage4Survival", () => Stage(typeof(Stage4ViewControllerSurvival), typeof(StageControllerStage4Survival), typeof(ClounInitial)));
		Scene("FinGame", FinGame);
		// The Survival scene holds only the stage picker, whose methods are reached through the
		// click command.
		Scene("Survival", () => new GameObject("SurvivalViewController").AddComponent<SurvivalViewController>());
		// LoadLevel only records the name, and the Frame below builds Loading in its end step;
		// Frame runs Start before that step, so Loading's components start on the first command's
		// frame, not here.
		Application.LoadLevel("Loading");
		Engine.Frame();
	}

	// One command a line until the input ends or the game quits.
	public static void Run(TextReader input)
	{
		// Reading stops when input ends or when the game calls Application.Quit, which sets
		// Engine.Quit; any lines left unread are never run.
		string line;
		while (!Engine.Quit && (line = input.ReadLine()) != null) Command(line);
	}

	public static void Command(string line)
	{
		// Everything after a # is dropped, then the line splits into a command word and the
		// trimmed rest as its single argument, so a name may hold spaces; for example 'tap Ball #
		// hit' gives 'tap' and 'Ball'.
		string[] words = line.Split('#')[0].Split(' ', 2, StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
		// Blank and comment-only lines do nothing and run no frame.
		if (words.Length == 0) return;
		string argument = words.Length > 1 ? words[1] : "";
		switch (words[0])
		{
			case "wait":
				// Runs round(seconds / 0.02) frames: 'wait 1' is 50 frames and 'wait 0.01' is 0,
				// because 0.5 rounds to even. Invariant culture makes the dot the decimal mark,
				// and an unparsable number throws out of Command. Run has already framed, so this
				// returns.
				Engine.Run(double.Parse(argument, CultureInfo.InvariantCulture));
				return;
			case "click":
				Click(argument);
				break;
			case "tap":
				var target = GameObject.Find(argument);
				if (target == null)
				{
					Console.WriteLine("nothing named " + argument);
					return;
				}
				// The target's world position goes through the fixed camera to pixels, so an
				// object at the origin is tapped at (400, 240).
				Engine.Tap(Camera.main.WorldToScreenPoint(target.transform.position));
				break;
			case "key":
				// The name must match a KeyCode member exactly, such as Escape; Enum.Parse throws
				// on any other.
				Engine.Press(Enum.Parse<KeyCode>(argument));
				break;
			case "screen":
				// Printing only reads state, so no frame runs.
				PrintScreen();
				return;
			default:
				Console.WriteLine("unknown command: " + line);
				return;
		}
		// Click, tap and key reach this one frame, so the game's Update sees the input before
		// Frame clears it; wait, screen, unknown commands and a missing tap target return before
		// it.
		Engine.Frame();
	}

	// A bound UI button: the public method of the scene's component of that type.
	static void Click(string typeAndMethod)
	{
		// The split is at the last dot, so 'SurvivalViewController.OnButtonClikStage2' names the
		// type SurvivalViewController and the method OnButtonClikStage2; the type is matched on
		// its short name, without namespace.
		int dot = typeAndMethod.LastIndexOf('.');
		// Objects are searched oldest first, and the first component of that type is the one
		// clicked, so if two share a type only the earlier one gets the call.
		foreach (var g in Engine.Objects)
		{
			foreach (var c in g.GetComponents<MonoBehaviour>())
			{
				if (c.GetType().Name != typeAndMethod.Substring(0, dot)) continue;
				try
				{
					// The method is looked up by name among the public members and called without
					// arguments, as a button binding would call it.
					c.GetType().GetMethod(typeAndMethod.Substring(dot + 1)).Invoke(c, null);
				}
				catch (TargetInvocationException e)
				{
					// An exception thrown inside the game's method arrives wrapped; only its inner
					// exception is printed, and the command still goes on to its frame.
					Debug.Log(e.InnerException);
				}
				// Returns after the first match, whether or not the call succeeded.
				return;
			}
		}
		Console.WriteLine("nothing of type " + typeAndMethod.Substring(0, dot));
	}

	static void PrintScreen()
	{
		Console.WriteLine("screen: " + Application.loadedLevelName);
		foreach (var g in Engine.Objects)
		{
			// Each visible control is printed with its object's name and Describe's text, and each
			// audio source shows its clip name only while it is playing.
			foreach (var c in g.GetComponents<dfControl>())
				if (Visible(c)) Console.WriteLine("  " + g.name + ": " + Describe(c));
			foreach (var s in g.GetComponents<AudioSource>())
				if (s.isPlaying) Console.WriteLine("  playing: " + s.clip.name);
		}
	}

	static bool Visible(dfControl control)
	{
		// A control counts as visible only if every ancestor that holds a control is visible too:
		// ButtonRetry stays out of the listing while PanelGameOver is hidden, even though its own
		// flag is true.
		for (var t = control.transform.parent; t != null; t = t.parent)
			if (t.GetComponent<dfControl>() is dfControl panel && !panel.IsVisible) return false;
		return control.IsVisible;
	}

	/// <summary>
	/// A button's text and background sprite are joined and trimmed, so the pause button with no
	/// text prints 'buttons_Pause'; a sprite with no texture prints nothing after the colon, and
	/// other control types print an empty string.
	/// </summary>
	static string Describe(dfControl control) => control switch
	{
		dfLabel label => label.Text,
		dfButton button => (button.Text + " " + button.BackgroundSprite).Trim(),
		dfListbox list => list.ScrollPosition.ToString(CultureInfo.InvariantCulture),
		dfProgressBar bar => bar.Value.ToString(CultureInfo.InvariantCulture),
		dfTextureSprite sprite => sprite.Texture?.name,
		_ => "",
	};

	static void Scene(string name, Action build)
	{
		// The wrapper prints the scene name before building, so each load shows in the output
		// ahead of anything its build or OnLevelWasLoaded prints.
		Engine.AddScene(name, () =>
		{
			Console.WriteLine("scene: " + name);
			build();
		});
	}

	// Scene building: objects, controls and prefabs, and the public fields set by name as a scene file does.
	static void Set(Component component, string field, object value)
	{
		// Fields are looked up by public name, and a name the type lacks is skipped without error.
		component.GetType().GetField(field)?.SetValue(component, value);
	}

	static GameObject Point(string name, float x, float y)
	{
		var point = new GameObject(name);
		point.transform.position = new Vector3(x, y, 0);
		return point;
	}

	/// <summary>
	/// Places the object, sets its layer and gives it a width-by-height box collider, a trigger if
	/// asked; it returns the same object so that calls chain, as in Body(Box(...)).
	/// </summary>
	static GameObject Box(GameObject g, float x, float y, float width, float height, int layer = 0, bool trigger = false)
	{
		g.transform.position = new Vector3(x, y, 0);
		g.layer = layer;
		var box = g.AddComponent<BoxCollider2D>();
		box.size = new Vector2(width, height);
		box.isTrigger = trigger;
		return g;
	}

	static GameObject Body(GameObject g, float gravityScale, bool kinematic = false)
	{
		var body = g.AddComponent<Rigidbody2D>();
		body.gravityScale = gravityScale;
		body.isKinematic = kinematic;
		return g;
	}

	/// <summary>
	/// A null parent leaves the control at the root; a parent links it in the transform tree, so
	/// Visible can check the parent panel.
	/// </summary>
	static T Control<T>(string name, bool visible = true, dfControl parent = null) where T : dfControl
	{
		var control = new GameObject(name).AddComponent<T>();
		control.IsVisible = visible;
		control.transform.parent = parent?.transform;
		return control;
	}

	static dfLabel Label(string name, string text, bool visible = true)
	{
		var label = Control<dfLabel>(name, visible);
		label.Text = text;
		return label;
	}

	static GameObject Ball(string name, string tag, int layer, float gravityScale)
	{
		// Builds a ball prefab: a 0.8-unit box at the origin on the given layer, with a body of
		// the given gravity; as a prefab it stays outside the scene until copied.
		var ball = Body(Box(Engine.Prefab(name), 0, 0, 0.8f, 0.8f, layer), gravityScale);
		ball.tag = tag;
		// The sprite and its texture both carry the prefab's name, so that texture can be told
		// apart by name in screen output.
		ball.AddComponent<SpriteRenderer>().sprite = new Sprite { name = name, texture = new Texture { name = name } };
		return ball;
	}

	static GameObject[] MenuBalls()
	{
		var balls = new GameObject[4];
		// Builds four prefabs, BallMenu0 to BallMenu3, on layer 12 and falling with gravity 1,
		// unlike the stage balls.
		for (int i = 0; i < balls.Length; i++) balls[i] = Ball("BallMenu" + i, "Untagged", 12, 1);
		return balls;
	}

	static void Loading()
	{
		new GameObject("LoadingController").AddComponent<LoadingController>();
		foreach (var name in new[] { "Banner", "BannerGame" })
		{
			// Both banners start hidden with no text and are sized 320 by 50.
			var banner = Label(name, null, false);
			banner.Width = 320;
			banner.Height = 50;
		}
	}

	static void MainMenu()
	{
		// The menu controller sits on a tall trigger box at x = -8, left of the play area.
		var menu = Box(new GameObject("MainMenuController"), -8, 0, 0.5f, 10, 0, true).AddComponent<MainMenuController>();
		menu.ballsMenu = MenuBalls();
		menu.positionBallMenu = new[] { Point("BallMenuPoint1", -1, 5.5f), Point("BallMenuPoint2", 1, 5.5f) };
		// The floor, left wall and leg are kinematic, so they stay put despite their gravity scale
		// of 1.
		menu.Floor = Body(Box(new GameObject("Floor"), 0, -4, 8, 0.5f), 1, true);
		menu.wallsLeft = Body(Box(new GameObject("WallLeft"), -5, 0, 0.5f, 10), 1, true);
		menu.legLeft = Body(Box(new GameObject("LegLeft"), -4, -4, 2, 0.3f), 1, true);
		menu.panelDifficulty = Control<dfPanel>("PanelDifficulty", false);
		// The difficulty button is a child of the hidden difficulty panel, so it is listed only
		// once the panel is shown.
		menu.buttonChangeDifficulty = Control<dfButton>("ButtonDifficulty", true, menu.panelDifficulty);
		menu.buttonSound = Control<dfButton>("ButtonSound");

		var view = new GameObject("MainMenuViewController").AddComponent<MainMenuViewController>();
		view.buttonGoolePlay = Control<dfButton>("ButtonGooglePlay");
		view.buttonGoolePlay.Text = "Google Play";
		view.panelExit = Control<dfPanel>("PanelExit", false);
		// A wide trigger at y = -7, below the floor at -4, carries DestroyBalls.
		Box(new GameObject("DestroyBalls"), 0, -7, 30, 2, 0, true).AddComponent<DestroyBalls>();
	}

	static void Credits()
	{
		new GameObject("CreditsController").AddComponent<CreditsController>().listboxCredits = Control<dfListbox>("ListboxCredits");
	}

	static void FinGame()
	{
		var fin = new GameObject("FinGameController").AddComponent<FinGameController>();
		fin.labelMessage = Label("LabelMessage", null, false);
		fin.ballsMenu = MenuBalls();
		fin.positionBallMenu = new[] { Point("BallMenuPoint1", -1, 5.5f), Point("BallMenuPoint2", 1, 5.5f) };
		new GameObject("FinGameViewController").AddComponent<FinGameViewController>();
		Box(new GameObject("DestroyBalls"), 0, -7, 30, 2, 0, true).AddComponent<DestroyBalls>();
	}

	// A stage: the view object first, so that it starts before the stage controller that calls it.
	static void Stage(Type viewType, Type controllerType, Type initialCloudType)
	{
		var view = new GameObject("StageViewController").AddComponent(viewType);
		// The bar's width must be set before the view's Start reads it as the full size, and the
		// dfTweenFloat must sit on the bar's own object, because the view fetches it from there.
		var lifeBar = Control<dfProgressBar>("ProgressBarLife");
		lifeBar.Width = 200;
		lifeBar.gameObject.AddComponent<dfTweenFloat>();
		Set(view, "progressBarLife", lifeBar);
		Set(view, "progressBarScore", Control<dfProgressBar>("ProgressBarScore"));
		Set(view, "life", Label("LabelLife", null));
		Set(view, "score", Label("LabelScore", null));
		Set(view, "message", Label("LabelMessage", "Ready"));
		// The retry and menu buttons are children of the hidden game-over panel, so screen lists
		// them only after the view shows the panel.
		var panel = Control<dfPanel>("PanelGameOver", false);
		Control<dfButton>("ButtonRetry", true, panel).Text = "Retry";
		Control<dfButton>("ButtonMenu", true, panel).Text = "Menu";
		Set(view, "panelGameOver", panel);
		Set(view, "spriteBall", Control<dfTextureSprite>("SpriteBall"));

		// The stage controller's object is a 1-by-12 trigger at the origin on layer 2.
		var stage = Box(new GameObject("StageController"), 0, 0, 1, 12, 2, true).AddComponent(controllerType);
		// Ten ball prefabs: indexes 0 to 8 are plain untagged balls and index 9 is BadBall, tagged
		// '1'. The white ball, tagged '2', is set apart. All are on layer 8 with no gravity.
		var balls = new GameObject[10];
		for (int i = 0; i < 9; i++) balls[i] = Ball("Ball", "Untagged", 8, 0);
		balls[9] = Ball("BadBall", "1", 8, 0);
		Set(stage, "balls", balls);
		Set(stage, "ballsWhite", Ball("WhiteBall", "2", 8, 0));
		Set(stage, "Clouds", new[] { Cloud("Cloud", null), Cloud("Cloud", null) });
		var ballPoints = new GameObject[5];
		// Five spawn points stacked at x = -8, with y at -3.2, -1.8, -0.4, 1.0 and 2.4, each 1.4
		// apart.
		for (int i = 0; i < ballPoints.Length; i++) ballPoints[i] = Point("BallPoint" + i, -8, -3.2f + 1.4f * i);
		Set(stage, "positionInitialBalls", ballPoints);
		// The cloud points at x = 9.5 lie just past the right edge of the camera's view, which
		// reaches about 8.33.
		Set(stage, "positionInitialClouds", new[] { Point("CloudPoint0", 9.5f, 3.8f), Point("CloudPoint1", 9.5f, 4.5f) });
		var effect = Engine.Prefab("EffectBall");
		effect.AddComponent<ParticleSystem>();
		// Renderer copies its material, so each copy of the effect gets a material of its own.
		effect.AddComponent<Renderer>().material = new Material(Shader.Find("Particles/Alpha Blended"));
		effect.AddComponent<DestroyEffectBalls>();
		Set(stage, "EffectBall", effect);
		Set(stage, "label", Label("LabelSpeed", null));
		var pause = Control<dfButton>("ButtonPause");
		pause.BackgroundSprite = "buttons_Pause";
		Set(stage, "buttonPause", pause);
		Set(stage, "labelPause", Label("LabelPause", "Pause", false));
		// Only stages given an initial cloud type get cloudInitial and its point at (5, 4); on the
		// others these fields are not set here.
		if (initialCloudType != null)
		{
			Set(stage, "cloudInitial", Cloud("CloudInitial", initialCloudType));
			Set(stage, "cloudInitialPosition", Point("CloudInitialPoint", 5, 4));
		}
		// A 17-by-11 trigger at the origin, slightly larger than the camera's 16.7-by-10 view.
		Box(new GameObject("DestroyCloud"), 0, 0, 17, 11, 2, true).AddComponent<DestroyCloud>();
	}

	static GameObject Cloud(string name, Type script)
	{
		// Builds a cloud prefab: a 2-by-1 box on layer 9 with a body that has no gravity, plus the
		// given script if there is one.
		var cloud = Body(Box(Engine.Prefab(name), 0, 0, 2, 1, 9), 0);
		if (script != null) cloud.AddComponent(script);
		return cloud;
	}
}
