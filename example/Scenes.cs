using UnityEngine;

namespace Example
{
	/// <summary>Which scripts each scene holds, and what the prefabs the scripts instantiate carry.</summary>
	public static class Scenes
	{
		public const string First = "Login";

		public static void Register()
		{
			SceneSetup.Prefabs["bgmPrefab"] = new[] { typeof(BgmManager) };
			SceneSetup.Prefabs["poolPrefab"] = new[] { typeof(SpawnPools) };
			SceneSetup.Prefabs["itemPrefab"] = new[] { typeof(Slot_Rank) };
			SceneSetup.Prefabs["costumeCharExtraPref"] = new[] { typeof(CostumeCharSelect) };
			// The bears and the gogo runner play their walk, move and fly animations.
			SceneSetup.Prefabs["obj"] = new[] { typeof(Animation) };
			SceneSetup.Prefabs["gogoObj"] = new[] { typeof(Animation), typeof(CharInfos) };
			// The coins carry their pick-up trigger.
			foreach (string coin in new[] { "coinPrefab", "coinObjs" })
			{
				SceneSetup.Prefabs[coin] = new[] { typeof(CoinTrigger) };
				SceneSetup.Tags[coin] = "coin";
			}
			// The notices' "don't show again" boxes start unticked.
			SceneSetup.Transparent.Add("noticeCheckSprite");
			SceneSetup.Transparent.Add("inviteNoticeCheckSprite");

			Engine.Scenes["Login"] = () =>
			{
				SceneSetup.Add("LoginRef", typeof(LoginRef));
				SceneSetup.Add("LoginManager", typeof(LoginManager));
			};
			Engine.Scenes["Loading"] = () => SceneSetup.Add("LoadingManager", typeof(LoadingManager));
			Engine.Scenes["0815_Shop"] = () => SceneSetup.Add("ShopManager", typeof(ShopManager));
			Engine.Scenes["MainGame"] = () =>
			{
				SceneSetup.Add("GameManager", typeof(GameManager), typeof(IngameItemManager));
				SceneSetup.Add("IngameUiManager", typeof(IngameUiManager));
				SceneSetup.Add("Player", typeof(PlayerMove));
				SceneSetup.Add("Main Camera", typeof(CameraMove), typeof(CurveShaderManager));
			};
		}
	}
}
