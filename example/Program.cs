// The host's part, which the Unity player and the scene files play: builds the game scene from the project's
// scripts, registers the level prefabs, runs the frames and turns typed commands into touches and clicks.
// It holds no game rule of its own.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace BrainMaster.Example
{
	/// <summary>
	/// Builds the whole scene in the constructor, then Command drives it one typed line at a time.
	/// All state sits in the engine's statics (Engine.roots, Input, Resources), and the constructor
	/// starts with Engine.Reset, so making a second Game destroys the first one's scene.
	/// </summary>
	public class Game
	{
		/// <summary>
		/// Printed at start, on an unknown command, and when a command's numbers are missing or do
		/// not parse.
		/// </summary>
		public const string Help = "commands: wait S | tap X Y | drag X1 Y1 X2 Y2 | pinch X Y D1 D2 | click NAME | show | quit  (screen 720 x 1280, origin bottom left)";

		/// <summary>
		/// Indexed by each question's IDQuestion, so question 0 sits at (-200, 250), and only ids 0
		/// to 2 have a place.
		/// </summary>
		static readonly float[] SpotX = { -200, 150, -50 }, SpotY = { 250, -100, -300 };

		public Game(bool tutorial)
		{
			// Empties the scene and restarts the clock and touches before anything is built.
			Engine.Reset();
			// IncludeFields lets System.Text.Json fill public fields as well as properties.
			var config = JsonSerializer.Deserialize<DataConfig>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data.json")), new JsonSerializerOptions { IncludeFields = true });
			foreach (var pack in config.ListQuestions)
			{
				// IDQuestion 0 gives "Level1"; Prefab takes the level out of the scene so its
				// scripts never run until it is instantiated.
				var level = Prefab(Ui($"Level{pack.IDQuestion + 1}", null, 0, 0, 800, 1000, typeof(Image), typeof(LevelMgr)));
				var spots = pack.AllQuestions.Select(q => Set(Ui($"Spot{q.IDQuestion + 1}", level.transform, SpotX[q.IDQuestion], SpotY[q.IDQuestion], 80, 80, typeof(Image), typeof(AnswerPicker)).GetComponent<AnswerPicker>(), "QuestionID", q.IDQuestion)).ToList();
				// Registered under the level's name so Resources.Load("Level1") finds it;
				// Instantiate later rewrites _allAnswer to point at the cloned spots.
				Resources.assets[level.name] = Set(level.GetComponent<LevelMgr>(), "_allAnswer", spots).gameObject;
			}

			// The Camera constructor also makes this Camera.main, which LeanTouch.GetCamera falls
			// back on.
			var camera = new GameObject("Camera", typeof(Camera)).GetComponent<Camera>();
			// Its Awake on the first frame sets EventSystem.current, and its Update turns
			// Input.touches into pointer events.
			new GameObject("EventSystem", typeof(EventSystem));
			new GameObject("DXAdTool", typeof(DXAdTool));
			// The position in this array becomes each prefab's ObjectType through the loop below,
			// so the order must follow that enum.
			var prefabs = new[] { Prefab(Ui("TickWrong", null, 0, 0, 60, 60, typeof(Image), typeof(Animator), typeof(DefineObject))), Prefab(Ui("TickRight", null, 0, 0, 60, 60, typeof(Image), typeof(DefineObject))), Prefab(Ui("DotSuccess", null, 0, 0, 20, 20, typeof(Image), typeof(DefineObject))), Prefab(new GameObject("ParticleRight", typeof(ParticleSystem), typeof(DefineObject))) };
			for (int i = 0; i < prefabs.Length; i++)
			{
				prefabs[i].GetComponent<DefineObject>().Type = (ObjectType)i;
			}
			// Each pool entry reuses the same index as its type; the entry at index 1 gets 5
			// copies and the others get 3.
			Set(new GameObject("PoolMgr", typeof(PoolMgr)).GetComponent<PoolMgr>(), "_listPrefabs", prefabs.Select((prefab, i) => new PoolItem { Name = prefab.name, Type = (ObjectType)i, PrfObject = prefab, Quantity = i == 1 ? 5 : 3 }).ToList());
			var sound = new GameObject("SoundMgr", typeof(SoundMgr), typeof(AudioSource));
			// There is one SoundDefine per SoundType value, with a clip named after the value in
			// lower case, which is what AudioSource.Play prints.
			Set(Set(sound.GetComponent<SoundMgr>(), "_source", sound.GetComponent<AudioSource>()), "_listSound", Enum.GetValues<SoundType>().Select(t => new SoundDefine { SoundName = t.ToString(), Type = t, SoundClip = new AudioClip { name = t.ToString().ToLower() } }).ToList());

			// Centred at (360, 640) with size 720 x 1280, the canvas covers screen pixels 0 to 720
			// by 0 to 1280, since the camera maps pixels to world units 1:1.
			var canvas = Ui("Canvas", null, 360, 640, 720, 1280, typeof(Canvas), typeof(UIManager));
			canvas.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
			canvas.GetComponent<Canvas>().worldCamera = camera;
			var border = Ui("Border", canvas.transform, 0, -140, 600, 800);
			// The picture is larger than its 600 x 800 border, and the border is handed to
			// FingerCtrl.
			var picture = Ui("Picture", border.transform, 0, 0, 800, 1000, typeof(Image), typeof(FingerCtrl));
			Set(picture.GetComponent<FingerCtrl>(), "_parentBoder", border.transform);
			var question = Ui("Question", canvas.transform, 0, 440, 700, 120, typeof(GameMgr), typeof(Animator));
			// 0.5 s after the question's Animator plays "wrong", its Frame sends OnAnimWrongCompp
			// to every script on the Question object.
			question.GetComponent<Animator>().clipEvents["wrong"] = (0.5f, "OnAnimWrongCompp");
			var imagePanel = Ui("QuestionImagePanel", question.transform, 280, 0, 100, 100);
			// Set takes alternating field names and values; the three step images land at x -60, 0
			// and 60.
			Set(question.GetComponent<GameMgr>(), "_config", config, "_txtLevel", Label("LevelText", canvas, 600), "_txtTitle", Label("TitleText", canvas, 550), "_txtQuestion", Label("QuestionText", question, 20),
				"_imgQuestion", Ui("QuestionImage", imagePanel.transform, 0, 0, 80, 80, typeof(Image)).GetComponent<Image>(), "_animQuestion", question.GetComponent<Animator>(), "_parent", picture.transform,
				"_listStep", Enumerable.Range(0, 3).Select(i => Ui($"Step{i + 1}", question.transform, -60 + 60 * i, -40, 40, 20, typeof(Image)).GetComponent<Image>()).ToList());
			// Only the sound button has an Image, which UIManager gets as _imgSound below.
			var soundButton = AddButton("sound", canvas, -300, -590, () => canvas.GetComponent<UIManager>().OnClickSound(), typeof(Image), typeof(UIClick));
			AddButton("skip", canvas, 300, -590, () => question.GetComponent<GameMgr>().UserSkip(), typeof(UIClick));
			// The overlay is added only when the program is started with the "tutorial" argument.
			if (tutorial)
			{
				AddTutorial(canvas.transform, picture.transform);
			}

			var end = Ui("EndPanel", canvas.transform, 0, 0, 720, 1280, typeof(Image));
			AddButton("next", end, 0, -400, () => canvas.GetComponent<UIManager>().OnClickNextLevel(), typeof(UIClick));
			// While hidden, Engine.Active skips the panel and its children, so "click next" finds
			// no button until the panel is shown.
			end.SetActive(false);
			// The loading panel is created last and left active, so RaycastAll, which reverses
			// drawing order, puts it on top of everything under a touch.
			var loading = Ui("LoadingPanel", canvas.transform, 0, 0, 720, 1280, typeof(Image));
			// The twelve progress dots run from x -330 to 330 in steps of 60.
			Set(canvas.GetComponent<UIManager>(), "_objComplete", end, "_imgPreview", Ui("Preview", end.transform, 0, 200, 400, 400, typeof(Image)).GetComponent<Image>(),
				"_progress", Enumerable.Range(0, 12).Select(i => Ui($"Progress{i + 1}", end.transform, -330 + 60 * i, -100, 40, 40, typeof(Image))).ToList(),
				"_imgSound", soundButton.GetComponent<Image>(), "_sprSoundOn", new Sprite { name = "sound_on" }, "_sprSoundOff", new Sprite { name = "sound_off" }, "_soundCtrl", sound.GetComponent<SoundMgr>(),
				"_objLoading", loading, "_imgProgress", Ui("LoadingBar", loading.transform, 0, -400, 600, 40, typeof(Image)).GetComponent<Image>());
			// One frame gives every script its Awake, OnEnable and Start before the first command.
			Engine.Frame();
		}

		/// <summary>
		/// The tutorial's overlay: masks, hand and the three answer buttons, watching the picture.
		/// </summary>
		static void AddTutorial(Transform canvas, Transform picture)
		{
			// The overlay has zero size and only groups the tutorial pieces.
			var overlay = Ui("Tutorial", canvas, 0, 0, 0, 0, typeof(TutorialCtrl));
			// For i = 1 to 3 this puts the answer buttons at x -120, 0 and 120, along the bottom
			// row.
			var buttons = Enumerable.Range(1, 3).Select(i => Ui($"answer{i}", overlay.transform, -240 + 120 * i, -590, 100, 100, typeof(Button)).GetComponent<Button>()).ToList();
			// Only answer1 starts clickable, because "click" ignores disabled buttons.
			buttons[1].enabled = buttons[2].enabled = false;
			Set(overlay.GetComponent<TutorialCtrl>(), "_maskLeft", Ui("MaskLeft", overlay.transform, 0, 0, 120, 120).transform, "_maskRight", Ui("MaskRight", overlay.transform, 0, 0, 120, 120).transform,
				"_animHand", Ui("Hand", overlay.transform, 0, 0, 60, 60, typeof(Animator)).GetComponent<Animator>(), "_btnAnswer1", buttons[0], "_btnAnswer2", buttons[1], "_btnAnswer3", buttons[2],
				"_containerLeft", picture, "_containerRight", picture);
		}

		/// <summary>
		/// The rect is centred on the object's position, so a width of 100 spans -50 to 50. The
		/// object is parented while it is still at the origin, and only then are x and y set as
		/// local coordinates; with a null parent it stays a scene root.
		/// </summary>
		static GameObject Ui(string name, Transform parent, float x, float y, float width, float height, params Type[] types)
		{
			var go = new GameObject(name, types.Prepend(typeof(RectTransform)).ToArray());
			((RectTransform)go.transform).rect = new Rect(-width / 2, -height / 2, width, height);
			go.transform.SetParent(parent);
			go.transform.localPosition = new Vector3(x, y);
			return go;
		}

		static Text Label(string name, GameObject parent, float y) => Ui(name, parent.transform, 0, y, 600, 50, typeof(Text)).GetComponent<Text>();

		/// <summary>
		/// Button is appended after the given types, so an Image passed in is still the first Image
		/// found.
		/// </summary>
		static GameObject AddButton(string name, GameObject parent, float x, float y, UnityAction onClick, params Type[] types)
		{
			var button = Ui(name, parent.transform, x, y, 100, 100, types.Append(typeof(Button)).ToArray());
			button.GetComponent<Button>().onClick.AddListener(onClick);
			return button;
		}

		/// <summary>
		/// A prefab is kept out of the scene, so it never runs itself.
		/// </summary>
		static GameObject Prefab(GameObject go)
		{
			// Once it is out of roots and unparented, activeInHierarchy is false and Engine.Frame
			// never touches it; Instantiate attaches the clone to the scene.
			Engine.roots.Remove(go);
			return go;
		}

		/// <summary>
		/// Sets serialized fields by name, as the scene file does.
		/// </summary>
		static T Set<T>(T target, params object[] namesAndValues)
		{
			// Names and values alternate, so the pairs are read two entries at a time.
			for (int i = 0; i < namesAndValues.Length; i += 2)
			{
				target.GetType().GetField((string)namesAndValues[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).SetValue(target, namesAndValues[i + 1]);
			}
			return target;
		}

		public void Command(string line)
		{
			var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			// The invariant culture makes "1.5" parse the same everywhere. A missing word throws
			// IndexOutOfRangeException and a bad number throws FormatException; both end in the
			// catch below.
			float Number(int i) => float.Parse(words[i], CultureInfo.InvariantCulture);
			Vector2 Point(int i) => new Vector2(Number(i), Number(i + 1));
			try
			{
				switch (words.FirstOrDefault())
				{
					case "wait":
						// With a 0.02 s step, "wait 1" runs 50 frames.
						for (int i = (int)Math.Round(Number(1) / Time.deltaTime); i > 0; i--)
						{
							Engine.Frame();
						}
						break;
					case "tap":
						// With zero moves, a tap is a Began frame followed by one Ended frame at
						// the same point.
						Gesture(0, (Point(1), Point(1)));
						break;
					case "drag":
						Gesture(10, (Point(1), Point(3)));
						break;
					case "pinch":
						var centre = Point(1);
						// "pinch 360 640 100 300" starts the fingers at x 310 and 410 and ends
						// them at 210 and 510.
						Vector2 from = new Vector2(Number(3) / 2, 0), to = new Vector2(Number(4) / 2, 0);
						Gesture(10, (centre - from, centre - to), (centre + from, centre + to));
						break;
					case "click":
						// Takes the first enabled button with exactly that name, in drawing order.
						var button = Engine.Active().Select(g => g.GetComponent<Button>()).FirstOrDefault(b => b != null && b.enabled && b.gameObject.name == words[1]);
						if (button == null)
						{
							Console.WriteLine($"no active button {words[1]}");
						}
						else
						{
							button.onClick.Invoke();
						}
						break;
					case "show":
						foreach (var root in Engine.roots.ToList())
						{
							Show(root, "");
						}
						break;
					default:
						Console.WriteLine(Help);
						break;
				}
			}
			catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException)
			{
				Console.WriteLine(Help);
			}
		}

		/// <summary>
		/// Fingers go down on the first frame, move over the next frames and lift on the last.
		/// </summary>
		static void Gesture(int moves, params (Vector2 from, Vector2 to)[] fingers)
		{
			// Each finger's fingerId is its index, which the event system uses to keep a touch on
			// the object it first pressed.
			Input.touches = fingers.Select((f, i) => new Touch { fingerId = i, position = f.from, phase = TouchPhase.Began }).ToList();
			Engine.Frame();
			// Steps 1 to moves move the fingers by t = step / moves. The extra last step has t
			// above 1, which Lerp clamps to 1, so it ends the touch at the endpoint with zero
			// delta. With zero moves t is infinite and clamps the same way.
			for (int step = 1; step <= moves + 1; step++)
			{
				for (int i = 0; i < fingers.Length; i++)
				{
					// Touch is a class, so changing it here updates Input.touches in place.
					var touch = Input.touches[i];
					Vector2 position = Vector3.Lerp(fingers[i].from, fingers[i].to, (float)step / moves);
					touch.deltaPosition = position - touch.position;
					touch.position = position;
					touch.phase = step > moves ? TouchPhase.Ended : TouchPhase.Moved;
				}
				Engine.Frame();
			}
			// Clearing the touches keeps later frames free of stale fingers.
			Input.touches.Clear();
		}

		static void Show(GameObject go, string indent)
		{
			// An inactive object hides its whole subtree, as Engine.Active does.
			if (!go.activeSelf)
			{
				return;
			}
			// This prints the world position, not the local one.
			var line = $"{indent}{go.name} at {(Vector2)go.transform.position}";
			if (go.transform.localScale.x != 1)
			{
				line += $" scale {go.transform.localScale.x:0.##}";
			}
			if (go.GetComponent<Text>() is Text text)
			{
				line += $" \"{text.text}\"";
			}
			if (go.GetComponent<Image>() is Image image)
			{
				var c = image.color;
				line += " " + (c.Equals(Color.white) ? "white" : c.Equals(Color.green) ? "green" : c.Equals(new Color(1, 0.5f, 0)) ? "orange" : c.ToString());
				line += (image.sprite ? " " + image.sprite.name : "") + (image.fillAmount < 1 ? $" fill {image.fillAmount:0.##}" : "");
			}
			if (go.GetComponent<Button>() is Button button)
			{
				line += button.enabled ? " enabled" : " disabled";
			}
			// state holds the last clip played, and it is not cleared when the clip's event fires.
			if (go.GetComponent<Animator>() is Animator animator && animator.state != null)
			{
				line += " playing " + animator.state;
			}
			if (go.GetComponent<AnswerPicker>() is AnswerPicker spot)
			{
				line += spot.IsQuestion ? " asked" : "";
			}
			Console.WriteLine(line);
			foreach (Transform child in go.transform)
			{
				Show(child.gameObject, indent + "  ");
			}
		}

		public static void Main(string[] args)
		{
			Console.OutputEncoding = Encoding.UTF8;
			var game = new Game(args.Contains("tutorial"));
			Console.WriteLine(Help);
			// The loop stops at end of input or at a line that is "quit" once trimmed.
			for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
			{
				game.Command(line);
			}
		}
	}
}
