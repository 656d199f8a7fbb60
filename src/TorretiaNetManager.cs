/*
 * Performs one signed, encrypted POST to the game server and exposes the outcome through
 * properties that a polling caller reads. post adds the command as c and serializes the parameters
 * to JSON. It sends an MD5 signature as h and the AES-encrypted JSON as d, then waits for the WWW
 * request. The reply carries a 32-character hash followed by the encrypted body. The hash is
 * checked against the decrypted text before the JSON is parsed for the result code r and the
 * server timestamp ts.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using LitJson;

public class TorretiaNetManager
{
	private const	string	NET_GATEWAYURL	= "http://www.gamehost.example/pzrun/_server_/index.php";
	private const	string	NET_HASHKEY		= "YOUR_HASH_KEY";
	/// <summary>
	/// APP_VERSION is prefixed to every signed string, so client and server must use the same value
	/// for hashes to match.
	/// </summary>
	private const	string	APP_VERSION		= "KOR20130714";
	
	/// <summary>
	/// The same key and IV build the cipher that encrypts the request and decrypts the reply.
	/// </summary>
	private const	string	NET_CRYPTKEY	= "YOUR_CRYPT_KEY";
	private const	string	NET_CRYPTIV		= "YOUR_CRYPT_IV";
	
	private	JsonData	_result;
	/// <summary>
	/// Holds the server's r value on parsed replies, or the local codes -9001 for a hash mismatch
	/// and -9999 for a transport error.
	/// </summary>
	private	short		_resultCode;
	private	bool		_isDone;
	private	bool		_isSuccess;
	private	string		_error;
	
	public	JsonData	result { get{return _result;} set{_result = value;} }
	public	short		resultCode { get{return _resultCode;} set{_resultCode = value;} }
	public	bool		isDone { get{return _isDone;} set{_isDone = value;} }
	public	bool		isSuccess { get{return _isSuccess;} set{_isSuccess = value;} }
	public	string		error { get{return _error;} set{_error = value;} }
    
    // functions
    private string netHash(string dataStr)
    {
        // The signature is md5 of version, payload and hash key concatenated, and is used for both
        // the outgoing JSON and the decrypted reply.
        return	md5(APP_VERSION + dataStr + NET_HASHKEY);
    }
    
    /// <summary>
    /// Hashes the UTF-8 bytes and writes them as lowercase hex, padding each byte to two digits, so
    /// byte 0x0a becomes 0a. Sixteen hash bytes give exactly 32 characters, so the final PadLeft
    /// leaves the string unchanged.
    /// </summary>
    private	string	md5(string strToEncrypt)
	{
		
		System.Text.UTF8Encoding	ue = new System.Text.UTF8Encoding();
		byte[]	bytes = ue.GetBytes(strToEncrypt);
		
		// encrypt bytes
		MD5CryptoServiceProvider	md5 = new MD5CryptoServiceProvider();
		byte[] hashBytes = md5.ComputeHash(bytes);
		
		// Convert the encrypted bytes back to a string (base 16)
		string	hashString = "";
		
		for (int i = 0; i < hashBytes.Length; i++)
		{
			hashString += Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
		}
		
		return hashString.PadLeft(32, '0');
	}
    
    // Post Coroutine...
    
    public IEnumerator post(string cmd, Dictionary<string, string> param)
    {
		// Resets every output so a reused manager does not report an earlier result while this
		// post is running.
		this._isDone		= false;
		this._isSuccess		= false;
		this._result		= null;
		this._error			= null;
		this._resultCode	= 0;
		
		string	dataStr	= null;
		
		// A null dictionary is replaced with an empty one; a supplied dictionary gets c added in
		// place, which throws if it already holds c.
		if (param == null)	param = new Dictionary<string, string>();
		param.Add("c", cmd);
		
		// 암호화...
		//-----------------------------
		dataStr	= JsonMapper.ToJson(param);
		AESCipher	Cipher = new AESCipher(NET_CRYPTKEY, NET_CRYPTIV);
		//-----------------------------
		
		
		// pack to formatter...
		//-----------------------------
		WWWForm	form	= new WWWForm();
		// The hash covers the plaintext JSON, so the receiver must decrypt d before it can verify
		// h.
		form.AddField("h", netHash(dataStr));
		form.AddField("d", Cipher.Encrypt(dataStr));
		
		// hsp
		HSPServiceProperties	gameServiceProperties = HSPCore.GetInstance().GetServiceProperties();
		// The host comes from the HSP service properties gateway entry and is wrapped into the
		// request URL.
		string					gateway = gameServiceProperties.GetServerAddress(HSPServiceProperties.HSPServerName.HSPServerName_Gateway);
		string					url = "http://" + gateway + "/_server_/index.php";
		if (Debug.isDebugBuild)	Debug.Log("=================================== connect Server : " + url);
		
		// A null or empty gateway asks the service properties to reload; the URL already built
		// above is still the one posted to.
		if (gateway == null || gateway.Length <= 0)
			gameServiceProperties.LoadServiceProperties(new CallbackManager.ServicePropertiesCallback());
		
		WWW	www	= new WWW(url, form);

		while (!www.isDone)
		{
			yield return null;
		}
		
		// The launching state is read after the response arrives; each listed state is only
		// logged.
		HSPServiceProperties.HSPLaunchingState serverState = gameServiceProperties.GetLaunchingState();
		Debug.Log("=================================== serverState : " + serverState.ToString());
		
		switch (serverState)
		{
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateSuccess:
				Debug.Log("=================================== serverState : OK");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateNotRegisteredGame:
				Debug.Log("=================================== serverState : 등록되지 않은 게임");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateIsNecessaryUpdate:
				Debug.Log("=================================== serverState : 필수 업데이트 필요");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateNeedRecommendUpdate:
				Debug.Log("=================================== serverState : 권장 업데이트 필요");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateIsMaintainGame:
				Debug.Log("=================================== serverState : 게임 점검중");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateIsMaintainAll:
				Debug.Log("=================================== serverState : 한게임 점검중");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateIsMaintainPlatform:
				Debug.Log("=================================== serverState : 플랫폼 점검중");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateResourceUpdateFail:
				Debug.Log("=================================== serverState : 리소스 업데이트 실패");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateCannotUseDevice:
				Debug.Log("=================================== serverState : 사용할 수 없는 기기");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateIsBlockedDevice:
				Debug.Log("=================================== serverState : 차단된 기기");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateServiceClosed:
				Debug.Log("=================================== serverState : 서비스 종료");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateErrorInAccessingLocalClientDB:
				Debug.Log("=================================== serverState : 내부 오류");
				break;
			case HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateErrorInNetwork:
				Debug.Log("=================================== serverState : 서버와 연결 실패");
				break;
		}
		
		// Any launching state whose enum value is greater than Success makes the handler get 4,
		// whether or not the HTTP request itself failed.
		if (serverState > HSPServiceProperties.HSPLaunchingState.HSPLaunchingStateSuccess && GlobalVariables.Instance.cachedServerStatus.wahitFunc != null)
		{
			GlobalVariables.Instance.cachedServerStatus.wahitFunc(4);
		}
		
		if (string.IsNullOrEmpty(www.error))
		{
			if (Debug.isDebugBuild)	Debug.Log("=================================== www.error  : not found");
			
			
			// unpack...
			//-----------------------------
			string	r			= www.text;
			// A body too short to hold the hash fails as a hash that does not match.
			string	hash		= r.Length < 32 ? null : r.Substring(0, 32);
			// Everything after the first 32 characters is the encrypted body, decrypted with the
			// same key and IV used for sending.
			string	resultStr	= hash == null ? string.Empty : Cipher.Decrypt(r.Substring(32));
			
			if (Debug.isDebugBuild)	Debug.Log(resultStr);
			
			// A mismatch finishes the post with code -9001, a null result and an error message,
			// before any JSON parsing.
			if (hash != netHash(resultStr))
			{
				Debug.Log("Critical Error - Hash is not match.");
				
				this._isDone		= true;
				this._isSuccess		= false;
				this._result		= null;
				this._error			= "Critical Error - Hash is not match.";
				this._resultCode	= -9001;
				
				yield break;
			}
			
			JsonData	getResult = JsonMapper.ToObject(resultStr);
			// Every verified reply must carry r and ts; ts updates the locally cached server time.
			this._resultCode = short.Parse(getResult["r"].ToString()) ;
			
			GlobalVariables.Instance.cachedServerStatus.setLocalTimeStamp(int.Parse(getResult["ts"].ToString()));
			
			// Codes below 1 finish as failures but keep the parsed JSON and the server's code so
			// the caller can inspect them.
			if (this._resultCode < 1)
			{
				Debug.Log("Critical Error.");
				
				this._isDone		= true;
				this._isSuccess		= false;
				this._result		= getResult;
				this._error			= "Critical Error";
				
				yield break;
			}
			
			// error 체크는 상위 클래스에서 처리
			this._isDone		= true;
			// Only r equal to 1 counts as success; larger codes finish with isSuccess false and
			// the parsed result kept.
			this._isSuccess		= (this._resultCode == 1) ? true : false;
			this._result		= getResult;
			this._error			= null;
			//-----------------------------
		}
		else
		{
			// A transport failure records the WWW error text and code -9999, with isDone left
			// false.
			this._isDone		= false;
			this._isSuccess		= false;
			this._result		= null;
			this._error			= www.error;
			this._resultCode	= -9999;
			
			if (Debug.isDebugBuild)	Debug.Log("=================================== www.error : " + www.error);
		}
    }
    
    // Delegate for callback..
    public delegate void Callback(TorretiaNetManager	net);
}
