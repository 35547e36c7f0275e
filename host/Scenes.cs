/*
 * Builds the splash screen and the play level in code. Register hands each builder to Engine by
 * scene name, and Engine.LoadScene runs it with building set, so no Awake fires until the whole
 * builder has returned and the root trees are awoken. Each builder starts with Begin, which clears
 * the per-build caches of root objects and materials. Obj finds or creates every level of a
 * slash-separated path, and Add attaches one new component and applies its settings through a
 * callback; the other helpers are built from these two. Within one build a path always resolves to
 * the same object, so later calls can reach objects made earlier, as TaskMgr is given the
 * scrapbook label.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The two scenes, built in code as the editor would have saved them: objects, components and inspector values.
// Objects are made in an order that lets each Awake and Start find what it looks up.
public static class Scenes
{
	/// <summary>
	/// Register passes these names to Engine.RegisterScene, and loading either name later runs the
	/// matching builder.
	/// </summary>
	public const string Splash = "Splash", Level = "Qtest3Arena";
	/// <summary>
	/// Prefixes are joined by plain concatenation: UI and Menu end in a slash and Inv does not, so
	/// its children are written Inv + "/name"; for example Menu + "MenuStart" gives
	/// "UIRootv362/UICamera/Menu/MenuStart".
	/// </summary>
	const string UI = "UIRootv362/UICamera/", Menu = UI + "Menu/", Inv = UI + "Inventory_Root", Bubble = "dialogPanel2/bubble/";

	/// <summary>
	/// The inventory loop in BuildLevel labels slot i with ItemNames[i] for i from 0 to 14, so the
	/// array needs at least fifteen entries.
	/// </summary>
	static readonly string[] ItemNames = { "Pebble", "Feather", "Flower", "Shell", "Starfish", "Pearl", "Coral", "Sand dollar",
		"Bottle", "Map piece", "Key", "Lantern", "Rope", "Fish", "Star" };

	/// <summary>
	/// Top-level objects by name: a root has no parent to Find it under, so Obj looks it up here.
	/// </summary>
	static Dictionary<string, Transform> roots;
	/// <summary>
	/// Materials by name for the current build, so every object given the same material name shares
	/// one Material.
	/// </summary>
	static Dictionary<string, Material> mats;

	public static void Register()
	{
		Engine.RegisterScene(Splash, BuildSplash);
		Engine.RegisterScene(Level, BuildLevel);
	}

	static void BuildSplash()
	{
		// Fresh caches, so paths resolve only to objects of this build and never to roots left
		// from an earlier one.
		Begin();
		// The MainCamera tag is what Camera.main searches for among enabled cameras.
		Obj("Main Camera").tag = "MainCamera";
		Add<Camera>("Main Camera");
		// The logo starts with alpha 0 and disabled, and View reports a GUITexture only while it
		// is enabled.
		Add<GUITexture>("SplashLogo", g => { g.color = new Color(0.5f, 0.5f, 0.5f, 0f); g.enabled = false; });
		Add<TextureFade>("SplashLogo");
		Add<GameStart>("GameStart");
	}

	static void BuildLevel()
	{
		Begin();
		// Add returns the new Light, so its transform is tilted at once: 50 degrees about x and 30
		// about y.
		Add<Light>("Lights/TheSun", l => l.color = C(1f, 0.95f, 0.85f)).transform.localRotation = Quaternion.Euler(50f, 30f, 0f);
		// A culling mask of 1 has only bit 0 set, so View prints this light as not on the player
		// unless the Player layer is layer 0.
		Add<Light>("Lights/Interiorlight", l => { l.color = C(1f, 0.8f, 0.5f); l.cullingMask = 1; });
		Add<Light>("Lights/DiscoLight");
		Add<Rotayshun>("Lights/DiscoLight", r => r.duration = 2f);

		// Box centres the box at pos with size as its scale, so the Meadow spans x from -200 to 30
		// and the Beach from 30 to 200, both with their top face at y 0.
		Box("Meadow", V(-85f, -0.5f, 0f), V(230f, 1f, 400f), "grass", "Ground", "Grass");
		Box("Beach", V(115f, -0.5f, 0f), V(170f, 1f, 400f), "sand", "Ground", "Sand");
		// Centre y 6 and height 12 put the Hill's top at y 12, the height of PeakTarget at the
		// same x and z.
		Box("Hill", V(-30f, 6f, 35f), V(16f, 12f, 16f), "rock", "Ground", "Rock");
		Box("Wall", V(0f, 10f, -25f), V(30f, 20f, 1f), "wall", "CameraOcclusion");
		// solid is false, so the house is drawn with no collider of its own; the camera blocker
		// and the trigger are separate boxes.
		Box("house1", V(-25f, 3f, 0f), V(8f, 6f, 8f), "catmoufbuildnans1", solid: false);
		Add<Animator>("house1");
		Box("house1camera", V(-25f, 7f, 0f), V(9f, 2f, 9f), null, "CameraOcclusion");
		Box("house1trigger", V(-25f, 2f, 0f), V(8f, 4f, 8f), null, solid: false);
		// The callback runs right after AddComponent and Box added no collider here, so a
		// BoxCollider must already be on house1trigger by then; the NavMeshAgent read on Player
		// and the collider in Target rest on the same condition.
		Add<BuildingAnimation>("house1trigger", b => { b.UseCollider = b.InteriorLightingForPlayer = true; b.GetComponent<BoxCollider>().isTrigger = true; });

		// Npc builds body and collider, then hands the new InterActObject to the given dialog
		// action.
		Npc("Tom", V(-8f, 0f, 12f), "npcs", 2f, Dialogs.Tom);
		Add<NPCAnimation>("Tom");
		Npc("Elder", V(8f, 0f, 12f), "npcs", 2f, Dialogs.Elder);
		Add<EndGame>("Elder");
		Npc("Flower", V(4f, 0f, 6f), "catmoufobjects1", 1f, Dialogs.Flower);
		Add<ItemPickup>("Flower", p => p.EaseType = GoEaseType.BackIn);
		// The target's collider is size by 2 by size, centred 1 up, so VillageTarget covers x 4 to
		// 8, y 0 to 2 and z -8 to -4.
		Target("VillageTarget", V(6f, 0f, -6f), 4f, MapSphere.MapTarget.MeowVillage);
		Target("PeakTarget", V(-30f, 12f, 35f), 6f, MapSphere.MapTarget.GuineaPeak);

		Mesh("Signpost", "signs", -3f, 1f, 3f);
		Add<FaceCamera>("Signpost");
		Mesh("Sparkle", "sparkle", 0f, 1f, 3f);
		Add<AutoDestruct>("Sparkle");
		Box("GizmoBox", V(0f, 0.5f, -3f), Vector3.one, "gizmo");
		Add<AutoDestructRender>("GizmoBox");
		Obj("MinimapTL", -10f, 5f, 20f);
		Obj("MinimapBR", 10f, 0f, 20f);
		// Obj inside the callback returns the two corners just made, because a path resolves to
		// the same object within a build.
		Add<UIViewport>("MinimapCam", v => { v.topLeft = Obj("MinimapTL").transform; v.bottomRight = Obj("MinimapBR").transform; });

		GameObject player = Obj("Player");
		player.tag = "Player";
		player.layer = L("Player");
		// A 1 by 2 by 1 collider centred 1 up spans y 0 to 2 from the player's feet.
		Add<BoxCollider>("Player", b => { b.center = V(0f, 1f, 0f); b.size = V(1f, 2f, 1f); });
		Add<AudioSource>("Player", a => a.playOnAwake = false);
		// Grounds fills the five per-ground colour and clip fields by reflection; with "step_" the
		// Grass clip is named "step_grass".
		KyaraController k = Add<KyaraController>("Player", c => { c.NotificationForHandstand = 3; Grounds(c, "step_"); });
		// Speed and acceleration are copied from the controller only after its callback has run.
		player.GetComponent<NavMeshAgent>().speed = k.RunSpeed;
		player.GetComponent<NavMeshAgent>().acceleration = k.RunAcceleration;
		Add<FootstepEvents>("Player");
		// The mesh sits 1 up with height 2, the same span as the collider.
		Mesh("Player/PlayerMesh", "mya", 0f, 1f, 0f).transform.localScale = V(0.8f, 2f, 0.8f);
		Obj("Player/_normalCam", 0f, 1f, 0f);
		Obj("Player/_zoomedCam", 0f, 1.5f, 0f);
		Obj("Player/_dialogCam", 0f, 1.5f, 0f);
		k.dustClouds = Particles("Player/DustClouds", "dust");
		Particles("Player/TeleportParticles", "teleport");

		Add<Camera>("UIRootv362/UICamera");
		// Anim makes the first listed clip, MenuUp, the default one.
		Anim(Menu, ("MenuUp", 0.5f), ("MenuDown", 0.5f));
		Add<MenuController>(Menu);
		// Each spec is "child path=text"; Buttons spaces them 60 apart from y 150 down, here 150,
		// 90, 30 and -30.
		Buttons(Menu + "MenuStart", "START_Newgamebutton=New game", "START_Loadgamebutton=Load game", "START_Optionsbutton=Options", "START_Quitbutton=Quit");
		Buttons(Menu + "MenuRestart", "RST_Resumegamebutton=Resume", "RST_Newgamebutton=New game", "RST_Loadgamebutton=Load game",
			"RST_Optionsbutton=Options", "RST_Quitbutton=Quit");
		Buttons(Menu + "MenuOptions", "OPT_Videobutton=Video", "OPT_Helpbutton=Help", "OPT_Creditsbutton=Credits", "OPT_Backbutton=Back");
		Buttons(Menu + "MenuHelp", "HelptextUparrow=Up", "HelptextDownarrow=Down", "HELP_Backbutton=Back");
		Label(Menu + "MenuHelp/HelpClippingPanel/HelpContentPanel", "Click the ground to walk there, or hold the button to keep walking. "
			+ "Click someone to talk. Click yourself for the inventory. Scroll out for the map. Right-drag or the arrow keys turn the view.");
		Buttons(Menu + "MenuCredits", "CreditsUparrow=Up", "CreditsDownarrow=Down", "Credits_Backbutton=Back");
		Label(Menu + "MenuCredits/CreditsClipPanel/CreditsContentPanel", "A small adventure by the seaside. Thank you for playing!");
		// A spec path may hold a slash, which makes an intermediate object, here Load_Fileselect
		// under MenuLoadgame.
		Buttons(Menu + "MenuLoadgame", "Load_Fileselect/FileselectUparrow=Up", "Load_Fileselect/FileselectDownarrow=Down",
			"Load_Playbutton=Play", "Load_Deletebutton=Delete", "Load_Backbutton=Back");
		// View leaves empty labels out until their text is set.
		Label(Menu + "MenuLoadgame/Load_Fileselect/Fileselectlabel", "");
		Label(Menu + "MenuLoadgame/Load_Fileselect/Datelabel", "", 0f, -40f);
		Buttons(Menu + "MenuVideo", "OPT_ResolutionSetting/ResolutionUparrow=Up", "OPT_ResolutionSetting/ResolutionDownarrow=Down",
			"OPT_QualitySetting/QualityUparrow=Up", "OPT_QualitySetting/QualityDownarrow=Down", "OPT_TogglebuttonFullscreen=Fullscreen", "VID_Backbutton=Back");
		Label(Menu + "MenuVideo/OPT_ResolutionSetting/Resolutionlabel", "");
		Label(Menu + "MenuVideo/OPT_QualitySetting/Qualitylabel", "");
		Label(Menu + "MenuVideo/OPT_TogglebuttonFullscreen/MenutextOff", "Off");
		Label(Menu + "MenuVideo/OPT_TogglebuttonFullscreen/MenutextOn", "On");
		Buttons(Menu + "MenuPrompt", "PMT_Confirmbutton=Yes", "PMT_Backbutton=No");
		Label(Menu + "MenuPrompt/Promptlabel", "", 0f, 250f);
		// MenuButton starts at y -600: at the 1280 by 720 size that Engine.Reset sets, that is
		// beyond the half height of 360, so View counts it off screen until the tween brings it to
		// -300.
		Slide(UI + "MenuButton", "Menu", V(560f, -600f, 0f), V(560f, -300f, 0f));

		// Scale zero hides the inventory and everything under it, since View skips anything whose
		// world x scale is near 0; the TweenScale grows it from zero.
		Obj(Inv).transform.localScale = Vector3.zero;
		Add<TweenScale>(Inv, t => { t.from = Vector3.zero; t.duration = 0.3f; });
		Add<UIPlayTween>(Inv);
		Obj(Inv + "/inventorygrid", -250f, 150f, 0f);
		// The grid starts at (-250, 150) with 250 by 150 cells, three to a row, so fifteen slots
		// fill five rows.
		Add<UIGrid>(Inv + "/inventorygrid", g => { g.cellWidth = 250f; g.cellHeight = 150f; g.maxPerLine = 3; });
		// Each slot gets a turn to 90 degrees and a shrink to zero, both in 0.3 seconds, and a
		// label such as inventoryitem3/button3 reading Shell.
		for (int i = 0; i < 15; i++)
		{
			string item = Inv + "/inventorygrid/inventoryitem" + i;
			Add<TweenRotation>(item, t => { t.to = V(0f, 0f, 90f); t.duration = 0.3f; });
			Add<TweenScale>(item, t => { t.to = Vector3.zero; t.duration = 0.3f; });
			Label(item + "/button" + i, ItemNames[i]);
		}
		Label(Inv + "/Itemdescriptionlabel", "", 0f, -200f);
		Slide(Inv + "/inventory_close_btn", "Close", V(500f, 1000f, 0f), V(500f, 250f, 0f));
		Slide(Inv + "/Inventoryarrowleft", "<", V(-1000f, 0f, 0f), V(-550f, 0f, 0f));
		Slide(Inv + "/Inventoryarrowright", ">", V(1000f, 0f, 0f), V(550f, 0f, 0f));
		// Only the scrapbook button is passed shown, so it starts at its on-screen place (-500,
		// -300).
		Slide(Inv + "/scrapbook_btn", "Scrapbook", V(-500f, -1000f, 0f), V(-500f, -300f, 0f), true);
		Add<UIPlayTween>(Inv + "/scrapbook_btn");
		Label(Inv + "/scrapbook_btn/Scrapbooklabel", "", 0f, 60f);

		Obj(UI + "notifications", 0f, 250f, 0f);
		// View multiplies the notification label's alpha by this TweenAlpha's value.
		Add<TweenAlpha>(UI + "notifications", t => { t.from = 0f; t.duration = 0.5f; });
		Label(UI + "notifications/notificationlabel", "");
		Add<UITexture>(UI + "notifications/notificationtexture");
		Add<UITexture>(UI + "FadeOverlay");
		Add<TextureFadeNGUI>(UI + "FadeOverlay");
		Label(UI + "creditspanel/CreditsText", "Made by the seaside crew. Music, pictures and stories with love. The end.");
		// Switched off after its label is made, so the credits stay hidden until the panel is
		// activated.
		Obj(UI + "creditspanel").SetActive(false);
		// Label returns the UILabel, so its alpha is zeroed before its object is switched off.
		Label(UI + "RIPlabel", "Rest now, little star.").alpha = 0f;
		Add<TweenAlpha>(UI + "RIPlabel", t => { t.from = 0f; t.duration = 2f; });
		Obj(UI + "RIPlabel").SetActive(false);
		Sound(UI + "TypewriteSound", "typewrite", false).clip.length = 0.1f;

		Mesh(Bubble + "bubble", "bubble", 0f, 0f, 0f);
		Label(Bubble + "Panel/LabelName", "", 0f, 1f);
		Label(Bubble + "Panel/LabelSay", "");
		for (int i = 1; i <= 4; i++) Label(Bubble + "Panel/C_" + i + "/LabelC" + i, "");
		Mesh(Bubble + "Panel/pointerarrow", "arrow", 0f, -1f, 0f).GetComponent<Renderer>().enabled = false;
		// Scaling the whole dialog panel to zero hides the bubble and all its labels.
		Obj("dialogPanel2").transform.localScale = Vector3.zero;

		Sound("MusicandSound/AreaMusic/MeowVillage", "meowvillage", true, 0.7f);
		// Two Sound calls on one path give Ambient two AudioSources, sea and wind, each looping
		// from awake at full volume.
		Sound("MusicandSound/Ambient", "sea");
		Sound("MusicandSound/Ambient", "wind");
		Add<AmbientSound>("MusicandSound/Ambient", a => { a.MinSeaVolume = a.MinWindVolume = 0.1f; a.MaxSeaVolume = a.MaxWindVolume = 0.8f; });

		// All managers share one object; Engine awakes an object's components in the order of its
		// component list.
		Add<GameMgr>("Managers");
		Add<InventoryMgr>("Managers");
		// The scrapbook label made earlier is found again by its path.
		Add<TaskMgr>("Managers", t => t.TaskLabel = Obj(Inv + "/scrapbook_btn/Scrapbooklabel").GetComponent<UILabel>());
		Add<DncMgr>("Managers", d =>
		{
			d.MidDayNotification = 1;
			d.EveningNotification = 2;
			d.MorningRotationX = 15f; d.MorningRotationY = -60f; d.MorningColor = C(1f, 0.85f, 0.7f);
			d.EveningRotationX = 10f; d.EveningRotationY = 120f; d.EveningColor = C(0.9f, 0.5f, 0.35f);
			d.SkyboxMorningMidDay = Mat("sky_day");
			d.SkyboxEvening = Mat("sky_evening");
			d.MorningMidDayFogColor = C(0.7f, 0.8f, 0.9f);
			d.EveningFogColor = C(0.6f, 0.4f, 0.4f);
		});
		Add<DialogMgr>("Managers", d => { d.TypewriteTimeStep = 0.05f; d.CamDistanceToScaleRatio = 0.05f; });
		Add<UINotifications>("Managers", u => u.TypewriteTimeStep = 0.05f);

		GameObject marker = Obj("Marker");
		Particles("Marker", "dust");
		Add<AudioSource>("Marker", a => a.playOnAwake = false);
		Add<MarkerController>("Marker", m =>
		{
			m.EaseTypeIn = GoEaseType.QuadIn;
			m.EaseTypeOut = GoEaseType.QuadOut;
			m.EaseTypeHover = GoEaseType.SineInOut;
			// The marker gets the same five ground colours as the player, with clips named
			// land_stone, land_grass and so on.
			Grounds(m, "land_");
		});
		Mesh("Marker/newmarker", "marker", 0f, 0f, 0f);
		// The marker is built in full before being flagged, then handed to InputMgr as its
		// MarkerObject.
		Engine.MakeTemplate(marker);

		// The camera starts at (0, 26, -15), pitched 60 degrees down.
		GameObject cam = Obj("Main Camera", 0f, 26f, -15f);
		cam.tag = "MainCamera";
		cam.transform.localRotation = Quaternion.Euler(60f, 0f, 0f);
		Add<Camera>("Main Camera");
		Add<AudioListener>("Main Camera");
		Sound("Main Camera", null, false);
		Anim("Main Camera", ("cam_intro", 6f), ("cam_menu_enter", 2f), ("cam_menu_exit", 1.5f), ("cam_end_game", 20f));
		Add<MainCameraAnimationController>("Main Camera", c =>
		{
			c.GameIntroClipName = "cam_intro";
			c.MenuEnterClipName = "cam_menu_enter";
			c.MenuExitClipName = "cam_menu_exit";
			c.IntroJingle = Sfx("intro_jingle");
			c.EndGameMusicOne = Sfx("end_music_1");
			c.EndGameMusicTwo = Sfx("end_music_2");
		});
		// InputMgr opens the menu in its Start: MainCameraAnimationController must hear it, CameraMgr2 must not (it starts in the menu view itself).
		Add<InputMgr>("Main Camera", i => { i.MarkerObject = marker; i.KeyboardRotateSpeed = 200f; });
		Add<CameraMgr2>("Main Camera");
		Mesh("Main Camera/Renrerelconstellation", "constellation", 0f, 0f, 50f).SetActive(false);
		// As a child 5 units ahead of the camera, the map moves with the view.
		Mesh("Main Camera/Map", "map", 0f, 0f, 5f);
		Anim("Main Camera/Map", ("mapanimation", 1f), ("mapoutanimation", 1f));
		Add<MapController>("Main Camera/Map");
		Mesh("Main Camera/Map/kyaramarker", "kyaramarker", 0f, 0f, 0f);
		// The spheres sit on the map at local (1, -0.5) and (-1, 0.5), each bound to the same
		// MapTarget as the matching teleport target.
		Sphere("Main Camera/Map/VillageSphere", 1f, -0.5f, MapSphere.MapTarget.MeowVillage);
		Sphere("Main Camera/Map/PeakSphere", -1f, 0.5f, MapSphere.MapTarget.GuineaPeak);
	}

	static void Begin()
	{
		roots = new Dictionary<string, Transform>();
		mats = new Dictionary<string, Material>();
	}

	// The object at a path of names, made with its missing parents.
	static GameObject Obj(string path)
	{
		// The first segment is looked up in roots and the rest by Transform.Find under the current
		// object; a missing level is created, a root recorded in roots and a child parented with
		// SetParent(t, false).
		Transform t = null;
		// The trailing slash is trimmed so that Menu, which ends in one, names the Menu object
		// itself.
		foreach (string part in path.TrimEnd('/').Split('/'))
		{
			Transform next = t != null ? t.Find(part) : roots.TryGetValue(part, out Transform r) ? r : null;
			if (next == null)
			{
				next = new GameObject(part).transform;
				if (t == null) roots[part] = next;
				else next.SetParent(t, false);
			}
			t = next;
		}
		return t.gameObject;
	}

	static GameObject Obj(string path, float x, float y, float z)
	{
		// The position is local, relative to the parent made from the path.
		GameObject g = Obj(path);
		g.transform.localPosition = V(x, y, z);
		return g;
	}

	static T Add<T>(string path, Action<T> set = null) where T : Component
	{
		// Always a new component, even when one of the type exists, so repeated calls stack
		// components, as with the two Ambient sources.
		T c = Obj(path).AddComponent<T>();
		set?.Invoke(c);
		return c;
	}

	static Vector3 V(float x, float y, float z) { return new Vector3(x, y, z); }
	static Color C(float r, float g, float b) { return new Color(r, g, b); }
	static int L(string layer) { return LayerMask.NameToLayer(layer); }
	static AudioClip Sfx(string name) { return new AudioClip { name = name }; }

	static Material Mat(string name)
	{
		// The first call for a name makes the Material; later calls in the same build return that
		// instance.
		if (!mats.TryGetValue(name, out Material m)) mats[name] = m = new Material(name);
		return m;
	}

	static GameObject Mesh(string path, string mat, float x, float y, float z)
	{
		Add<MeshRenderer>(path).sharedMaterial = Mat(mat);
		return Obj(path, x, y, z);
	}

	// A box of the world: its scale is its size, with a renderer (unless mat is null) and a collider (if solid).
	static GameObject Box(string path, Vector3 pos, Vector3 size, string mat, string layer = null, string tag = null, bool solid = true)
	{
		GameObject g = Obj(path);
		g.transform.localPosition = pos;
		g.transform.localScale = size;
		if (mat != null) Add<MeshRenderer>(path).sharedMaterial = Mat(mat);
		if (solid) Add<BoxCollider>(path);
		if (layer != null) g.layer = L(layer);
		if (tag != null) g.tag = tag;
		return g;
	}

	static ParticleSystem Particles(string path, string mat)
	{
		// Each call makes a fresh Material outside the cache; the Renderer is added first so View
		// can read its colour through p.renderer.
		Add<Renderer>(path).sharedMaterial = new Material(mat);
		return Add<ParticleSystem>(path);
	}

	static AudioSource Sound(string path, string clip, bool play = true, float volume = 1f)
	{
		// play sets both playOnAwake and loop, so a source either loops from the start or waits to
		// be played; a null clip name leaves the clip empty.
		return Add<AudioSource>(path, a => { a.clip = clip == null ? null : Sfx(clip); a.playOnAwake = a.loop = play; a.volume = volume; });
	}

	static UILabel Label(string path, string text, float x = 0f, float y = 0f)
	{
		Obj(path, x, y, 0f);
		return Add<UILabel>(path, l => l.text = text);
	}

	static Animation Anim(string path, params (string name, float length)[] clips)
	{
		Animation a = Add<Animation>(path);
		foreach (var c in clips)
		{
			var clip = new AnimationClip { name = c.name, length = c.length };
			a.AddClip(clip, c.name);
			// The first clip added becomes the default.
			if (a.clip == null) a.clip = clip;
		}
		return a;
	}

	static void Buttons(string panel, params string[] specs)
	{
		for (int i = 0; i < specs.Length; i++)
		{
			// A spec without '=' gives s one element, and s[1] then throws.
			string[] s = specs[i].Split('=');
			Label(panel + "/" + s[0], s[1], 0f, 150f - 60f * i);
			Add<UIButton>(panel + "/" + s[0]);
		}
	}

	// A UI button that a TweenPosition slides between an off-screen and an on-screen place.
	static void Slide(string path, string text, Vector3 from, Vector3 to, bool shown = false)
	{
		// A hidden slide starts at from and a shown one at to; the TweenPosition moves between
		// them in 0.3 seconds.
		Label(path, text, shown ? to.x : from.x, shown ? to.y : from.y);
		Add<TweenPosition>(path, t => { t.from = from; t.to = to; t.duration = 0.3f; });
	}

	// The particle colours and sounds for each ground type (fields named the same on KyaraController and MarkerController).
	static void Grounds(object o, string sound)
	{
		string[] n = { "Stone", "Grass", "Gravel", "Sand", "Wood" };
		Color[] c = { C(0.5f, 0.5f, 0.5f), C(0.4f, 0.7f, 0.3f), C(0.6f, 0.55f, 0.5f), C(0.9f, 0.8f, 0.5f), C(0.55f, 0.35f, 0.2f) };
		for (int i = 0; i < n.Length; i++)
		{
			// Field names are the ground name plus a suffix, e.g. GrassParticleColor and
			// GrassClip; GetField returns null for a missing field, and SetValue on null throws.
			o.GetType().GetField(n[i] + "ParticleColor").SetValue(o, c[i]);
			o.GetType().GetField(n[i] + "Clip").SetValue(o, Sfx(sound + n[i].ToLower()));
		}
	}

	// Someone or something to talk to, facing -z: a collider on the NPC layer, a body and a dialog tree.
	static void Npc(string name, Vector3 pos, string mat, float height, Action<InterActObject> dialog)
	{
		GameObject g = Obj(name);
		g.transform.localPosition = pos;
		// A turn of 180 about y makes the NPC face -z.
		g.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
		g.layer = L("NPCLayer");
		Add<BoxCollider>(name, b => { b.center = V(0f, height / 2f, 0f); b.size = V(1f, height, 1f); });
		// The body is a child named name + "Mesh", e.g. TomMesh, placed at half height so it spans
		// from the feet to height.
		Mesh(name + "/" + name + "Mesh", mat, 0f, height / 2f, 0f);
		Obj(name + "/" + name + "Mesh").transform.localScale = V(0.8f, height, 0.8f);
		Obj(name + "/" + name + "Mesh").layer = L("NPCLayer");
		dialog(Add<InterActObject>(name));
	}

	static void Target(string name, Vector3 pos, float size, MapSphere.MapTarget target)
	{
		Obj(name).transform.localPosition = pos;
		Add<TelePortTarget>(name, t =>
		{
			t.Target = target;
			t.GetComponent<BoxCollider>().center = V(0f, 1f, 0f);
			t.GetComponent<BoxCollider>().size = V(size, 2f, size);
		});
	}

	static void Sphere(string path, float x, float y, MapSphere.MapTarget target)
	{
		// Scaled to 0.4, so the Marker child at local y 1 sits 0.4 above the sphere's centre.
		Mesh(path, "mapsphere", x, y, 0f).transform.localScale = V(0.4f, 0.4f, 0.4f);
		Obj(path).layer = L("mapLayer");
		Add<BoxCollider>(path);
		Add<MapSphere>(path, m => m.Target = target);
		Mesh(path + "/Marker", "mapmarker", 0f, 1f, 0f);
	}
}
