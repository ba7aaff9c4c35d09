// The scenes the game loads by name, built as the editor would have laid them out: the objects,
// tags and names the scripts look up, and the inspector values (the host's to choose).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

public static class Scenes
{
	/// <summary>Registers every scene; the first one is "logo".</summary>
	public static void Register(bool iphone)
	{
		// Register has to run after Engine.Reset, which sets Application.isWebPlayer back to
		// false; iphone gives a 480×320 screen outside the web player, otherwise a 1024×768 web
		// player.
		Screen.width = iphone ? 480 : 1024;
		Screen.height = iphone ? 320 : 768;
		Application.isWebPlayer = !iphone;
		var s = Engine.Scenes;
		s["logo"] = () => Logo(iphone);
		s["scene_preload"] = () => Fill(New("preload").AddComponent<preload_script>());
		s["scene_manager"] = SceneManager;
		s["GUI_menu 1"] = s["GUI_menu 2"] = Menu;
		s["game_manager"] = GameManager;
		s["gui_ingame 1"] = s["gui_ingame 2"] = Hud;
		s["GUI_fin 1"] = s["GUI_fin 2"] = Results;
		for (int i = 1; i <= 3; i++)
		{
			// Each pass gets its own copy because the lambdas would otherwise all share i and,
			// once the loop ends, would all see 4.
			int track = i;
			s["scene_" + i] = () => Track(track);
		}
	}

	/// <summary>
	/// The parent may be a GameObject or any component on one. An inactive object stays out of
	/// Engine.Objects until it is switched on.
	/// </summary>
	static GameObject New(string name, object parent = null, bool active = true)
	{
		var g = new GameObject(name) { active = active };
		if (parent != null) g.transform.parent = Go(parent).transform;
		return g;
	}

	/// <summary>
	/// Anything other than a GameObject or a Component throws InvalidCastException, and null ends
	/// in a NullReferenceException.
	/// </summary>
	static GameObject Go(object o) => o as GameObject ?? ((Component)o).gameObject;

	static GameObject Under(object parent, params object[] children)
	{
		foreach (object c in children) Go(c).transform.parent = Go(parent).transform;
		return Go(parent);
	}

	/// <summary>
	/// The added UIPanelBase is what UIPanelManager looks for among its children when it brings
	/// panels in.
	/// </summary>
	static T Page<T>(T o) { Go(o).AddComponent<UIPanelBase>(); return o; }

	/// <summary>Fills each null public field with a child named after it: a component field gets that
	/// component, an art or sound field a blank placeholder.</summary>
	static T Fill<T>(T b) where T : Component
	{
		// Only public instance fields of the runtime type are seen, and a field that is already
		// set is skipped. So values assigned before the call, such as the menu's row prefabs or
		// the scene manager's text, survive.
		foreach (FieldInfo f in b.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (f.GetValue(b) != null) continue;
			// Fields of other types, such as strings, numbers and arrays, stay as they are. A
			// TextAsset is passed over because it has no parameterless constructor for Activator.
			Type t = f.FieldType;
			if (t == typeof(GameObject)) f.SetValue(b, New(f.Name, b));
			else if (t == typeof(Transform)) f.SetValue(b, New(f.Name, b).transform);
			else if (typeof(Component).IsAssignableFrom(t)) f.SetValue(b, New(f.Name, b).AddComponent(t));
			else if (typeof(Object).IsAssignableFrom(t) && t != typeof(TextAsset)) f.SetValue(b, Activator.CreateInstance(t));
		}
		return b;
	}

	static void Logo(bool iphone)
	{
		GameObject logo = New("logo");
		if (iphone) { logo.AddComponent<logo_serious_iphone_script>(); return; }
		logo.AddComponent<GUITexture>();
		logo.AddComponent<AudioSource>();
		// The film is on the score server's host: the setting points both at this machine.
		var film = logo.AddComponent<logo_serious_script>();
		film.url = film.url.Replace("http://203.0.113.7", scene_manager_script.scoreServer);
	}

	static void SceneManager()
	{
		var m = New("scene_manager").AddComponent<scene_manager_script>();
		// texte.xml must be embedded in the script's assembly. Without it the stream is null, the
		// StreamReader constructor throws, and the scene load stops with that exception.
		using (var r = new StreamReader(typeof(scene_manager_script).Assembly.GetManifestResourceStream("texte.xml")))
			m.texte = new TextAsset(r.ReadToEnd());
		Fill(m);
	}

	static GameObject Row(string name)
	{
		// The row is built in the scene and then taken out of it by MakePrefab, so it is never
		// awoken or updated, and only copies of it live.
		GameObject row = New(name);
		Fill(row.AddComponent<prefab_ligne_script>());
		return Engine.MakePrefab(row);
	}

	static void Menu()
	{
		var f = New("GUI_menu").AddComponent<GUI_functions_script>();
		// These are set before Fill, so Fill keeps the two prefabs instead of adding blank
		// children.
		f.line_prefab = Row("line");
		f.line_prefabSmall = Row("lineSmall");
		Fill(f);
		Under(Page(f.menuName), f.textFld);
		Page(f.menuBase);
		// Fill made any of these that were still null as children of the script's object. Under
		// then moves all nine beneath menuBase.
		var pages = new[] { f.truckPage, f.trackPage, f.startPage, f.truckSelection, f.trackSelection, f.diffSelection, f.panelVide1, f.panelVide2, f.panelVide3 };
		foreach (GameObject p in pages) Page(p);
		Under(f.menuBase, pages);
		Under(f.menuBase, f.SPT_truck, f.wizard, f.msg, f.msgLoading, f.slider1, f.slider2, f.slider3, f.tab1, f.tab2, f.tab3,
			f.raceTab1, f.raceTab2, f.raceTab3, f.truckTab1, f.truckTab2);
		Under(f.wizard, Page(f.panel1), Page(f.panel2), Page(f.panel3));
		Under(f.panel1, f.list1);
		Under(f.panel2, f.list2);
		Under(f.panel3, f.list3);
		f.panelToHide = pages.Concat(new[] { f.panel1.gameObject, f.panel2.gameObject, f.panel3.gameObject }).ToArray();
		f.classementPanelToHide = new[] { f.panel1.gameObject, f.panel2.gameObject, f.panel3.gameObject };
		foreach (var (slider, method) in new[] { (f.slider1, "updateSlider1"), (f.slider2, "updateSlider2"), (f.slider3, "updateSlider3") })
			(slider.scriptWithMethodToInvoke, slider.methodToInvoke) = (f, method);
		f.SPT_truck.AddComponent<guiTruck>();
		f.SPT_truck.AddComponent<PackedSprite>();
		var look = New("menuCamera").AddComponent<SmoothLookAt>();
		look.gameObject.AddComponent<Camera>();
		look.transform.position = new Vector3(0, 3, -10);
		look.target = f.SPT_truck.transform;
		var scroll = Fill(New("backdrop").AddComponent<scroll_script>());
		scroll.move = 100;
		scroll.posX_2 = 1000;
		scroll.posX_3 = 2000;
		foreach (GameObject s in new[] { scroll.spt1, scroll.spt2, scroll.spt3 }) s.AddComponent<PackedSprite>();
	}

	static GameObject Truck(string name, bool player)
	{
		GameObject t = New(name);
		t.layer = 8;
		t.AddComponent<Rigidbody>().mass = 3000;
		var box = t.AddComponent<BoxCollider>();
		box.size = new Vector3(2.5f, 2, 5);
		box.center = new Vector3(0, 0.5f, 0);
		// The player's body child is itself truck_body. The AI truck's is body, with truck_body
		// and truck_lp as its own children.
		GameObject body = New(player ? "truck_body" : "body", t);
		body.AddComponent<Renderer>();
		if (!player)
		{
			New("truck_body", body).AddComponent<Renderer>();
			New("truck_lp", body).AddComponent<Renderer>();
		}
		for (int i = 0; i < 4; i++)
		{
			GameObject w = New(new[] { "wheelFL", "wheelFR", "wheelBL", "wheelBR" }[i], t);
			// Even indices go on the left (x -1) and odd ones on the right, and the first two sit
			// at the front. For example, wheelBR, with i = 3, sits at (1, -0.3, -1.8).
			w.transform.localPosition = new Vector3(i % 2 == 0 ? -1 : 1, -0.3f, i < 2 ? 1.8f : -1.8f);
			w.AddComponent<Renderer>().size = Vector3.one * 0.1f;
		}
		New("partL", t).AddComponent<ParticleEmitter>();
		New("partR", t).AddComponent<ParticleEmitter>();
		return t;
	}

	static GameObject PlayerTruck()
	{
		GameObject t = Truck("truck", true);
		t.tag = "Player";
		var v = t.AddComponent<Vehicle>();
		v.bodyObj = t.transform.Find("truck_body").gameObject;
		v.cockpitObj = New("cockpit", t);
		GameObject wheel = New("steering_wheel", v.cockpitObj);
		wheel.AddComponent<Animation>();
		wheel.AddComponent<SteeringWheelAnimator>();
		v.maxEngineRPM = 5000;
		GameObject prefab = Drive(v, t);
		// The sources are started only after Drive, which runs Fill, so any of them still null
		// before that has by now been created as a child.
		foreach (AudioSource engine in new[] { v.engineIdleSrc, v.engineLowOnSrc, v.engineHighOnSrc, v.engineLowOffSrc }) engine.Play();
		return prefab;
	}

	static GameObject AiTruck()
	{
		GameObject t = Truck("truckIA", false);
		var v = t.AddComponent<vehicleia>();
		v.tabHigh = new[] { t.transform.Find("body").gameObject };
		v.tabLow = new[] { New("body_low", t, false) };
		v.wheelRadius = 0.05f;
		return Drive(v, t);
	}

	/// <summary>The inspector values both truck scripts share (wheels, sparks, gearbox, power); the truck becomes a
	/// prefab with its brake light off. Small wheels (0.05 m) let the game's fixed brake torque stop the truck in a few seconds.</summary>
	static GameObject Drive(dynamic v, GameObject t)
	{
		// v is dynamic so the same member names serve both Vehicle and vehicleia. A member that
		// one of them lacks fails only when its line runs, with a RuntimeBinderException.
		Transform Part(string name) => t.transform.Find(name);
		v.frontWheels = new[] { Part("wheelFL"), Part("wheelFR") };
		v.rearWheels = new[] { Part("wheelBL"), Part("wheelBR") };
		v.partL = Part("partL").gameObject;
		v.partR = Part("partR").gameObject;
		v.gearArray = new[] { 1.4f, 1f, 0.75f, 0.6f, 0.5f };
		v.downgradeGearLimit = 1500f;
		v.upgradeGearLimit = 3500f;
		v.Bikepower = 750f;
		v.steeringreduction = 50f;
		// The cast fixes T at Component, yet Fill reads fields through GetType, so the truck
		// script's own fields are filled.
		Fill((Component)v);
		// brakeObject, if it was null, is one of the children Fill has just made, so this line has
		// to follow Fill.
		v.brakeObject.active = false;
		return Engine.MakePrefab(t);
	}

	static readonly string[] names = { "Max", "Lea", "Tom", "Ines", "Hugo" };
	static readonly Color[] colours = { new Color(1, 0, 0), new Color(0, 0, 1), new Color(0, 1, 0), new Color(1, 1, 0), new Color(1, 0.5f, 0) };

	static void GameManager()
	{
		var g = New("game_manager").AddComponent<game_manager_script>();
		g.playerTruck = PlayerTruck();
		g.iaTruck = AiTruck();
		GameObject cam = New("Main Camera");
		cam.tag = "MainCamera";
		g.mainCamera = cam.AddComponent<Camera>();
		cam.AddComponent<cameraManager>().enabled = false;
		cam.AddComponent<SmoothFollow>().enabled = false;
		cam.AddComponent<internalCam>().enabled = false;
		cam.GetComponent<internalCam>().relativePosition = new Vector3(0, 1.6f, 0.6f);
		g.opposantNumber = 5;
		// Name and colour are paired by index, so the two arrays must be the same length; they
		// have five entries each, matching opposantNumber.
		g.opposants = names.Select((n, i) => new opposant { Name = n, colori = new Material { color = colours[i] } }).ToArray();
		Fill(g);
		// Fill gives mat1 and mat2 blank Material objects unless they were already set. It sets
		// nothing inside them, so the textures are added here.
		g.mat1.mainTexture = new Texture2D();
		g.mat2.mainTexture = new Texture2D();
		foreach (string p in new[] { "3", "2", "1", "GO", "race" }) Page(New(p, g.panelM, false));
	}

	static void Hud()
	{
		var s = New("GUI_inputs").AddComponent<gui_script>();
		Fill(s);
		foreach (GameObject t in new[] { s.gam, s.TotalT, s.LapT, s.LapN, s.Pos, s.PosMax, s.LapMax }) t.AddComponent<SpriteText>();
		s.pack.AddComponent<PackedSprite>();
		Under(s.menu, s.gam, s.pack, s.TotalT, s.LapT, s.LapN, s.Pos, s.PosMax, s.LapMax);
		Page(s.pauseMenu);
		// Only endPanel was created inactive, while the children moved beneath it were active, so
		// the recursive call switches them off as well.
		GameObject end = Page(New("endPanel", s.panMan, false));
		Under(end, s.LBL, s.Name, s.rank, Page(s.med1), Page(s.med2), Page(s.med3));
		end.SetActiveRecursively(false);
		GameObject cam = New("guiCam");
		cam.tag = "guiCam";
		cam.AddComponent<Camera>().enabled = false;
		New("inputs").AddComponent<InputManagerIphone>();
	}

	/// <summary>A loop of waypoints (a circle, of its own radius per track), three checkpoints on it,
	/// six start slots before the line, the skid marks and the preview flight.</summary>
	static void Track(int track)
	{
		// rz equals rx, so every track is a circle: radius 150 for track 1, 125 for track 2 and
		// 175 for track 3.
		float rx = new[] { 150f, 125f, 175f }[track - 1], rz = rx;
		const int count = 120;
		Vector3 At(float a) => new Vector3(rx * Mathf.Cos(a), 0, rz * Mathf.Sin(a));
		// Along faces the derivative of At, the direction of rising angle. At a = 0 it looks along
		// +z.
		Quaternion Along(float a) => Quaternion.LookRotation(new Vector3(-rx * Mathf.Sin(a), 0, rz * Mathf.Cos(a)));
		var road = New("road").AddComponent<BoxCollider>();
		road.size = new Vector3(10000, 1, 10000);
		road.center = new Vector3(0, -0.5f, 0);
		road.material.dynamicFriction = 0.25f;
		GameObject points = New("waypoints");
		// The 120 points lie 3 degrees apart, and wp0 sits at (rx, 0, 0).
		for (int i = 0; i < count; i++) New("wp" + i, points).transform.position = At(2 * Mathf.PI * i / count);
		points.AddComponent<WaypointCollector>();
		GameObject checks = New("checkpoints");
		for (int i = 0; i < 3; i++)
		{
			// Checkpoints are placed at 0, 90 and 180 degrees; on track 1, cp1 sits at (0, 0,
			// 150). Each is turned along the road and is 140 wide across it.
			float a = Mathf.PI * i / 2;
			var cp = New("cp" + i, checks).AddComponent<BoxCollider>();
			cp.isTrigger = true;
			cp.size = new Vector3(140, 10, 4);
			cp.transform.position = At(a);
			cp.transform.rotation = Along(a);
		}
		checks.AddComponent<feeder_checkpoint_script>();
		GameObject slots = New("startPosition");
		slots.tag = "startPosition";
		for (int i = 0; i < 6; i++)
		{
			// i / 2 pairs the slots into rows at 0.06, 0.11 and 0.16 rad behind the line. Scaling
			// by 150/rz makes these arcs 9, 16.5 and 24 m on every track.
			float a = -(0.06f + 0.05f * (i / 2)) * 150 / rz;
			GameObject slot = New("slot" + i, slots);
			slot.transform.rotation = Along(a);
			// The rotation is set first because transform.right depends on it. Even slots go 3 m
			// to the left and odd ones 3 m to the right.
			slot.transform.position = At(a) + slot.transform.right * (i % 2 == 0 ? -3 : 3);
		}
		GameObject marks = New("skidmark");
		marks.tag = "skidmark";
		marks.AddComponent<Skidmarks>();
		var preview = New("preview").AddComponent<trackPreview>();
		GameObject Spot(string name, Vector3 position)
		{
			GameObject spot = New(name, preview);
			spot.transform.position = position;
			return spot;
		}
		// There are two flights, starting at 0.5 and 2.5 rad. Each covers 0.5 rad on a circle 1.3
		// times the track's radius, 20 up, while looking at the track point halfway along.
		preview.previewArray = new[] { 0.5f, 2.5f }.Select((a, i) => new previewPoint
		{
			startPos = Spot("from" + i, At(a) * 1.3f + Vector3.up * 20),
			endPos = Spot("to" + i, At(a + 0.5f) * 1.3f + Vector3.up * 20),
			targetPoint = Spot("look" + i, At(a + 0.25f)),
			processTime = 2
		}).ToArray();
	}

	static void Results()
	{
		var f = New("GUI_fin").AddComponent<GUI_fin_functions_script>();
		f.rewardTab = new[] { 10, 8, 6, 4, 2, 1 };
		f.tabSel = Enumerable.Range(1, 6).Select(i => Page(New("sel" + i, f))).ToArray();
		GameObject table = New("table", f);
		f.msgTab = Enumerable.Range(0, 18).Select(i => New("row" + (i / 3 + 1) + "." + (i % 3 + 1), table).AddComponent<SpriteText>()).ToArray();
		Fill(f);
		Page(f.menuClassement);
		Page(f.menuChampionnat);
		Page(f.menuMail);
		Under(f.menuMail, f.txtFld);
	}
}
