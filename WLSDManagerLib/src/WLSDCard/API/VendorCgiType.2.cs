namespace WLSDManagerLib.WLSDCard.API
{
	/// <summary>
	/// Vendor cgi種別
	/// </summary>
	public enum VendorCgiType
	{
		/// <summary>Vendor cgi 0 (op=102)の処理を行います</summary>
		Op102,
		/// <summary>Vendor cgi 1 (op=117)の処理を行います</summary>
		Op117,
		/// <summary>Vendor cgi 2 (op=207)の処理を行います</summary>
		Op207,
		/// <summary>Vendor cgi 3 (op=300)の処理を行います</summary>
		Op300,
		/// <summary>Vendor cgi 4 (op=301)の処理を行います</summary>
		Op301,
		/// <summary>Vendor cgi 5 (op=302)の処理を行います</summary>
		Op302,
		/// <summary>Vendor cgi 6 (op=303)の処理を行います</summary>
		Op303,
		/// <summary>Vendor cgi 7 (op=304)の処理を行います</summary>
		Op304,
		/// <summary>Vendor cgi 8 (op=305)の処理を行います</summary>
		Op305,
	}

}
