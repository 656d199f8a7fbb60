/*
 * Plays runs from the shop and checks in-game behaviour through the Play harness and Example.Host
 * input. It covers the meter and clock, lane swipes, bear switching and skills, bubble crashes and
 * joins, combos and fever, coin pickup, map recycling and the time limit. Most tests use
 * Play.Steer to play on until a wanted game state, then switch bears at CRASH.READY and wait for
 * CRASH.AFTER_WAIT before checking the effect. Private GameManager fields are read by name through
 * Play.Field, so renaming them breaks these tests.
 */
using System;
using System.Linq;
using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RunTests
	{
		/// <summary>
		/// Index of the first non-null slot in lineObjs, taken as the row's leftmost lane; it is -1
		/// when every slot is empty.
		/// </summary>
		static int Lane(GameManager g) { return Array.FindIndex(g.lineObjs, x => x != null); }

		[Fact]
		public void ARunStartedFromTheShopGoesAndItsMeterAndClockMove()
		{
			Play.Shop("sno=8101");
			GameManager game = Play.Run();
			// Button 4's sprite name must be the name for the bear at charStartNum[4] with "0_Btn"
			// appended.
			Assert.Equal(k.asf.charName[k.asf.charStartNum[4]] + "0_Btn", game.ingameUiManager.btnSprtie[4].spriteName);
			int meter = game.playerMove.meter;
			string time = game.timeLabel.text;
			Play.Wait(3f);
			// The meter must gain more than 30 in 3 s.
			Assert.True(game.playerMove.meter > meter + 30);
			Assert.NotEqual(time, game.timeLabel.text);
			Assert.Equal(game.playerMove.meter.ToString("n0") + "m", game.meterLabel.text);
			Play.NoErrors();
		}

		[Fact]
		public void ASwipeMovesTheRowOneLaneAndStopsAtTheEdge()
		{
			Play.Shop("sno=8102");
			GameManager game = Play.Run();
			int lane = Lane(game);
			Example.Host.Swipe(-1);
			Assert.Equal(lane - 1, Lane(game));
			// A second left swipe leaves the lane unchanged, showing the row stops at the edge one
			// step left of its start.
			Example.Host.Swipe(-1);
			Assert.Equal(lane - 1, Lane(game));
			// Two right swipes from lane - 1 end at lane + 1, stopping at that edge.
			Example.Host.Swipe(1);
			Example.Host.Swipe(1);
			Assert.Equal(lane + 1, Lane(game));
			Play.NoErrors();
		}

		[Fact]
		public void AButtonChangesTheBearsATapOnTheCurrentOneFiresItsSkillAndNothingWhilePausedOrOver()
		{
			Play.Shop("sno=8103");
			GameManager game = Play.Run();
			int toto = (int)PUZZLERUN_COLOR.TOTO, mumu = (int)PUZZLERUN_COLOR.MUMU;
			// Switching to another bear first makes the next TOTO press a change rather than a
			// skill tap.
			Play.Switch(game.textureNum == PUZZLERUN_COLOR.TOTO ? mumu : toto);
			Play.Switch(toto);
			Assert.Equal(PUZZLERUN_COLOR.TOTO, game.textureNum);
			Play.Until(() => game.crash == CRASH.READY);
			// Tapping the current bear at READY fires its skill: isToto turns on and its stack
			// label reads "0".
			Play.Switch(toto);
			Assert.True(game.playerMove.isToto);
			Assert.Equal("0", game.ingameUiManager.btnStackLabel[k.asf.charBtnIndex[toto]].text);
			Play.Until(() => !game.playerMove.isToto);

			// While paused, a switch must leave textureNum unchanged.
			game.ClickPauseButton();
			Play.Switch(mumu);
			Assert.Equal(PUZZLERUN_COLOR.TOTO, game.textureNum);
			game.ClickPauseButton();
			// The run plays out for up to 70 s, and a switch after game over is ignored as well.
			Play.Until(() => game.gameStage == GAME_STAGE.GAMEOVER, 70f);
			Play.Switch(mumu);
			Assert.Equal(PUZZLERUN_COLOR.TOTO, game.textureNum);
			Play.NoErrors();
		}

		[Fact]
		public void MumusSkillWithACoinRowAheadTurnsTheComingRowToCoinsWhenTheBearsReachIt()
		{
			Play.Shop("sno=8109");
			GameManager game = Play.Run();
			int mumu = (int)PUZZLERUN_COLOR.MUMU;
			// Steer until a coin row lies more than 5 units ahead of the player but before the
			// next bear row, with mumu safe to pick.
			Play.Steer(game, () => game.crash == CRASH.READY && Play.Field<bool>(game, "tempGetCoinPos") && Play.IsSafe(game, mumu)
				&& game.comingCoinPos > game.playerController.position.z + 5f && game.comingCoinPos < game.comingBearInfo.bearNumPosZ);
			// Mumu is made current first, so the next press fires its skill.
			if (game.textureNum != PUZZLERUN_COLOR.MUMU) Play.Switch(mumu);
			Play.Switch(mumu);
			// True when every lane from lineNumStart up to lineNumMax in the coming row is GOGO,
			// e.g. lanes 1 to 3 for start 1 and max 4.
			Func<bool> coins = () => Enumerable.Range(game.lineNumStart, game.lineNumMax - game.lineNumStart).All(l => game.comingBearInfo.myColors[l] == PUZZLERUN_COLOR.GOGO);
			Assert.False(coins());
			Play.Until(() => game.crash == CRASH.AFTER_WAIT);
			Assert.True(coins());
			Play.NoErrors();
		}

		[Fact]
		public void ABubbleOfTheBearsOwnKindCrashesOthersPopAndTheSameKindBesideTheRowJoins()
		{
			Play.Shop("sno=8104");
			GameManager game = Play.Run();
			int join = Play.SteerToJoin(game);
			// The expected count adds however many same-kind bubbles Play.Joins reports for the
			// chosen kind.
			int expected = game.bearCount + Play.Joins(game, join);
			Play.Switch(join);
			Play.Until(() => game.crash == CRASH.AFTER_WAIT);
			Assert.Equal(expected, game.bearCount);

			// crashes(c) counts the row's occupied lanes whose coming color is c.
			Func<int, int> crashes = c => game.lineObjs.Where((b, l) => b != null && (int)game.comingBearInfo.myColors[l] == c).Count();
			Play.Until(() => game.crash == CRASH.READY);
			// A kind that crashes some bears and has nothing to join lowers the count by exactly
			// crashes(lost).
			int lost = k.asf.charStartNum.First(c => crashes(c) > 0 && Play.Joins(game, c) == 0);
			expected = game.bearCount - crashes(lost);
			Play.Switch(lost);
			Play.Until(() => game.crash == CRASH.AFTER_WAIT);
			Assert.Equal(expected, game.bearCount);
			// Switching to a crashing kind at each READY until game over must leave no bears.
			while (game.gameStage != GAME_STAGE.GAMEOVER)
			{
				Play.Until(() => game.crash == CRASH.READY || game.gameStage == GAME_STAGE.GAMEOVER);
				if (game.gameStage != GAME_STAGE.GAMEOVER) Play.Switch(k.asf.charStartNum.First(c => crashes(c) > 0));
				Play.Until(() => game.crash == CRASH.AFTER_WAIT || game.gameStage == GAME_STAGE.GAMEOVER);
			}
			Assert.Equal(0, game.bearCount);
			Play.NoErrors();
		}

		[Fact]
		public void FullRowsCountCombosAndScoreFillTheFeverThatTurnsRowsToCoinsAndEndsBackToWalking()
		{
			GameManager game = Play.RunWith("8105", 3, new[] { 5, 6, 2, 3, 4 });
			// Lowering the combo needed for the first fever to 3 lets the test reach fever
			// quickly.
			game.feverOption[0].needComboMax = 3;
			Play.FillRow(game);
			Assert.Equal(3, game.bearCount);

			Play.Steer(game, () => Play.Field<int>(game, "comboNum") == 1);
			// The first combo scores 30.
			Assert.Equal(30, game.playerMove.score);
			Play.Steer(game, () => game.playerState == PLAYER_STATE.FEVER);
			string time = game.timeLabel.text;
			// During fever, the coming row's first three lanes turn to coins and the clock is
			// frozen for the 3 s wait.
			Play.Until(() => game.comingBearInfo.myColors.Skip(game.lineNumStart).Take(3).All(c => c == PUZZLERUN_COLOR.GOGO));
			Play.Wait(3f);
			Assert.Equal(PLAYER_STATE.FEVER, game.playerState);
			Assert.Equal(time, game.timeLabel.text);
			// Fever returns to WALK within 60 s, with blur and background hidden and feverPhase at
			// 1.
			Play.Until(() => game.playerState == PLAYER_STATE.WALK, 60f);
			Play.Wait(0.5f);
			Assert.False(game.feverBlur.activeSelf);
			Assert.False(game.backgroundFeverPlane.activeSelf);
			Assert.Equal(1, game.feverPhase);
			Play.NoErrors();
		}

		[Fact]
		public void PepesFreezeAndPoposTimeStopEndAndComeBackWhileUsesRemain()
		{
			GameManager game = Play.RunWith("8106", 3, new[] { 6, 3, 0, 1, 2 });
			// The array is read live by the lambdas below, so they see each skill become ready
			// again.
			bool[] ready = Play.Field<bool[]>(game, "skillActiveReady");
			foreach (int c in new[] { (int)PUZZLERUN_COLOR.PEPE, (int)PUZZLERUN_COLOR.POPO })
			{
				// For each kind: steer to a safe READY, make it current, wait until its skill is
				// ready, then tap it.
				Play.Steer(game, () => game.crash == CRASH.READY && Play.IsSafe(game, c));
				if (game.textureNum != (PUZZLERUN_COLOR)c) Play.Switch(c);
				Play.Until(() => ready[c]);
				string time = game.timeLabel.text;
				Play.Switch(c);
				Assert.Equal("1", game.ingameUiManager.btnStackLabel[k.asf.charBtnIndex[c]].text);
				// POPO's skill stops the clock, so the label is unchanged after 1 s.
				if (c == (int)PUZZLERUN_COLOR.POPO) { Play.Wait(1f); Assert.Equal(time, game.timeLabel.text); }
				Play.Until(() => ready[c]);
			}
			Play.NoErrors();
		}

		[Fact]
		public void CoinsInTheBearsLanesArePickedUpAndTheOthersLeft()
		{
			Play.Shop("sno=8107");
			GameManager game = Play.Run();
			Play.Steer(game, () => Play.Field<int>(game, "coinCount") > 0);
			// The first pickup adds 10 per bear, e.g. 3 bears give 30.
			Assert.Equal(10 * game.bearCount, Play.Field<int>(game, "coinCount"));
			Play.Wait(1f);
			// No CoinTrigger may remain more than 10 units behind the player.
			Assert.DoesNotContain(Engine.Behaviours.OfType<CoinTrigger>(), c => c.transform.position.z < game.playerController.position.z - 10);
			Play.NoErrors();
		}

		[Fact]
		public void ALongRunKeepsOnlyTheMapsTheBearsAreOn()
		{
			Play.Shop("sno=8110");
			GameManager game = Play.Run();
			// Setting timeMax and the private currTime to 1000 keeps the clock from ending the run
			// before 3000 m.
			game.timeMax = 1000f;
			typeof(GameManager).GetField("currTime", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(game, 1000f);
			Play.Steer(game, () => game.playerMove.meter > 3000, 200f);
			// The map queue must hold 1 to 5 entries, so passed maps are dropped during the run.
			Assert.InRange(Play.Field<System.Collections.Queue>(game, "mapQueue").Count, 1, 5);
			Play.NoErrors();
		}

		[Fact]
		public void TheClockHurriesAtTwentySecondsACheckpointAddsTimeAndLanesAndTimeUpEndsTheRun()
		{
			Play.Shop("sno=8108");
			GameManager game = Play.Run();
			Play.Steer(game, () => game.bigWarning.activeSelf);
			// The warning appears when the clock shows 19.
			Assert.Equal("19", game.timeLabel.text);
			// Crossing the checkpoint around 1000 m adds more than 5 s to the clock and opens a
			// fourth lane.
			Play.Steer(game, () => game.playerMove.meter > 990);
			int time = int.Parse(game.timeLabel.text);
			Play.Steer(game, () => game.playerMove.meter > 1010);
			Assert.True(int.Parse(game.timeLabel.text) > time + 5);
			Assert.Equal(4, game.lineNumMax - game.lineNumStart);
			// Time-up within 90 s ends the run at "0" and shows the more-play offer.
			Play.Steer(game, () => game.gameStage == GAME_STAGE.GAMEOVER, 90f);
			Assert.Equal("0", game.timeLabel.text);
			Assert.True(game.morePlayGo.activeSelf);
			Play.NoErrors();
		}
	}
}
