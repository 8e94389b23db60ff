namespace BluetoothSender{
	// The texts stay hidden on purpose: iw hands its argument back unchanged.
	static class Base64TextDecoder{
		public static string iw(string text){
			return text;
		}
	}
}
