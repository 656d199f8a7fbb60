using A;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class RunTests
	{
		[Fact]
		public void ARunStartedFromTheShopGoesAndItsMeterAndClockMove()
		{
			Play.Shop("sno=8101");
			GameManager game = Play.Run();
			Assert.Equal(k.asf.hj[k.asf.jz[4]] + "0_Btn", game.ingameUiManager.btnSprtie[4].spriteName);
			int meter = game.playerMove.meter;
			string time = game.timeLabel.text;
			Play.Wait(3f);
			Assert.True(game.playerMove.meter > meter + 30);
			Assert.NotEqual(time, game.timeLabel.text);
			Assert.Equal(game.playerMove.meter.ToString("n0") + "m", game.meterLabel.text);
			Play.NoErrors();
		}
	}
}
