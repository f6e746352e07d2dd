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
	/// Each job of the game played in the example's scene with a player's commands, checked on what it prints.
	/// </summary>
	public class JobTests
	{
		static readonly string[] AnswerPackOne = { "wait 3", "tap 160 750", "wait 0.8", "tap 510 400", "wait 0.8", "tap 310 200", "wait 1.5" };
		readonly string _prefs = Path.GetTempFileName();

		Game Start(bool tutorial = false)
		{
			UnityEngine.PlayerPrefs.path = _prefs;
			Console.SetOut(TextWriter.Null);
			return new Game(tutorial);
		}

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
		public void SecondStart_ResumesTheSavedPackFromItsFirstQuestionWithItsSound()
		{
			Run(Start(), AnswerPackOne.Concat(new[] { "click next", "wait 0.1", "tap 160 750", "wait 0.8", "click sound" }).ToArray());
			var resumed = Run(Start(), "wait 3", "show");
			Assert.Contains("\"第 2 关\"", resumed);
			Assert.Contains("\"Find the cup\"", resumed);
			Assert.Contains("sound_off", resumed);
		}
	}
}
