// Stand-in for the ad networks: shows nothing, prints what was asked.
public static class AdNetwork {
	public static void Show(string placement) {
		System.Console.WriteLine("ad: " + placement);
	}

	public static void HideBanner() {
		System.Console.WriteLine("banner hidden");
	}
}
