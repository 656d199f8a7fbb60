/*
 * Drives the shop's main panel, its store popup and the daily mission bar, all sharing the class's
 * temporary purchase fields and mission state. A store purchase takes two steps. First a SetBuy
 * method fills tempBuyQty, tempUseJewel and tempBuyStr from the price tables and sale rates. Then
 * an Ok handler sends those fields to the server, and its callback credits the same fields on
 * success. Jewel purchases first go through an outside payment call; off the lab server, a
 * "quantity,code" record is kept in ObscuredPrefs until the game server confirms, so a failed
 * grant can be resent. missionIndex has three kinds of value: zero or above is an active mission,
 * -1 a finished one, and below -1 a wait for the next daily reset.
 */
using UnityEngine;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

public partial class ShopManager : MonoBehaviour {


	/// <summary>
	/// My Char Event
	/// </summary>
	public void ClickMyCharOkBtn(){
		
		// The stored name is the chosen entry of charName with "0" appended. The same string is
		// saved and then used as the profile sprite name, so the saved value and the shown sprite
		// always match.
		KakaoLocalUser.Instance.extraData.myCharName = dataInstance.charName[tempMyChar] + "0";
		ObscuredPrefs.SetString (A.k.asf.path+A.k.asf.myCharKey, KakaoLocalUser.Instance.extraData.myCharName);
		
		if (Debug.isDebugBuild) Debug.Log("============================= Save myChar : "+A.k.asf.path+A.k.asf.myCharKey +" - "+KakaoLocalUser.Instance.extraData.myCharName);
		
		// Because of the concatenation above, the name is never null here, so the "c040" default
		// is not reached from this method.
		shopProfileView.charSprite.spriteName = (KakaoLocalUser.Instance.extraData.myCharName==null)?"c040":KakaoLocalUser.Instance.extraData.myCharName;
		
		shopProfileView.charSprite.MakePixelPerfect();
		// The drag panels are rebuilt with false and then true, the same pair
		// CreateRankInfoWithKakao uses when the friend rank list is empty.
		InitDragPanel(false);
		InitDragPanel(true);
		myCharSelectPopupGo.SetActive(false);
		// Both the confirm and the close handler return to prevState, so the popup leaves the view
		// as it was before it opened.
		viewState = prevState;
	}//==============================

	public void ClickCloseMyCharSelectBtn(){
		myCharSelectPopupGo.SetActive(false);
		viewState = prevState;
	}//==============================



	public void CreateRankInfoWithKakao(bool activePanel=true){
		
		// Until the data load reports complete, this method only calls OnCompleteLoad(4) and
		// returns, so none of the panel setup below runs on that call.
		if(!dataInstance.GetDataComplete()){
			dataInstance.OnCompleteLoad(4);
			return;
		}


		if(LoginManager.Instance.onProgressWorldRank){
			A.k.asf.shopManager.d55LoadingFogGo.SetActive(true);
		}

		if(!bgmManager.isBgmPlay){
			bgmManager.BgmPlay(0, true, .5f);
		}

		// With activePanel false, the main panel is left as it is, but the topbar, tutorial
		// checks, mission bar and hearts are still refreshed.
		if(!shopMainPanelGo.activeSelf && activePanel){
			shopMainPanelGo.SetActive(true);
		}

		if(!shopTopbarView.topbarPanelGo.activeSelf){
			shopTopbarView.topbarPanelGo.SetActive(true);
		}

		SetTopbarPanel();
		// CheckIngameTutorialComplete can reset ShopTutorial to 0, and
		// CheckShopTutorialInMainPanel reads ShopTutorial later, so their order matters.
		CheckIngameTutorialComplete();
		CheckMainPanelLockBtn();

		CheckShopTutorialInMainPanel();

		SetMissionBar();


		SetHeartInfoAll();

		// When hspServer_Test is false, the drag panels are rebuilt only while the friend rank
		// list is empty. When it is true, both rank lists are reloaded on every call.
		if(!hspServer_Test){
			if(Debug.isDebugBuild) Debug.Log("=================================== Check InitDrag 1");
			if(A.k.asf.friendRankDataList.Count<=0 ){
				if(Debug.isDebugBuild) Debug.Log("=================================== Check InitDrag 2");
				InitDragPanel(false);
				InitDragPanel(true);
			}
			if(Debug.isDebugBuild) Debug.Log("=================================== Check InitDrag 3");
		}
		else{
			M_ScrText.Instance.AddText("CreateRankInfoWithKakao LoadRank");
			LoginManager.Instance.LoadFriendRank();
			LoginManager.Instance.LoadWorldRank();
		}


		// goToShopDirect is a one-shot flag: it is cleared on first use and hides the main panel
		// and the loading fog that the setup above may have shown.
		if(goToShopDirect){
			goToShopDirect = false;
			if(shopMainPanelGo.activeSelf){
				d55LoadingFogGo.SetActive(false);
				shopMainPanelGo.SetActive(false);
			}
		}

	}



	private void SetSocialPointLabel(){

		// The same social point value is written to all three labels, so each place that shows it
		// stays in step.
		shopMainSocialPointLabel.text = dataInstance.userSocialPoint.ToString();
		requestHeartSPLabel.text= dataInstance.userSocialPoint.ToString();
		shopGachaView.socialPointLabel.text = dataInstance.userSocialPoint.ToString();
	}


//===================================== Shop Event a1===================================

	public void ReadyNewBtn() {
		// Both branches end in SetShopItemValue, because OnTuto1Complete calls it after saving the
		// tutorial step. The tutorial path is taken only when the hero count has reached its
		// maximum and ShopTutorial is still 0.
		viewState = ViewState.SHOP_ITEM;

		if(dataInstance.HeroNum==dataInstance.MaxHeroNum && A.k.asf.ShopTutorial==0){
			A.k.asf.TutorialSteps[0] = 1;
			OnTuto1Complete();
		}
		else{
			SetShopItemValue();
		}
	}//==============================

	public void OnTuto1Complete(){
		A.k.asf.ShopTutorial = 1;
		// The ES2 key is saveKeyPrefix, then the user's sno, then ShopTutorialKey, so each user
		// keeps a separate tutorial step.
		ES2.Save(A.k.asf.ShopTutorial, A.k.asf.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+A.k.asf.ShopTutorialKey);

		SetShopItemValue();
	}

//==================================MainPanel Event =========================================

	public void ClickMainShopBtn() {
		
		// The character panel is reset to the local origin only when it is being switched on, so
		// an open panel keeps its position.
		if (!shopCharView.charPanelGo.activeSelf) {
			shopCharView.charPanelGo.transform.localPosition = Vector3.zero;
			shopCharView.charPanelGo.SetActive (true);
		}
		
		tutoCostumeToggle = false;
		ClickShopCharTap ();
		RefreshShopCharView ();
		SetTopbarPanel ();
	}//==============================

	public void ClickMainGachaBtn() {
		SetGachaView ();
	}//==============================

	public void ClickMainMissionBtn() {
		SetMissionView ();
	}//==============================


	void CheckIngameTutorialComplete(){

		// OnGetTutoReward is set once the reward request is sent, so the reward is requested at
		// most once per data instance even if the main panel is rebuilt again. The saved shop
		// tutorial step also goes back to 0 here.
		if(dataInstance.isTutorialMode && dataInstance.tutorialStep == 1 && !dataInstance.OnGetTutoReward){
			GameMaster.Instance.RequestReward(3, 3, string.Empty, dataInstance.tutoRewardCoin, new TorretiaNetManager.Callback(OnTutoRewardCallback));
			A.k.asf.ShopTutorial = 0;
			ES2.Save(A.k.asf.ShopTutorial, A.k.asf.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+A.k.asf.ShopTutorialKey);
			dataInstance.OnGetTutoReward = true;
		}
	}//==============================

	void CheckShopTutorialInMainPanel(){

		// tempOverTuto is consumed by whichever branch fires. Step 4 opens tutorial panel 3 and
		// step 6 opens panel 2, and both set the PlayMaker global bool "isTuto" first.
		if(A.k.asf.ShopTutorial == 4 && tempOverTuto){
			tempOverTuto = false;
			PlayMakerGlobals.Instance.Variables.GetFsmBool("isTuto").Value = true;
			tutoPanelGo[3].SetActive(true);
		}
		else if(A.k.asf.ShopTutorial == 6 && tempOverTuto){
			tempOverTuto = false;
			PlayMakerGlobals.Instance.Variables.GetFsmBool("isTuto").Value = true;
			tutoPanelGo[2].SetActive(true);
			if(Debug.isDebugBuild) Debug.Log("=================================== gachaTtuto "+PlayMakerGlobals.Instance.Variables.GetFsmBool("isTuto").Value);
		}

	}//==============================


	void CheckMainPanelLockBtn(){
		// Each lock check keeps exactly one button of its pair active. For example, with
		// MinHeroNumForGachaLock 3, a HeroNum of 2 shows the lock button and a HeroNum of 3 shows
		// the gacha button.
		if(dataInstance.HeroNum < dataInstance.MinHeroNumForGachaLock){
			gachaInBtnGo.SetActive (false);
			gachaLockBtnGo.SetActive (true);
		}
		else{
			gachaInBtnGo.SetActive (true);
			gachaLockBtnGo.SetActive (false);
		}

		if(dataInstance.HeroNum < dataInstance.MinHeroNumForShopLock){
			shopInBtnGo.SetActive (false);
			shopLockBtnGo.SetActive (true);
		}
		else{
			shopInBtnGo.SetActive (true);
			shopLockBtnGo.SetActive (false);
		}
	}//=============================

	public void ClickFreeUpgradeBtn(){

		if(Debug.isDebugBuild) Debug.Log("Click Request UpgradeChar by Coin");
		d40ColGo.SetActive (true);
		// The request asks for the current level plus one, with both cost arguments set to 0. The
		// lambda reads shopEndState when the answer arrives, not when the button is clicked.
		GameMaster.Instance.RequestUpgradeChar (A.k.asf.charName[shopEndState]+"0", (A.k.asf.charLevel[shopEndState]+1), 0, 0, (TorretiaNetManager net) => {
			// The d40ColGo object is hidden on every answer, but the level is raised locally and
			// the upgrade effect played only on success.
			d40ColGo.SetActive(false);
			if (net.isSuccess) {
				A.k.asf.charLevel[shopEndState]++;
				shopCharView.charUpgradePlayMaker.Fsm.Event("UpEffect");
				SetShopCharView ();
				SetShopCharDescValue ();
			}
		});
	}//==============================


// ============================ Store Popup Event =================================

	public void SetCoinShop(){
		
		// Each loop runs over the length of the price label array, so every other label and object
		// array used in it must be at least that long. In sale mode, the sale label shows the full
		// cost and the price label shows the reduced one.
		if(dataInstance.SaleRates[1]>0){
			for(int i=0; i<storePopupView.coinShopPriceLabel.Length; i++){
				storePopupView.coinShopBuyQtyLabel[i].text = "+"+dataInstance.COIN_BUY_QTY[i].ToString("n0");
				
				storePopupView.coinShopSaleGo[i].SetActive(true);
				storePopupView.coinShopSaleLabel[i].text = "!J"+dataInstance.COIN_BUY_COST[i].ToString();
				
				// The discount is found with integer division, so it is rounded down and the price
				// rounded up. For example, cost 30 at rate 20 gives 30 - 600/100 = 24, and cost 25
				// at rate 10 gives 25 - 250/100 = 23.
				int saleRate = (int)dataInstance.COIN_BUY_COST[i] - (((int)dataInstance.COIN_BUY_COST[i]*dataInstance.SaleRates[1])/100);
				storePopupView.coinShopPriceLabel[i].text = "!J"+saleRate.ToString();
				storePopupView.coinShopBuyGo[i].SetActive(false);
			}
		}
		else{
			
			for(int i=0; i<storePopupView.coinShopPriceLabel.Length; i++){
				storePopupView.coinShopBuyQtyLabel[i].text = "+"+dataInstance.COIN_BUY_QTY[i].ToString("n0");
				
				storePopupView.coinShopSaleGo[i].SetActive(false);
				storePopupView.coinShopPriceLabel[i].text = "!J"+dataInstance.COIN_BUY_COST[i].ToString();
				storePopupView.coinShopBuyGo[i].SetActive(true);
			}
		}
		
	}//==============================


	public void SetJewelShop(){
		
		if(dataInstance.SaleRates[0]>0){
			for(int i=0; i<storePopupView.jewelShopSaleLabel.Length; i++){
				// For jewels, the sale rate is a bonus quantity, not a lower price. For example,
				// 100 jewels at rate 10 shows "+10", while the price label still shows the base
				// 100.
				int saleRate = (int)dataInstance.JEWEL_BUY_QTY[i]*dataInstance.SaleRates[0]/100;
				storePopupView.jewelShopSaleLabel[i].text = "+"+saleRate.ToString("n0");
				
				storePopupView.jewelShopSaleGo[i].SetActive(true);
				storePopupView.jewelShopPriceLabel[i].text = dataInstance.JEWEL_BUY_QTY[i].ToString("n0");
				
			}
		}
		else{
			
			for(int i=0; i<storePopupView.jewelShopSaleLabel.Length; i++){
				storePopupView.jewelShopSaleGo[i].SetActive(false);
				storePopupView.jewelShopPriceLabel[i].text = dataInstance.JEWEL_BUY_QTY[i].ToString("n0");
				
			}
		}
	}//==================================



	public void SetHeartShop(){
		
		if(dataInstance.SaleRates[2]>0){
			if(Debug.isDebugBuild) Debug.Log("============================ heart Sale: "+dataInstance.SaleRates[2].ToString());
			for(int i=0; i<storePopupView.heartShopPriceLabel.Length; i++){
				storePopupView.heartShopSaleGo[i].SetActive(true);
				storePopupView.heartShopSaleLabel[i].text = "!J"+dataInstance.HEART_BUY_COST[i].ToString();
				
				// This uses the same rounding as coins. For example, cost 15 at rate 30 gives 15 -
				// 450/100 = 11.
				int saleRate = (int)dataInstance.HEART_BUY_COST[i] - (((int)dataInstance.HEART_BUY_COST[i]*dataInstance.SaleRates[2])/100);
				storePopupView.heartShopPriceLabel[i].text = "!J"+saleRate.ToString();
				storePopupView.heartShopBuyGo[i].SetActive(false);
			}
		}
		else{
			
			for(int i=0; i<storePopupView.heartShopPriceLabel.Length; i++){
				storePopupView.heartShopSaleGo[i].SetActive(false);
				storePopupView.heartShopPriceLabel[i].text = "!J"+dataInstance.HEART_BUY_COST[i].ToString();
				storePopupView.heartShopBuyGo[i].SetActive(true);
			}
		}
	}//========================================
	

	/// <summary>
	/// Button N passes index N-1, so the four heart buttons cover indices 0 to 3 and the five coin
	/// and jewel buttons cover 0 to 4.
	/// </summary>
	public void ClickBuyHeart1Btn(){
		SetBuyHeart(0);
	}//==============================
	
	public void ClickBuyHeart2Btn(){
		SetBuyHeart(1);
	}//==============================

	public void ClickBuyHeart3Btn(){
		SetBuyHeart(2);
	}//==============================

	public void ClickBuyHeart4Btn(){
		SetBuyHeart(3);
	}//==============================
	
	public void ClickBuyCoin1Btn(){
		SetBuyCoin(0);
	}//==============================
	
	public void ClickBuyCoin2Btn(){
		SetBuyCoin(1);
	}//==============================
	
	public void ClickBuyCoin3Btn(){
		SetBuyCoin(2);
	}//==============================
	
	public void ClickBuyCoin4Btn(){
		SetBuyCoin(3);
	}//==============================
	
	public void ClickBuyCoin5Btn(){
		SetBuyCoin(4);
	}//==============================
	
	public void ClickBuyJewel1Btn(){
		// Unlike hearts and coins, a jewel button opens no confirm popup; it fills the purchase
		// fields and starts the payment at once.
		SetBuyJewel(0);
		ClickBuyJewelOkBtn ();
	}//==============================
	
	public void ClickBuyJewel2Btn(){
		SetBuyJewel(1);
		ClickBuyJewelOkBtn ();
	}//==============================
	
	public void ClickBuyJewel3Btn(){
		SetBuyJewel(2);
		ClickBuyJewelOkBtn ();
	}//==============================
	
	public void ClickBuyJewel4Btn(){
		SetBuyJewel(3);
		ClickBuyJewelOkBtn ();
	}//==============================
	
	public void ClickBuyJewel5Btn(){
		SetBuyJewel(4);
		ClickBuyJewelOkBtn ();
	}//==============================
	
	
	
	public void SetBuyHeart(int index){
		// The purchase fields set here are read later by ClickBuyHeartOkBtn and by
		// onBuyHeartComplete, so they must keep these values until the server answers.
		tempBuyQty = (int)dataInstance.HEART_BUY_QTY[index];
		
		if(dataInstance.SaleRates[2]>0){
			tempUseJewel = (int)dataInstance.HEART_BUY_COST[index] - (((int)dataInstance.HEART_BUY_COST[index]*dataInstance.SaleRates[2])/100);
		}
		else{
			tempUseJewel = (int)dataInstance.HEART_BUY_COST[index];
		}
		
		// The purchase code is "hs" plus the one-based slot, so index 0 gives "hs1".
		tempBuyStr = "hs"+(index+1).ToString();
		
		// A jewel count below the cost opens the move-to-jewel popup instead of the confirm popup.
		// An exact match counts as enough.
		if(A.k.asf.JewelCount < tempUseJewel){
			moveHeartToJewelPopGo.SetActive(true);
		}
		else{
			buyHeartPopGo.SetActive(true);
		}
	}//==============================
	
	
	public void SetBuyCoin(int index){
		tempBuyQty = (int)dataInstance.COIN_BUY_QTY[index];
		if(dataInstance.SaleRates[1]>0){
			tempUseJewel = (int)dataInstance.COIN_BUY_COST[index] - (((int)dataInstance.COIN_BUY_COST[index]*dataInstance.SaleRates[1])/100);
		}
		else{
			tempUseJewel = (int)dataInstance.COIN_BUY_COST[index];
		}
		// Coin codes follow the heart pattern with "cs", so index 4 gives "cs5".
		tempBuyStr = "cs"+(index+1).ToString();
		
		if(A.k.asf.JewelCount < tempUseJewel){
			moveCoinToJewelPopGo.SetActive(true);
		}
		else{
			buyCoinPopGo.SetActive(true);
		}
	}//==============================
	
	
	public void SetBuyJewel(int index){
		
		if(dataInstance.SaleRates[0]>0){
			// The jewel bonus is added to the quantity with integer division. For example, 100 at
			// rate 10 gives 110, and 55 at rate 10 gives 55 + 550/100 = 60.
			tempBuyQty = (int)dataInstance.JEWEL_BUY_QTY[index] + (((int)dataInstance.JEWEL_BUY_QTY[index]*dataInstance.SaleRates[0])/100);
		}
		else{
			tempBuyQty = (int)dataInstance.JEWEL_BUY_QTY[index];
		}
		
		tempBuyStr = "js"+(index+1).ToString();
		// tempBuyCodeStr is the product code passed to PurchaseJewel, while tempBuyStr is the code
		// sent to the game server.
		tempBuyCodeStr = "a_pr_p2_"+(index+1).ToString();
	}//==============================
	
	
	public void ClickBuyHeartOkBtn(){
		if(buyHeartPopGo.activeSelf){
			buyHeartPopGo.SetActive(false);
		}
		if(!d55LoadingFogGo.activeSelf){
			d55LoadingFogGo.SetActive(true);
		}
		// The heart request carries 0 as its second argument, next to the quantity, jewel cost and
		// code.
		GameMaster.Instance.RequestBuyHeart(tempBuyQty, 0, tempUseJewel, tempBuyStr, new TorretiaNetManager.Callback(onBuyHeartComplete));
	}//==============================
	
	public void ClickBuyCancelBtn(){
		if(buyHeartPopGo.activeSelf){
			buyHeartPopGo.SetActive(false);
		}
		
		if(buyCoinPopGo.activeSelf){
			buyCoinPopGo.SetActive(false);
		}
		
		// Clearing the fields means that a later Ok press without a fresh SetBuy call sends zero
		// quantity and cost.
		tempBuyQty = 0;
		tempUseJewel = 0;
		tempBuyStr = string.Empty;
		tempBuyCodeStr = string.Empty;

	}//==============================
	
	private void onBuyHeartComplete(TorretiaNetManager net){
		
		// Both fogs are hidden whatever the result. Balances change and the success popup opens
		// only on success, and jewels are deducted by the cost chosen in SetBuyHeart.
		if(d55LoadingFogGo.activeSelf){
			d55LoadingFogGo.SetActive(false);
		}
		if(d25FogGo.activeSelf){
			d25FogGo.SetActive(false);
		}
		if(net.isSuccess){
		A.k.asf.userHeart += tempBuyQty;
		A.k.asf.JewelCount -= tempUseJewel;
		SetTopbarPanel ();
		SetHeartCount ();
		
		
		buyHeartCompletePopGo.SetActive(true);
		}
	}//==============================
	
	
	
	public void ClickBuyCoinOkBtn(){
		if(buyCoinPopGo.activeSelf){
			buyCoinPopGo.SetActive(false);
		}
		
		if(!d55LoadingFogGo.activeSelf){
			d55LoadingFogGo.SetActive(true);
		}
		GameMaster.Instance.RequestBuyCoin(tempBuyQty, tempUseJewel, tempBuyStr, new TorretiaNetManager.Callback(onBuyCoinComplete));
	}//==============================

	private void onBuyCoinComplete(TorretiaNetManager net){
	
		if(d55LoadingFogGo.activeSelf){
			d55LoadingFogGo.SetActive(false);
		}
		if(d25FogGo.activeSelf){
			d25FogGo.SetActive(false);
		}
		
		if(net.isSuccess){
		A.k.asf.userCoin += tempBuyQty;
		A.k.asf.JewelCount -= tempUseJewel;
		
		SetTopbarPanel();

		buyCoinCompletePopGo.SetActive(true);
		}
	}//==============================
	

	public void ClickBuyJewelOkBtn(){

		// OnRequestComplete is cleared before the purchase starts. The payment result comes back
		// through onBuyJewelFromHsp.
		dataInstance.OnRequestComplete = false;
		LoginManager.Instance.PurchaseJewel (tempBuyCodeStr);
	}//==============================


	public void onBuyJewelFromHsp(bool onComplete){

		if(onComplete){
			if(Debug.isDebugBuild) Debug.Log("============================== receive Buy success from Hsp");
			// On the lab server, a successful payment is granted through item delivery. Elsewhere
			// it goes straight to RequestBuyJewel.
			if(dataInstance.isLabServer){
				HSPItemDelivery.RequestItemDelivery(new CallbackManager.DeliveryCallback());
			}
			else{
				RequestBuyJewel();
			}
		
		}
		else{
			if(Debug.isDebugBuild) Debug.Log("============================== receive Buy Fail from Hsp");
		}
	}//==============================
	
	public void RequestBuyJewel(){
		if(!dataInstance.isLabServer){
			// The record is written before the request is sent, so if the grant fails
			// CheckDelivery can rebuild and resend it. For example, 110 jewels with code "js2" are
			// stored as "110,js2".
			string tempSaveDelivery = tempBuyQty.ToString()+","+tempBuyStr;
			ObscuredPrefs.SetString(dataInstance.path+(string)(dataInstance.deliveryKey), tempSaveDelivery);

			if(Debug.isDebugBuild) Debug.Log("============================== save Delivery : "+tempSaveDelivery);
		}

		GameMaster.Instance.RequestBuyJewel(tempBuyQty, tempBuyStr, new TorretiaNetManager.Callback(onBuyJewelComplete));

	}//==============================

	private void onBuyJewelComplete(TorretiaNetManager net){
		if(net.isSuccess){
			if(Debug.isDebugBuild) Debug.Log("============================== receive Buy success from gameServer");
			// The pending record is removed only after the server confirms. On the lab server, the
			// delivery is finished with the stored item and transaction ids instead.
			if(!dataInstance.isLabServer){
				if(ObscuredPrefs.HasKey(dataInstance.path+(string)(dataInstance.deliveryKey))){
					ObscuredPrefs.DeleteKey(dataInstance.path+(string)(dataInstance.deliveryKey));
					if(Debug.isDebugBuild) Debug.Log("============================== delete Delivery ");
				}
			}
			else{
				HSPItemDelivery.FinishItemDelivery(A.k.asf.deliveryItemId, A.k.asf.deliveryTransactionId);
			}

			A.k.asf.JewelCount += tempBuyQty;
			SetTopbarPanel();
		}
		else{
			if(Debug.isDebugBuild) Debug.Log("============================== receive Buy Fail from gameServer");
			// Each failed answer leads to CheckDelivery, which resends the same record with this
			// method as its callback again, so a server that keeps failing keeps receiving the
			// request.
			CheckDelivery();
		}
	}//==============================

	private void CheckDelivery(){
		if(!dataInstance.isLabServer){
			if(ObscuredPrefs.HasKey(dataInstance.path+(string)(dataInstance.deliveryKey))){
				string tempSaveDelivery = ObscuredPrefs.GetString(dataInstance.path+(string)(dataInstance.deliveryKey));
				// The record splits on the comma into quantity and code; a quantity that is not a
				// whole number makes int.Parse throw.
				string[] tempDelivery = tempSaveDelivery.Split(',');
				
				if(Debug.isDebugBuild) Debug.Log("============================== check Delivery ");
				
				// The answer credits tempBuyQty, so it has to be the quantity re-sent.
				tempBuyQty = int.Parse(tempDelivery[0]);
				GameMaster.Instance.RequestBuyJewel(tempBuyQty, tempDelivery[1], new TorretiaNetManager.Callback(onBuyJewelComplete));
			}
		}

		// Item delivery is requested on every call, whether or not a pending record was found.
		HSPItemDelivery.RequestItemDelivery(new CallbackManager.DeliveryCallback());

	}//==============================
	

//======================================== Mission Event ======================================



	private void PopupMissionView(){
		// SetMissionView runs first so the labels are current before either popup opens. A
		// finished mission (-1) shows the congratulation popup with the reward and the fog; any
		// other index shows the mission popup.
		SetMissionView ();
		if (dataInstance.missionIndex == -1) {
			shopMissionCongratLabel[0].text = "Mission complete!\nYou Received\n"+dataInstance.LastMissionReward+"Coins!";
			shopMissionCongratGo[0].SetActive(true);
			if(!d25FogGo.activeSelf){
				d25FogGo.SetActive(true);
			}
		}
		else{
			shopMissionGo.SetActive(true);
		}
	}//==============================

	public void ClickDailyLoginOkBtn(){
		dailyLoginPopupGo.SetActive(false);
		// Closing the daily login popup leads straight into the vote event check.
		CheckVoteEvent();
	}//=============================

	public void ClickMissionOKBtn(){
		// tempEventIndex is checked before PlusTutoCoin, so the tutorial coin step (2 to 3, saved
		// per user) is handled only when tempEventIndex is -1 or below -4. Case -2 resets to -1
		// and then checks the daily login event, and any index of 0 or above requests the login
		// event reward.
		if(tempEventIndex == -4){
			shopMissionCongratGo[0].SetActive(false);
			d25FogGo.SetActive(false);
			tempEventIndex = -1;
		}
		else if(tempEventIndex == -3){
			d30ColGo.SetActive(false);
			shopMissionCongratGo[0].SetActive(false);
			tempEventIndex = -1;
			if(Debug.isDebugBuild) Debug.Log("==================================== checkDaily reward");
		}
		else if(tempEventIndex == -2){
			shopMissionCongratGo[0].SetActive(false);
			shopMissionCongratGo[1].SetActive(false);
			tempEventIndex = -1;
			CheckDailyLoginEvent();
		}
		else if(tempEventIndex >= 0){
			RequestLoginEventReward();
		}
		else if(dataInstance.PlusTutoCoin == 2){
			dataInstance.PlusTutoCoin = 3;
			ObscuredPrefs.SetInt (A.k.asf.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString () + A.k.asf.PlusTutoKey, dataInstance.PlusTutoCoin);
			shopMissionCongratGo[0].SetActive(false);
			shopMissionCongratGo[1].SetActive(false);
			d25FogGo.SetActive(false);
		}
		else{
			SetMissionBar();
			shopMissionCongratGo[0].SetActive(false);
			shopMissionCongratGo[1].SetActive(false);
			d25FogGo.SetActive(false);
		}

	}//==============================

	private void SetMissionView(){

		// At -1, the reward has already been credited in CheckCurrMission, so only the topbar is
		// refreshed. Below -1, the countdown text is refreshed and the bar is emptied.
		if(dataInstance.missionIndex == -1){
			shopMissionCheatBtnGo.SetActive(false);
			SetTopbarPanel();
		}
		else if(A.k.asf.missionIndex<-1){
			shopMissionCheatBtnGo.SetActive(false);
			CheckMissionResetTime();
			shopMissionSlider.value = 0f;
			shopMissionLabel.text = missionCurrBarMent;
			shopMissionPopupLabel.text = missionCurrBarMent;

		}
		else{

			if(dataInstance.isDevMode){
				shopMissionCheatBtnGo.SetActive(true);
			}

			if(Debug.isDebugBuild) Debug.Log("mission Index : "+A.k.asf.missionIndex);
			// Column 0 of MissionTable holds the mission type: 1 and 3 each pick their own text,
			// and any other value uses the third. The English text fills missionMax into a format
			// string; the other text appends it after the number.
			if(A.k.asf.MissionTable[A.k.asf.missionIndex, 0]==1){
				shopMissionPopupLabel.text = (englishFont)?string.Format(mission1Ment_eng, A.k.asf.missionMax.ToString("n0")):A.k.asf.missionMax.ToString("n0")+mission1Ment;
			}
			else if(A.k.asf.MissionTable[A.k.asf.missionIndex, 0]==3){
				shopMissionPopupLabel.text = (englishFont)?string.Format(mission3Ment_eng, A.k.asf.missionMax.ToString("n0")):A.k.asf.missionMax.ToString("n0")+mission2Ment;
			}
			else{
				shopMissionPopupLabel.text = (englishFont)?string.Format(mission2Ment_eng, A.k.asf.missionMax.ToString("n0")):A.k.asf.missionMax.ToString("n0")+mission3Ment;
			}
			shopMissionPopupLabel.text += "\n( Reward : "+dataInstance.LastMissionReward.ToString()+" Coins. )";
		}
	}//====================================



	private void SetMissionBar(){
		if(Debug.isDebugBuild) Debug.Log("================================= missionIndex : "+dataInstance.missionIndex.ToString()+" / "+dataInstance.missionMax.ToString());

		// needSetMissionResult is a one-shot flag: the fill coroutine starts, and a finished
		// mission opens its popup. The count and state checks below are skipped on that call.
		if(needSetMissionResult){
			needSetMissionResult = false;
			StartCoroutine(ExpFillIE());
			if(dataInstance.missionIndex == -1){
				PopupMissionView();
			}
		}	
		else if(dataInstance.missionIndex >= 0){
			string missionValueStr = dataInstance.myMissionValue.ToString()+" / "+dataInstance.missionMax.ToString();
			shopMissionLabel.text = missionValueStr;
			// This is float division. For example, 250 of 1000 sets the slider to 0.25.
			float missionProgress = (float)dataInstance.myMissionValue/(float)dataInstance.missionMax;
			shopMissionSlider.value = missionProgress;
		}
		else if(dataInstance.missionIndex == -1){

			//====== mission count check
			if(dataInstance.missionCount <dataInstance.MissionMaxCount){
				dataInstance.missionCount ++;
				ObscuredPrefs.SetInt(A.k.asf.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+"missionCount", dataInstance.missionCount);
				dataInstance.ResetMissionIndex();
				shopMissionLabel.text = dataInstance.myMissionValue.ToString()+" / "+dataInstance.missionMax.ToString();
				shopMissionSlider.value = (float)dataInstance.myMissionValue/(float)dataInstance.missionMax;
			}
			else{
				dataInstance.missionIndex = -2;
				ObscuredPrefs.SetInt(A.k.asf.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+"missionIndex", dataInstance.missionIndex);
				CheckMissionResetTime();
				shopMissionLabel.text = missionCurrBarMent;
				shopMissionSlider.value = 0f;
			}

		}
		else {
			CheckMissionResetTime();
			shopMissionSlider.value = 0f;
			shopMissionLabel.text = missionCurrBarMent;
		}
	}//====================

//--------------------- Mission cheat -------------
	public void ClickMissionCheatBtn(){
		// Raises the value to one below missionMax. For example, 300 of 1000 becomes 999, so the
		// next real progress finishes the mission.
		dataInstance.myMissionValue += ((int)dataInstance.missionMax - (int)dataInstance.myMissionValue -1);
		tempMissionAddValue = dataInstance.myMissionValue - tempMyMissionValue;
		ObscuredPrefs.SetInt(A.k.asf.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+"myMissionValue", (int)dataInstance.myMissionValue);
		SetMissionView();
		StartCoroutine(ExpFillIE());
	}//==============================
//--------- Set Current Mission ---------------
	private void CheckCurrMission(){
		// Only an active mission gains progress. The value before the gain is kept in
		// tempMyMissionValue so the amount added can be worked out afterwards.
		if(dataInstance.missionIndex < 0) return;

		tempMyMissionValue = dataInstance.myMissionValue;
		tempMissionAddValue = 0f;
		string missionValueStr = dataInstance.myMissionValue.ToString()+" / "+dataInstance.missionMax.ToString();
		shopMissionLabel.text = missionValueStr;
		if(Debug.isDebugBuild) Debug.Log("missionMax : "+dataInstance.missionMax);
		float missionProgress = (float)dataInstance.myMissionValue/(float)dataInstance.missionMax;
		shopMissionSlider.value = missionProgress;

		// The gain depends on the type in column 0. Type 1 adds score plus play count, type 3 adds
		// the best chasing distance, and any other type adds the combo.
		if(dataInstance.MissionTable[dataInstance.missionIndex,0]==1){
			dataInstance.myMissionValue += (dataInstance.MyScore+dataInstance.PlayCount);
		}
		else if(dataInstance.MissionTable[dataInstance.missionIndex,0]==3){
			dataInstance.myMissionValue += dataInstance.BestChasingDistance;
		}
		else{
			dataInstance.myMissionValue += dataInstance.MyCombo;
		}

		// Progress is capped at missionMax. For example, 800 plus a combo of 300 against a max of
		// 1000 stops at 1000, sets the index to -1, and gives an added value of 200.
		if(dataInstance.myMissionValue >= dataInstance.missionMax){
			dataInstance.myMissionValue = dataInstance.missionMax;
			dataInstance.missionIndex = -1;
			// The reward is paid here, once; the mission view only shows it.
			A.k.asf.userCoin += dataInstance.LastMissionReward;
			GameMaster.Instance.RequestReward(3, 10, string.Empty, (int)dataInstance.LastMissionReward);
		}

		tempMissionAddValue = dataInstance.myMissionValue - tempMyMissionValue;
		ObscuredPrefs.SetInt(A.k.asf.saveKeyPrefix+KakaoLocalUser.Instance.sno.ToString()+"myMissionValue", (int)dataInstance.myMissionValue);

	}//==============================

	private void ResetNextMissionTime(){

		System.DateTime updateTime = A.k.asf.GetCurrentTime();
	
		// If the current time is at or past the reset hour and minute, the next reset is tomorrow;
		// otherwise it is today. For example, with a 5:00 reset, 6:30 gives tomorrow at 5:00 and
		// 4:59 gives today at 5:00.
		if(updateTime.Hour> A.k.asf.RESET_MISSION_HOUR || updateTime.Hour == A.k.asf.RESET_MISSION_HOUR && updateTime.Minute >= A.k.asf.RESET_MISSION_MINUTE){
			A.k.asf.nextMissionTime = new System.DateTime(System.DateTime.Today.AddDays(1).Ticks);
		}
		else{
			A.k.asf.nextMissionTime = new System.DateTime(System.DateTime.Today.Ticks);
		}
		// Only the date is kept from the chosen day, and the time is set to the reset hour and
		// minute with zero seconds.
		A.k.asf.nextMissionTime = new System.DateTime(A.k.asf.nextMissionTime.Year, A.k.asf.nextMissionTime.Month, A.k.asf.nextMissionTime.Day,A.k.asf.RESET_MISSION_HOUR, A.k.asf.RESET_MISSION_MINUTE,0);

		A.k.asf.OutputText("nextTime : "+A.k.asf.nextMissionTime.ToString());
		// The next reset time is saved as its tick count in string form.
		ObscuredPrefs.SetString("nextMissionTime", A.k.asf.nextMissionTime.Ticks.ToString());
	}//============================
	
	void ResetMissionMax(){
		if(A.k.asf.missionIndex >= 0){
			// The last row of MissionTable uses column 1 as a fixed target. Other rows multiply
			// the user's best stat by column 1. For example, a best score of 5000 with factor 2
			// gives a target of 10000.
			if(A.k.asf.missionIndex == A.k.asf.MissionTable.GetLength(0)-1){
				A.k.asf.missionMax = A.k.asf.MissionTable[A.k.asf.missionIndex, 1];
			}
			else if(A.k.asf.MissionTable[A.k.asf.missionIndex, 0]==1){
				A.k.asf.missionMax = (KakaoLocalUser.Instance.extraData.bestScore * A.k.asf.MissionTable[A.k.asf.missionIndex, 1]);
			}
			else if(A.k.asf.MissionTable[A.k.asf.missionIndex, 0]==2){
				A.k.asf.missionMax = (KakaoLocalUser.Instance.extraData.bestCombo * A.k.asf.MissionTable[A.k.asf.missionIndex, 1]);
			}
			else{
				A.k.asf.missionMax = (KakaoLocalUser.Instance.extraData.bestDistance * A.k.asf.MissionTable[A.k.asf.missionIndex, 1]);
			}
			
		}
	}//============================================
	
	private void CheckMissionResetTime(){
		TimeSpan betweenTime = A.k.asf.nextMissionTime - A.k.asf.GetCurrentTime();
		// Negative ticks mean the reset time has passed. A new mission row is then picked at
		// random from 0 up to but not including the row count, progress goes back to 0, and the
		// target and next reset time are recomputed before saving.
		if(betweenTime.Ticks < 0){
			A.k.asf.missionIndex = UnityEngine.Random.Range(0, A.k.asf.MissionTable.GetLength(0));
			ObscuredPrefs.SetInt(dataInstance.path+"missionIndex", A.k.asf.missionIndex);
			A.k.asf.myMissionValue = 0;
			ObscuredPrefs.SetInt(dataInstance.path+"myMissionValue", (int)A.k.asf.myMissionValue);
			A.k.asf.onMissionToday = false;
			ResetMissionMax();
			ResetNextMissionTime();
			dataInstance.EMSave();
		}
		else if(betweenTime.Hours < 1){
			missionCurrBarMent = string.Format((englishFont)?missionBar2Ment_eng:missionBar2Ment, betweenTime.Minutes, betweenTime.Seconds);
		}
		else{
			missionCurrBarMent = string.Format((englishFont)?missionBar1Ment_eng:missionBar1Ment, betweenTime.Hours, betweenTime.Minutes);
		}
		
	}//===========================
	
	
	private void SetMissionTimeCount(){
		if(!A.k.asf.onMissionToday){
			return;
		}

	}//===============================

}
