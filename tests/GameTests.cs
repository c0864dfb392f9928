/*
 * Plays the game through Host the way a player would and checks the text it prints. Begin restarts
 * the whole scene from a chosen level and saved progress, and Play feeds command lines while
 * capturing console output. Host, Engine, GlobalInfo, PlayerPrefs and Console are all static and
 * shared, which is why parallel test runs are switched off and each test starts with Begin.
 */
using System;
using System.IO;
using GameGlobalInfo;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// What the player can do, played through the host's scene and commands.
public class GameTests {
	// Starts the game on that level with that saved progress and runs its first frames.
	static string Begin(int level, int maxLevel = 0, int width = 800, int height = 480) {
		// Both values must be set before Start, because the scenes it leads to read them.
		GlobalInfo.selLevelNo = level;
		PlayerPrefs.SetInt("MaxLevel", maxLevel);
		Host.Start(width, height);
		// Six frames are enough for Loading to hand over to GamePlay, as the first test's "scene
		// GamePlay" check shows.
		return Play("wait 0.1");
	}

	static string Play(params string[] lines) {
		StringWriter output = new StringWriter();
		TextWriter was = Console.Out;
		// Console.Out is restored in the finally block, so a command that throws still leaves the
		// console as it was for the next test.
		Console.SetOut(output);
		try {
			foreach (string line in lines) Host.Do(line);
		} finally {
			Console.SetOut(was);
		}
		return output.ToString();
	}

	static string Eat(string tag, int count) {
		string output = "";
		// Each "enter" runs as its own Play call, with the outputs joined together.
		for (int i = 0; i < count; i++) output += Play("enter " + tag);
		return output;
	}

	static int Count(string text, string part) {
		// Counts non-overlapping matches by splitting: Count("3 / 0, 2 / 0", " / 0") splits into 3
		// pieces and returns 2.
		return text.Split(new string[] { part }, StringSplitOptions.None).Length - 1;
	}

	static float Bar() {
		// Throws NullReferenceException when the scene has no timeSlider, for example outside
		// GamePlay.
		return Engine.scene.Find(o => o.name == "timeSlider").GetComponent<UISlider>().value;
	}

	[Fact]
	public void StartAsksForTheMainAdAndOpensGamePlay() {
		string output = Begin(0) + Play("show");
		// The ad must be the very first line printed.
		Assert.StartsWith("ad: main", output);
		Assert.Contains("scene GamePlay, level 1", output);
	}

	[Theory]
	[InlineData(0, 7, "swimmanScore: 3 / 0", "boatmanScore: 2 / 0")]
	[InlineData(1, 10, "swimmanScore: 5 / 0", "beachmanScore: 3 / 0")]
	[InlineData(2, 15, "swimmanScore: 10 / 0", "yachtmanScore: 3 / 0")]
	[InlineData(3, 9, "yachtmanScore: 8 / 0", null)]
	[InlineData(4, 11, "housemanScore: 10 / 0", null)]
	public void LevelStartsWithItsSetBoardsFullBarLabelMusicAndAd(int level, int targets, string board1, string board2) {
		string output = Begin(level) + Play("show");
		// Begin's output is counted too, so this includes anything printed while Loading ran.
		Assert.Equal(2, Count(output, "ad: main"));
		Assert.Contains("sound: music", output);
		Assert.Contains("whale (" + level * 1000 + ".0, 0.0, 0.0)", output);
		Assert.Contains("time bar 1.00, fade 0.00, markers " + targets, output);
		Assert.Contains("label " + board1, output);
		// Only the boards the level uses show " / 0"; levels 3 and 4 have a single kind.
		Assert.Equal(board2 == null ? 1 : 2, Count(output, " / 0"));
		if (board2 != null) Assert.Contains("label " + board2, output);
		Assert.Contains("label LevelLabel: Level " + (level + 1), output);
		Assert.DoesNotContain("LevelLabel", Play("wait 0.8", "show"));
	}

	[Fact]
	public void StickTurnsAndMovesTheWhale() {
		Begin(0);
		string output = Play("stick 1 1", "wait 0.5", "show");
		Assert.Contains("facing (0.5, 0.0, 0.9), clip RightRound", output);
		Assert.DoesNotContain("whale (0.0, 0.0, 0.0)", output);
		Assert.Contains("waterParticle", output);
		Assert.Contains("clip LeftRound", Play("stick -1 0", "wait 0.1", "show"));
	}

	[Fact]
	public void OnlyABlockOnTheRightPushesTheWhaleBack() {
		Begin(0);
		// A Block_R one unit to the right pushes the whale back to z -0.3 without turning it,
		// while a Wall at the same spot lets it turn and does not push it.
		Assert.Contains("whale (0.0, 0.0, -0.3) facing (0.0, 0.0, 1.0)", Play("put Block_R 1 0 0", "stick 1 0", "wait 0.1", "show"));
		Begin(0);
		Assert.Contains("whale (0.0, 0.0, 0.0) facing (0.2, 0.0, 1.0)", Play("put Wall 1 0 0", "stick 1 0", "wait 0.2", "show"));
	}

	[Fact]
	public void RunSwimsFastForSevenTenthsOfASecond() {
		Begin(0);
		// One tenth of a second at the run speed covers 350 units.
		Assert.Contains("whale (0.0, 0.0, 350.0) facing (0.0, 0.0, 1.0), clip PlayerWalk x7", Play("tap RunPlayer", "wait 0.1", "show"));
		Assert.Contains("clip PlayerWalk x1", Play("wait 0.7", "show"));
		Assert.Contains("clip PlayerWalk x7", Play("key UpArrow", "wait 0.1", "show"));
	}

	[Fact]
	public void JumpPlaysItsClipThenSwimsOn() {
		Begin(0);
		Assert.Contains("clip Jump", Play("tap Jump", "wait 0.1", "show"));
		Assert.Contains("clip PlayerWalk", Play("wait 1", "show"));
	}

	[Fact]
	public void WhaleCalls() {
		Begin(0);
		Assert.Contains("sound: playerVoice", Play("tap OnPlayerVoice"));
	}

	[Fact]
	public void EatingCountsRefillsHidesAndCompletesATask() {
		Begin(0);
		string output = Play("enter SwimMan", "show");
		Assert.Contains("sound: deaManVoice", output);
		Assert.Contains("particles: killWaterPaticle", output);
		Assert.Contains("particles: bloodPaticle", output);
		Assert.Contains("clip Eat", output);
		Assert.Contains("time bar 1.25", output);
		Assert.Contains("label swimmanScore: 3 / 1", output);
		Assert.Contains("sound: deaWomanVoice", Play("enter SwimWoman"));
		output = Play("enter SwimMan", "wait 0.02", "show");
		Assert.Contains("ad: main", output);
		Assert.Contains("renwupanel", output);
		Assert.Contains("markers 4", output);
		output = Play("tap close", "show");
		Assert.Contains("banner hidden", output);
		Assert.DoesNotContain("renwupanel", output);
		output = Play("enter SwimMan", "show");
		Assert.DoesNotContain("ad: main", output);
		Assert.DoesNotContain("renwupanel", output);
	}

	[Fact]
	public void EatingRules() {
		Begin(0);
		Assert.Equal("", Play("stick 0 -1", "enter SwimMan", "stick 0 0"));
		float before = Bar();
		Eat("SwimMan", 3);
		// Time.deltaTime still holds the last frame's 1/60 s, so three meals raise the bar by 3/60
		// of timeLimit; it is compared to 4 decimals.
		Assert.Equal(before + 3 * Time.deltaTime * GlobalInfo.timeLimit, Bar(), 4);
		Assert.Contains("label swimmanScore: 3 / 3", Eat("SwimWoman", 1) + Play("show"));
		// Deactivating the man child of the first BoatMan makes eating that target leave the board
		// at 0.
		GameObject.FindGameObjectsWithTag("BoatMan")[0].GetComponent<ManScript>().man.SetActive(false);
		Assert.Contains("label boatmanScore: 2 / 0", Play("enter BoatMan", "show"));
		Eat("BoatMan", 1);
		Eat("BoatWoman", 1);
		Assert.Equal("", Play("put SwimMan 0 0 1", "enter SwimMan", "enter Deck"));
	}

	[Fact]
	public void BuildingAndDeckBreak() {
		Begin(0);
		// Entering and hitting the building each add to the count, for three break sounds in
		// total.
		Assert.Equal(3, Count(Play("enter Building", "hit Building"), "sound: breakSound"));
		Assert.Contains("particles: deckPaticle", Play("enter Deck", "wait 0.3"));
		// The deck is still there after 0.3 s but gone 0.1 s later.
		Assert.Single(GameObject.FindGameObjectsWithTag("Deck"));
		Play("wait 0.1");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Deck"));
	}

	[Fact]
	public void GroundStopsJumpAndSplashUntilLeft() {
		Begin(0);
		Assert.DoesNotContain("clip Jump", Play("hit Plane", "tap Jump", "wait 0.1", "show"));
		Assert.DoesNotContain("killWaterPaticle", Play("enter SwimMan"));
		Assert.DoesNotContain("waterParticle", Play("stick 0 1", "wait 0.1", "show"));
		Assert.Contains("clip Jump", Play("leave Plane", "tap Jump", "wait 0.1", "show"));
	}

	[Fact]
	public void EmptyTimeBarKillsTheWhaleThenFailWindowAndRetry() {
		Begin(0);
		// Forty seconds of play with no eating empty the bar.
		string output = Play("wait 40", "show");
		Assert.Contains("clip Death", output);
		Assert.DoesNotContain("FailedWin", output);
		output = Play("wait 3", "show");
		Assert.Contains("timeScale 0", output);
		Assert.Contains("fade 0.70", output);
		Assert.Contains("shown: FailedWin", output);
		output = Play("tap Retry", "wait 0.1", "show");
		Assert.Contains("time bar 1.00", output);
		Assert.DoesNotContain("FailedWin", output);
	}

	[Fact]
	public void FailureWaitsForTheWalkClipAndComesOnce() {
		Begin(0);
		string output = Play("stick 1 0", "wait 41", "tap Jump", "tap OnPlayerVoice", "tap RunPlayer", "wait 0.1", "show");
		// After 41 s the bar has gone just below zero, which prints as "-0.0" with F2.
		Assert.Contains("time bar -0.0", output);
		Assert.Contains("clip RightRound x1", output);
		Assert.DoesNotContain("playerVoice", output);
		output = Play("stick 0 0", "wait 4", "show");
		Assert.Equal(1, Count(output, "ad: noshow"));
		Assert.Contains("shown: FailedWin", output);
	}

	[Fact]
	public void MeetingAllQuotasWinsSavesMaxLevelAndOpensTheNext() {
		Begin(0);
		Eat("SwimMan", 3);
		// CongratWin must not appear within 0.9 s of the last quota, but must by 1.1 s.
		Assert.DoesNotContain("CongratWin", Eat("BoatMan", 2) + Play("wait 0.9", "show"));
		string output = Play("wait 0.2", "show");
		Assert.Contains("timeScale 0, MaxLevel 1", output);
		Assert.Contains("fade 0.70", output);
		Assert.Contains("shown: CongratWin", output);
		Assert.Contains("label LevelLabel: Level 2", Play("tap NextLevel", "wait 0.1", "show"));
	}

	[Fact]
	public void SavedProgressIsReadAndNeverLoweredAndLevelFiveIsTheLast() {
		Assert.Contains("MaxLevel 3", Begin(0, 3) + Play("show"));
		Eat("SwimMan", 3);
		Eat("BoatMan", 2);
		// Winning level 1 with a saved MaxLevel of 3 leaves it at 3.
		Assert.Contains("MaxLevel 3", Play("wait 1.1", "show"));
		Begin(4);
		Eat("HouseMan", 10);
		string output = Play("wait 1.1", "show");
		// Begin(4) saved MaxLevel 0, and winning the fifth level does not raise it.
		Assert.Contains("MaxLevel 0", output);
		Assert.Contains("shown: lastCongratWin", output);
	}

	[Fact]
	public void PauseResumeAndReplay() {
		Begin(0);
		string output = Play("tap GamePause", "wait 1", "show");
		Assert.Contains("ad: noshow", output);
		Assert.Contains("sound stopped: gameAudioSource", output);
		Assert.Contains("timeScale 0", output);
		Assert.Contains("time bar 1.00, fade 0.70", output);
		Assert.Contains("shown: pauseWin", output);
		output = Play("tap GameResume", "show");
		Assert.Contains("ad: main", output);
		Assert.Contains("fade 0.00", output);
		Assert.Contains("shown: uiControlls TouchController", output);
		output = Play("wait 2", "tap GamePause", "tap Replay", "wait 0.1", "show");
		Assert.Contains("time bar 1.00", output);
		Assert.Contains("label LevelLabel: Level 1", output);
	}

	[Fact]
	public void ExitDialog() {
		Begin(0);
		Assert.Contains("shown: exitWin", Play("tap GamePause", "tap ShowExit", "show"));
		string output = Play("tap quitNoButtonPress", "show");
		Assert.Contains("timeScale 1", output);
		Assert.DoesNotContain("exitWin", output);
		Play("tap quitYesButtonPress");
		Assert.True(Engine.quit);
		// Reset by hand, since nothing else clears it and the next command would otherwise see the
		// game as quit.
		Engine.quit = false;
		Play("tap Exit");
		Assert.True(Engine.quit);
	}

	[Fact]
	public void MainMenuPanel() {
		Begin(0);
		string output = Play("tap LoadMainMenu", "show");
		Assert.Contains("ad: main", output);
		Assert.Contains("mainpanel", output);
		output = Play("tap close", "show");
		Assert.Contains("banner hidden", output);
		Assert.DoesNotContain("mainpanel", output);
		output = Play("tap LoadMainMenu", "tap sure", "wait 0.1", "show");
		Assert.Contains("banner hidden", output);
		Assert.Contains("scene MainMenu", output);
		Assert.True(GlobalInfo.hideBanner);
	}

	[Fact]
	public void HealthReminderEveryThirtySecondsAndDismissingItPauses() {
		Begin(0);
		// The reminder appears between 29.8 s and 30 s.
		Assert.DoesNotContain("jiankangpanel", Play("wait 29.8", "show"));
		Assert.Contains("jiankangpanel", Play("wait 0.2", "show"));
		string output = Play("tap jiankangsure", "show");
		Assert.Contains("shown: pauseWin", output);
		Assert.Contains("timeScale 0", output);
		Play("tap GameResume");
		// After resuming and eating, the next reminder is again 30 s away.
		Eat("SwimMan", 3);
		Assert.DoesNotContain("jiankangpanel", Play("wait 29.8", "show"));
		Assert.Contains("jiankangpanel", Play("wait 0.2", "show"));
	}

	[Fact]
	public void NumberKeysOpenLevelsOneToFive() {
		Begin(0);
		Assert.Contains("label LevelLabel: Level 3", Play("key Alpha3", "wait 0.1", "show"));
		// Alpha6 opens nothing, so level 3 stays and its label has already gone.
		string output = Play("wait 1", "key Alpha6", "wait 0.1", "show");
		Assert.Contains("scene GamePlay, level 3", output);
		Assert.DoesNotContain("LevelLabel", output);
	}

	[Fact]
	public void MarkersOnlyForTargetsAheadWithinSight() {
		Begin(0);
		// The targets behind, to the side, or 6000 ahead add no marker, so 7 stays 7; one 4000
		// ahead adds the eighth.
		Assert.Contains("markers 7", Play("put TargetMan 0 0 -10", "put TargetMan 10 0 1", "put TargetMan 0 0 6000", "wait 0.02", "show"));
		Assert.Contains("markers 8", Play("put TargetMan 0 0 4000", "wait 0.02", "show"));
	}

	[Fact]
	public void GuiScalesFrom800x480ToTheScreen() {
		// At 400x240 every value is halved: inset (10, 20, 100, 50) becomes (5, 10, 50, 25),
		// offset (40, 60) becomes (20, 30), and font 20 becomes 10.
		Assert.Contains("gui: inset (5.0, 10.0, 50.0, 25.0), offset (20.0, 30.0), font 10", Begin(0, 0, 400, 240) + Play("show"));
	}
}
