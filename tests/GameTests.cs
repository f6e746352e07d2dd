/*
 * Drives a Game through text commands ("wait", "tap", "drag", "pinch", "click", "show") and
 * asserts on the text it prints to the console. Start points the global PlayerPrefs file at a
 * per-test temp file and builds the game with its output discarded. Run then captures only the
 * output of the commands it is given. Both Console.Out and PlayerPrefs.path are process-wide, so
 * test parallelization is turned off for the assembly. Tests that build a second Game on the same
 * prefs file check what a new start reads back from the first.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BrainMaster.Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BrainMaster.Tests
{
	/// <summary>
	/// Each part of the game played in the example's scene with a player's commands, checked on what it prints.
	/// </summary>
	public class GameTests
	{
		/// <summary>
		/// Answers all three questions of the first pack. It waits 3 seconds for loading, then taps
		/// each right spot with a 0.8 second wait between answers, so the next question can appear.
		/// The last 1.5 second wait lets the end panel come up.
		/// </summary>
		static readonly string[] AnswerPackOne = { "wait 3", "tap 160 750", "wait 0.8", "tap 510 400", "wait 0.8", "tap 310 200", "wait 1.5" };
		/// <summary>
		/// xUnit makes a new GameTests instance for each test, so each test gets its own empty
		/// prefs file and starts at the first pack with sound on.
		/// </summary>
		readonly string _prefs = Path.GetTempFileName();

		/// <summary>
		/// The order matters: the prefs path must be set before the Game is built so that it reads
		/// this test's file, and the console is silenced so construction output is not captured by
		/// the next Run.
		/// </summary>
		Game Start(bool tutorial = false)
		{
			UnityEngine.PlayerPrefs.path = _prefs;
			Console.SetOut(TextWriter.Null);
			return new Game(tutorial);
		}

		/// <summary>
		/// Each call swaps in a fresh StringWriter, so the returned text holds only what these
		/// commands printed and nothing from earlier calls.
		/// </summary>
		static string Run(Game game, params string[] commands)
		{
			var output = new StringWriter();
			Console.SetOut(output);
			foreach (var command in commands)
			{
				game.Command(command);
			}
			return output.ToString();
		}

		[Fact]
		public void Start_LoadsThenShowsTheSavedPacksLevel()
		{
			var game = Start();
			// At time zero the loading bar is at 0.02. After 1.8 seconds the panel is still up,
			// and by 2.2 seconds it is gone.
			Assert.Contains("LoadingBar at (360, 240) white fill 0.02", Run(game, "show"));
			Assert.Contains("LoadingPanel", Run(game, "wait 1.8", "show"));
			var shown = Run(game, "wait 0.4", "show");
			Assert.DoesNotContain("LoadingPanel", shown);
			Assert.Contains("LevelText at (360, 1240) \"第 1 关\"", shown);
			Assert.Contains("TitleText at (360, 1190) \"LIVING ROOM\"", shown);
			Assert.Contains("QuestionText at (360, 1100) \"Find the cat\"", shown);
			Assert.Contains("Step1 at (300, 1040) orange\n    Step2 at (360, 1040) white\n    Step3 at (420, 1040) white", shown);
			Assert.DoesNotContain("QuestionImagePanel", shown);
		}

		[Fact]
		public void RightTap_TicksTheSpotThenAsksTheNextQuestion()
		{
			var game = Start();
			var tapped = Run(game, "wait 3", "tap 160 750", "show");
			Assert.Contains("[anim] Question: right\n[fx] ParticleRight(Clone) plays at (160, 750)\n[sound] right", tapped);
			Assert.Contains("Spot1 at (160, 750) white\n          TickRight(Clone) at (160, 750)", tapped);
			Assert.Contains("Step1 at (300, 1040) orange", tapped);
			// The question advances 0.7 seconds after the right tap, while the particle lingers
			// until about 1 second after it.
			var next = Run(game, "wait 0.7", "show");
			Assert.Contains("Step1 at (300, 1040) green\n    Step2 at (360, 1040) orange", next);
			Assert.Contains("\"Find the lamp\"", next);
			Assert.Contains("ParticleRight(Clone) at", next);
			Assert.DoesNotContain("ParticleRight(Clone) at", Run(game, "wait 0.3", "show"));
		}

		[Fact]
		public void WrongTap_LocksTapsForASecondAndEveryFourthMissAnswersByVideo()
		{
			var game = Start();
			// The right tap sent straight after the miss prints no right sound, because taps are
			// locked for a second after a wrong one.
			var missed = Run(game, "wait 3", "tap 400 700", "tap 160 750", "show");
			Assert.Contains("[anim] Question: wrong\n[sound] wrong", missed);
			Assert.Contains("TickWrong(Clone) at (400, 700) white playing wrong", missed);
			Assert.DoesNotContain("[sound] right", missed);
			Assert.DoesNotContain("TickWrong", Run(game, "wait 1", "show"));

			// The first tap answers question one. After that, three misses on the lamp question
			// bring this level's misses to 4, counting the earlier one. That gives three wrong
			// sounds here, one ad dialog, and the lamp's spot ticked by the video.
			var offered = Run(game, "tap 160 750", "wait 1.1", "tap 160 750", "wait 1.1", "tap 400 700", "wait 1.1", "tap 400 700", "wait 1", "show");
			Assert.Equal(3, Regex.Matches(offered, @"\[sound\] wrong").Count);
			Assert.Single(Regex.Matches(offered, @"\[ad\] dialog"));
			Assert.Contains("本关失败次数 ==> 4", offered);
			Assert.Contains("Spot2 at (510, 400) white\n          TickRight(Clone)", offered);
		}

		[Fact]
		public void Drag_MovesThePictureWithinItsBorderAndIsNoTap()
		{
			var game = Start();
			var dragged = Run(game, "wait 3", "drag 360 500 400 450", "show");
			Assert.Contains("Picture at (400, 450) white", dragged);
			Assert.DoesNotContain("[sound]", dragged);
			// A drag by (+300, +450) from (400, 450) would reach (700, 900), but the picture stops
			// at (450, 590) on its border.
			Assert.Contains("Picture at (450, 590) white", Run(game, "drag 400 450 700 900", "show"));
		}

		[Fact]
		public void Pinch_ZoomsAboutItsCentreBetweenOneAndTwoTimes()
		{
			var game = Start();
			// The zoom is 150/100 = 1.5 about the pinch centre (260, 600). The picture at (360,
			// 500) moves to 260 + 100×1.5 = 410 and 600 − 100×1.5 = 450. The later pinches expect
			// the scale to be capped at 2 and floored at 1.
			var zoomed = Run(game, "wait 3", "pinch 260 600 100 150", "show");
			Assert.Contains("Picture at (410, 450) scale 1.5 white", zoomed);
			Assert.DoesNotContain("[sound]", zoomed);
			Assert.Contains("Picture at (410, 450) scale 2 white", Run(game, "pinch 410 450 100 400", "show"));
			Assert.Contains("Picture at (410, 450) scale 2 white", Run(game, "pinch 300 500 100 200", "show"));
			Assert.Contains("Picture at (410, 450) white", Run(game, "pinch 410 450 400 50", "show"));
		}

		[Fact]
		public void LastAnswer_SavesTheNextPackAndShowsTheEndPanel()
		{
			var done = Run(Start(), AnswerPackOne.Append("show").ToArray());
			Assert.Contains("[sound] complete", done);
			Assert.Contains("EndPanel at (360, 640)", done);
			Assert.Contains("Progress1 at", done);
			Assert.DoesNotContain("Progress2", done);
			Assert.Contains("id_pack=1", File.ReadAllText(_prefs));
		}

		[Fact]
		public void TwelfthPack_WrapsToTheFirstWithNoProgressMarkers()
		{
			// Preset prefs start the game on the last pack, which has two questions. Finishing it
			// saves pack 0 instead of 12.
			File.WriteAllText(_prefs, "id_pack=11");
			var done = Run(Start(), "wait 3", "tap 160 750", "wait 0.8", "tap 510 400", "wait 1.5", "show");
			Assert.Contains("\"第 12 关\"", done);
			Assert.Contains("EndPanel", done);
			Assert.DoesNotContain("Progress", done);
			Assert.Contains("id_pack=0", File.ReadAllText(_prefs));
		}

		[Fact]
		public void NextButton_LoadsTheNextPacksLevelAndDropsTheOldOne()
		{
			var game = Start();
			Run(game, AnswerPackOne);
			// "next" shows an interstitial and loads pack two within 0.1 seconds. Skip then
			// answers its first question by video.
			var next = Run(game, "click next", "wait 0.1", "show", "click skip", "wait 0.8", "show");
			Assert.Contains("[ad] interstitial", next);
			Assert.DoesNotContain("Level1(Clone)", next);
			Assert.DoesNotContain("EndPanel", next);
			Assert.Contains("LevelText at (360, 1240) \"第 2 关\"", next);
			Assert.Contains("\"KITCHEN\"", next);
			Assert.Single(Regex.Matches(next, @"\[fx\]"));
			Assert.Contains("Step1 at (300, 1040) green", next);
		}

		[Fact]
		public void Skip_PlaysTheVideoAndAnswersTheQuestion()
		{
			var game = Start();
			var skipped = Run(game, "wait 3", "click skip", "show");
			Assert.Contains("[ad] rewarded video", skipped);
			Assert.Contains("Spot1 at (160, 750) white\n          TickRight(Clone)", skipped);
			Assert.Contains("\"Find the lamp\"", Run(game, "wait 0.7", "show"));
		}

		[Fact]
		public void SoundButton_TurnsSoundOffAndOnAndSavesIt()
		{
			var game = Start();
			var off = Run(game, "wait 3", "click sound", "tap 160 750", "show");
			Assert.DoesNotContain("[sound]", off);
			Assert.Contains("sound at (60, 50) white sound_off", off);
			Assert.Contains("sound-game=1", File.ReadAllText(_prefs));
			var on = Run(game, "click sound", "show");
			Assert.Contains("[sound] ui_click", on);
			Assert.Contains("sound_on", on);
		}

		[Fact]
		public void SecondStart_ResumesTheSavedPackFromItsFirstQuestionWithItsSound()
		{
			Run(Start(), AnswerPackOne.Concat(new[] { "click next", "wait 0.1", "tap 160 750", "wait 0.8", "click sound" }).ToArray());
			// The second Game reads the prefs written by the first. It starts pack two from its
			// first question even though that question was answered before, and with sound off.
			var resumed = Run(Start(), "wait 3", "show");
			Assert.Contains("\"第 2 关\"", resumed);
			Assert.Contains("\"Find the cup\"", resumed);
			Assert.Contains("sound_off", resumed);
		}

		[Fact]
		public void Tutorial_PlaysThroughItsThreeSteps()
		{
			var game = Start(true);
			Assert.Contains("MaskRight at (240, 50)\n      Hand at (240, 50) playing handtap", Run(game, "wait 3", "show"));
			var zoomStep = Run(game, "click answer1", "wait 0.8", "click answer2", "show");
			Assert.Contains("Step1 at (300, 1040) green", zoomStep);
			Assert.Contains("MaskLeft at (360, 50)\n      Hand at (360, 50) playing handzoom", zoomStep);
			// Pinching 100 to 190 zooms the picture, which the zoom step waits for before answer2
			// advances it.
			var dragStep = Run(game, "pinch 360 500 100 190", "click answer2", "wait 0.8", "show");
			Assert.Contains("Step2 at (360, 1040) green", dragStep);
			Assert.Contains("Hand at (780, 50) playing handDrag", dragStep);
			Assert.Contains("Hand at (480, 50) playing handtap", Run(game, "drag 300 500 450 500", "show"));
			var done = Run(game, "click answer3", "wait 0.8", "show");
			Assert.DoesNotContain("Mask", done);
			Assert.Contains("[sound] complete", done);
		}
	}
}
