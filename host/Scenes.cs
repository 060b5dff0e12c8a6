// The two scenes, built in code: the objects they held that the code does not create itself, with the fields the code
// reads wired as the inspector had them. Parts that were prefabs come from their views (Resources/Prefabs/...).
// Each root is built inactive and woken once wired, as a loaded scene wakes.
using UnityEngine;

namespace Host
{
	/// <summary>
	/// Builds each scene's objects and wires the fields the game's scripts read. BuildSplash runs
	/// from GameHost's constructor. BuildGame runs when level 1 loads, through
	/// GameHost.BuildGameScene, which then finds the root tagged "Utilizer" and fills Util from it.
	/// Both builders keep the same order: Root makes an inactive root, Node and the small helpers
	/// hang children and components under it, the fields are assigned, and SetActive(true) wakes
	/// each root last. The object names set here are the names that GameHost's tap, slide and show
	/// commands match.
	/// </summary>
	static class Scenes
	{
		// Scene 0: the splash animation; its Loading overlay outlives the scene (DontDestroyOnLoad).
		internal static void BuildSplash()
		{
			// A root of its own, not a child of Splash, so it can be kept across the scene change;
			// its panel starts fully transparent (alpha 0).
			GameObject loadingRoot = Root("Loading");
			Add<UIRoot>(loadingRoot);
			Add<Loading>(loadingRoot);
			Add<UIPanel>(loadingRoot).alpha = 0f;
			Label(Node("TxtLoading", loadingRoot), "Loading...");

			GameObject root = Root("Splash");
			Add<UIRoot>(root);
			Add<UIPanel>(root).alpha = 0f;
			Camera(root);
			Splash splash = Add<Splash>(root);
			// Both textures start invisible: white and black, each with alpha 0.
			splash.Bg = Texture(Node("Bg", root), new Color(1f, 1f, 1f, 0f)).gameObject;
			splash.Cover = Texture(Node("Cover", root), new Color(0f, 0f, 0f, 0f)).gameObject;
			splash.Loading = loadingRoot;
			splash.Ninja = Node("Ninja", root);
			Add<UISprite>(splash.Ninja).spriteName = "ninja_jump";
			splash.e01 = Add<ParticleSystem>(Node("e01", root));
			splash.e02 = Add<ParticleSystem>(Node("e02", root));
			splash.eSmoke = Add<ParticleSystem>(Node("eSmoke", root));
			// None of the three effects starts by itself when the root wakes, and none repeats.
			foreach (ParticleSystem ps in new[] { splash.e01, splash.e02, splash.eSmoke }) { ps.playOnAwake = false; ps.loop = false; }
			// The two shuriken mirror each other, from the upper corners (±400, 300) in toward
			// (±60, 40); their rotation tweens come back through the out fields.
			splash.TweenOnShuriken01 = Shuriken(root, "Shuriken01", new Vector3(-400f, 300f, 0f), new Vector3(-60f, 40f, 0f), out splash.TweenRotationOnShuriken01);
			splash.TweenOnShuriken02 = Shuriken(root, "Shuriken02", new Vector3(400f, 300f, 0f), new Vector3(60f, 40f, 0f), out splash.TweenRotationOnShuriken02);

			loadingRoot.SetActive(true);
			root.SetActive(true);
		}

		static TweenPosition Shuriken(GameObject root, string name, Vector3 from, Vector3 to, out TweenRotation spin)
		{
			GameObject go = Node(name, root);
			Add<UISprite>(go).spriteName = "shuriken";
			TweenPosition move = Add<TweenPosition>(go);
			// Disabled so neither tween runs when the root wakes; over 0.3 s the shuriken moves
			// from start to end while spinning 720 degrees, two full turns.
			move.from = from; move.to = to; move.duration = 0.3f; move.enabled = false;
			spin = Add<TweenRotation>(go);
			spin.from = Vector3.zero; spin.to = new Vector3(0f, 0f, 720f); spin.duration = 0.3f; spin.enabled = false;
			return move;
		}

		// Scene 1: the game. The UI root (camera, InfoBar, covers, background, ambient effects, debug tools) and the root tagged
		// "Utilizer" with the services, the player's data and the packages.
		internal static void BuildGame()
		{
			GameObject ui = Root("UI Root");
			UIRoot uiRoot = Add<UIRoot>(ui);
			// A fixed height of 1200 matches GameHost's default 800x1200 screen, so at that size
			// one UI unit is one pixel.
			uiRoot.scalingStyle = UIRoot.Scaling.FixedSize;
			uiRoot.manualHeight = 1200;
			Add<UIRootAdjustment>(ui);
			Add<UIPanel>(ui);
			Camera camera = Camera(ui);

			GameObject infoBar = Node("InfoBar", ui);
			// Near the top edge, since half of 1200 is 600; it starts inactive, so show lists no
			// InfoBar until the game turns it on.
			infoBar.transform.localPosition = new Vector3(0f, 560f, -10f);
			infoBar.SetActive(false);
			InfoBar bar = Add<InfoBar>(infoBar);
			Add<AnimationInfoBar>(infoBar);
			GameObject infoPanel = Node("InfoPanel", infoBar);
			Add<UIPanel>(infoPanel).depth = 50;
			Label(Node("TxtLevel", infoPanel), "1");
			Label(Node("TxtCoin", infoPanel), "0");
			Label(Node("TxtDiamond", infoPanel), "0");
			bar.BtnDiamondPlus = Button(Node("BtnDiamondPlus", infoPanel));
			bar.BtnCoinPlus = Button(Node("BtnCoinPlus", infoPanel));

			UITexture screenCover = Texture(Node("ScreenCover", ui), new Color(0f, 0f, 0f, 0f));
			screenCover.transform.localPosition = new Vector3(0f, 0f, -900f);
			GameObject dimCover = Node("DimCover", ui);
			Texture(dimCover, new Color(0f, 0f, 0f, 0.6f));
			dimCover.SetActive(false);
			GameObject loading = Node("pLoading", ui);
			Add<UIPanel>(loading).alpha = 0f;
			Label(Node("TxtLoading", loading), "Loading...");
			loading.SetActive(false);
			GameObject background = Node("MovingBackground", ui);
			Texture(background, Color.white);
			Add<MovingBackground>(background);
			GameObject ambient = Node("Ambient", ui);
			Add<AutoUpdateParticles>(ambient);
			// The order of these names is the order of the AmbFireflies to AmbSnow fields assigned
			// below, effects[0] to effects[4]; each effect starts inactive.
			GameObject[] effects = new GameObject[5];
			string[] effectNames = { "AmbFireflies", "AmbLeaves", "AmbRain", "AmbSakura", "AmbSnow" };
			for (int i = 0; i < effects.Length; i++)
			{
				effects[i] = Node(effectNames[i], ambient);
				Add<ParticleSystem>(effects[i]);
				effects[i].SetActive(false);
			}
			// The debug tools: the time slider (0..2 times the speed, 1 at the middle) and the frame rate.
			GameObject timeMachine = Node("TimeMachine", ui);
			UISlider timeSlider = Add<UISlider>(timeMachine);
			timeSlider.value = 0.5f;
			// The collider lets tap reach the slider; Show lists it through its own check, since
			// Describe never lists the part it starts from.
			Add<BoxCollider>(timeMachine).size = new Vector3(300f, 40f, 0f);
			Add<TimeMachine>(timeMachine).slider = timeSlider;
			GameObject fps = Node("FPS", ui);
			Add<UISprite>(Node("FPSbg", fps));
			Label(Node("TxtFPS", fps), "");
			Add<FPS>(fps);
			GameObject bgm = Node("BgmAudioSource", ui);
			AudioSource music = Add<AudioSource>(bgm);
			music.loop = true;
			music.playOnAwake = false;

			GameObject root = Root("Utilizer");
			// GameHost.BuildGameScene finds this root by its tag right after BuildGame returns;
			// without the tag that lookup gives null and BuildGameScene throws on it.
			root.tag = "Utilizer";
			Utilizer utilizer = Add<Utilizer>(root);
			Add<GameSettings>(root);
			PlayerData player = Add<PlayerData>(root);
			player.defaultWeaponID = BaseWeapon.WeaponID.Shuriken;
			player.defaultCharacter = NinjaCharacter.NinjaIDs.Minarai;
			utilizer.DirectTapAd = Add<DirectTap>(root);
			Add<Main>(root);
			Add<FBManager>(root);

			// Every reference is wired here, while the root is still inactive, before any script
			// on it wakes.
			utilizer.WorldCamera = camera;
			utilizer.InfoBar = infoBar;
			utilizer.ScreenCover = screenCover;
			utilizer.DimCover = dimCover;
			utilizer.pLoading = loading;
			utilizer.MovingBackground = background;
			utilizer.Ambient = ambient;
			utilizer.AmbFireflies = effects[0];
			utilizer.AmbLeaves = effects[1];
			utilizer.AmbRain = effects[2];
			utilizer.AmbSakura = effects[3];
			utilizer.AmbSnow = effects[4];
			utilizer.BgmAudioSource = music;
			utilizer.playerData = player;
			utilizer.weaponPackage = Package<WeaponPackage>(root, "Prefabs/Package/WeaponPackage");
			utilizer.itemPackage = Package<ItemPackage>(root, "Prefabs/Package/ItemPackage");
			utilizer.characterPackage = Package<CharacterPackage>(root, "Prefabs/Package/CharacterPackage");
			utilizer.battleData = Package<BattleData>(root, "Prefabs/Package/BattleData");
			// The popups stay prefabs as loaded from Resources; none is placed in the scene here.
			utilizer.pPause = (GameObject)Resources.Load("Prefabs/Popup/pPause");
			utilizer.pGameOver = (GameObject)Resources.Load("Prefabs/Popup/pGameOver");
			utilizer.pContinueConfirm = (GameObject)Resources.Load("Prefabs/Popup/pContinueConfirm");
			utilizer.pNewBattleStage = (GameObject)Resources.Load("Prefabs/Popup/pNewBattleStage");
			utilizer.pLevelSelector = (GameObject)Resources.Load("Prefabs/Popup/pLevelSelector");

			// The UI root wakes before the Utilizer root, whose scripts hold references into it.
			ui.SetActive(true);
			root.SetActive(true);
		}

		// A package that the scene held as a prefab instance: its view, under the Utilizer.
		static T Package<T>(GameObject root, string view) where T : Component
		{
			GameObject prefab = (GameObject)Resources.Load(view);
			// Without a view in Resources, the package is a bare object that carries only T; the
			// renaming drops the "(Clone)" suffix that Instantiate adds.
			GameObject go = prefab != null ? (GameObject)Object.Instantiate(prefab) : new GameObject(typeof(T).Name, typeof(T));
			go.name = typeof(T).Name;
			go.transform.parent = root.transform;
			return go.GetComponent<T>();
		}

		static Camera Camera(GameObject parent)
		{
			GameObject go = Node("Camera", parent);
			// Tagged MainCamera for Camera.main; the UICamera added below is the camera whose
			// UICamera.mainCamera GameHost uses for screen points.
			go.tag = "MainCamera";
			Camera camera = Add<Camera>(go);
			camera.orthographic = true;
			camera.orthographicSize = 1f;
			camera.nearClipPlane = -10f;
			camera.farClipPlane = 10f;
			Add<UICamera>(go);
			return camera;
		}

		static GameObject Root(string name)
		{
			GameObject go = new GameObject(name);
			// Built inactive so that components added under it do not wake before their fields are
			// set; each builder activates its roots last.
			go.SetActive(false);
			return go;
		}

		static GameObject Node(string name, GameObject parent)
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent.transform;
			return go;
		}

		static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

		static UILabel Label(GameObject go, string text)
		{
			UILabel label = Add<UILabel>(go);
			label.text = text;
			return label;
		}

		static UITexture Texture(GameObject go, Color color)
		{
			UITexture texture = Add<UITexture>(go);
			texture.color = color;
			return texture;
		}

		static GameObject Button(GameObject go)
		{
			Add<UISprite>(go);
			// An enabled 80x80 collider is what tap needs; no UIButton is added, so show lists it
			// as a button only once something such as UIEventListener.Get puts a listener on it.
			Add<BoxCollider>(go).size = new Vector3(80f, 80f, 0f);
			return go;
		}
	}
}
