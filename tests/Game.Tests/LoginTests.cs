/*
 * Tests of the login scene. A successful sign-in must step its state label through the phases and
 * hand over to the Loading scene with the platform user and shared managers in place. A refused
 * sign-in, set with the signInError setting, must keep the Login scene with an alert whose OK
 * button asks to quit.
 */
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class LoginTests
	{
		[Fact]
		public void SignInStepsThroughThePhasesAndHandsOverToLoading()
		{
			Play.Start("loginType=Kakao", "sno=4242");
			LoginRef loginRef = Play.Script<LoginRef>();
			// One frame shows the first phase, and 0.1 s later the core login has completed.
			Engine.Frame();
			Assert.Equal("START_INITIALIZATION", loginRef.loginStateLabel.text);
			Play.Wait(0.1f);
			Assert.Equal("COMPLETE_HSPCORE_LOGIN", loginRef.loginStateLabel.text);
			Play.Until(() => Application.loadedLevelName == "Loading");

			Assert.Equal(4242, KakaoLocalUser.Instance.sno);
			Assert.Equal(eLoginType.Kakao, LoginManager.Instance.LoginType);
			// After the handover, login waits for the game server.
			Assert.Equal(LoginMngWhere.GAMESERVER_WAIT, LoginManager.Instance.loginWhere);
			Assert.NotNull(BgmManager.Instance);
			Assert.NotNull(SpawnPools.Instance);
			Play.NoErrors();
		}

		[Theory]
		[InlineData(61442, "The network is not stable.\nPlease try Puzzle Run again.")]
		[InlineData(-1000, "GAME INSPECTION")]
		[InlineData(9000002, "Request Friend Infomation Failed.\nPlease try Puzzle Run again.")]
		[InlineData(777, "Error (code : 777)")]
		public void RefusedSignInShowsTheCodesTextAndOkQuits(int code, string text)
		{
			Play.Start("signInError=" + code);
			Play.Wait(1f);

			LoginRef loginRef = Play.Script<LoginRef>();
			Assert.Equal("Login", Application.loadedLevelName);
			Assert.True(loginRef.alertPopupGo.activeSelf);
			Assert.Equal(text, loginRef.alertPopupLabel.text);
			Play.Tap("ClickPopupOkBtn");
			Assert.True(Engine.quitRequested);
		}
	}
}
