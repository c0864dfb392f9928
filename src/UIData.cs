using GameGlobalInfo;

//======================================================================
//  whale-广告
//======================================================================
public class UIData {
	public static UIData _Instance = new UIData();

	// Shows the ad of that placement ("main", "noshow"); the banner comes back with it.
	public void ShowAd(string placement) {
		AdNetwork.Show(placement);
		GlobalInfo.hideBanner = false;
	}

	public void hideAdBN() {
		AdNetwork.HideBanner();
		GlobalInfo.hideBanner = true;
	}
}
