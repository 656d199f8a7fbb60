/*
 * Translates event strings from the login startup flow into the names of the states those events
 * should trigger, using one lookup table that the constructor fills. Startup events cover server
 * login, Facebook data, friend sorting and game server access. Guest play has its own event keys,
 * and its game server keys resolve to the same state names as the normal flow's keys.
 */
using UnityEngine;
using System.Collections.Generic;

//---------------------------------------------------------------------------------------
/*
//! @brief 状態管理メッセージクラス
//！──────────────────────────────────────
//! 状態遷移を管理する為に用意した本クラスは、
//! 状態遷移に繋がるイベント単位での行動を表す文字列を、
//! それをトリガーとして発生して欲しい状態の名前に変換する
//！──────────────────────────────────────
*/
public class LoginStateMessage {
	
	/// <summary>
	/// Keyed by event string and valued by state name. Values may repeat across keys, but keys must
	/// stay unique, because Dictionary.Add throws ArgumentException on a duplicate key, both in the
	/// constructor and for any caller adding to this public field.
	/// </summary>
	public Dictionary<string, string> stateDict = new Dictionary<string, string>();
	
	//---------------------------------------------------------------------------------------
	/*!
	//! @brief  インスタンス プロパティの初期化
	//---------------------------------------------------------------------------------------
	*/
	public LoginStateMessage()
	{
		//! ▼ゲーム立ち上げ時
		//スタートボタン押下時
		stateDict.Add("START_GAME", "START_INITIALIZATION");
		//リスタートボタン押下時
		stateDict.Add("RESTART_GAME", "RESTART_INITIALIZATION");
		
		//！HspCoreのサーバーアクセス開始時のステート
		stateDict.Add("HSPCORE_WAIT", "WAIT_HSPCORE_LOGIN");
		//！HspCoreのサーバーアクセスの開始決定直後のステート。通常は通らない
		stateDict.Add("HSPCORE_START", "");
		//！HspCoreのサーバーアクセスで返答を受けた直後のステート
		stateDict.Add("HSPCORE_COMPLETE", "COMPLETE_HSPCORE_LOGIN");
		
		//！Facebookへのアクセス開始時のステート
		stateDict.Add("FACEBOOK_WAIT", "RECEIPT_FACEBOOK_DATA");
		//！Facebookのサーバーアクセスの開始決定直後のステート。通常は通らない
		stateDict.Add("FACEBOOK_START", "");
		//！Facebookのサーバーアプセスで返答を受けた直後のステート
		stateDict.Add("FACEBOOK_COMPLETE", "COMPLETE_FACEBOOK_DATA");
		
		//！HspCoreのフレンド情報分類開始時のステート
		stateDict.Add("HSP_FRIEND_WAIT", "SORT_FRIEND_DATA");
		//！HspCoreのフレンド情報分類の開始決定直後の確認用ステート
		stateDict.Add("HSP_FRIEND_START", "");
		//！HspCoreのフレンド情報分類での返答を受けた直後の独自ステート
		stateDict.Add("HSP_FRIEND_COMPLETE", "COMPLETE_FRIEND_DATA");
		
		//！ゲームサーバーへのアクセス開始時のステート
		stateDict.Add("GAMESERVER_WAIT", "ACCESS_GAME_SERVER");
		//！ゲームサーバーへの接続処理開始直後のステート。考慮不要
		stateDict.Add("GAMESERVER_START", "");
		//！ゲームサーバーへのアクセス処理完了
		stateDict.Add("GAMESERVER_COMPLETE", "COMPLETE_GAME_SERVER");
		
		//！MyPageへの遷移の為のステート
		stateDict.Add("ACTIVATE_NEXT_SCENE", "");
		
		//！▲ゲーム立ち上げ時
		
		//! ▼ゲストプレイ選択時
		//ゲストプレイ選択時
		stateDict.Add("GUEST_HSPCORE_COMPLETE", "SELECT_GUEST_PLAY");
		
		//！ゲームサーバーへのアクセス開始時のステート
		stateDict.Add("GUEST_GAMESERVER_WAIT", "ACCESS_GAME_SERVER");
		//！ゲームサーバーへのアクセス処理完了
		stateDict.Add("GUEST_GAMESERVER_COMPLETE", "COMPLETE_GAME_SERVER");
		
		//！▲ゲストプレイ選択時
	}
}
