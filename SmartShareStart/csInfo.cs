namespace SmartShareStart
{
	/// <summary>
	/// The logged-on user, the language code of the language files (Update\xml\*_lang_&lt;code&gt;.xml) and the UI
	/// culture name, filled by App before any dialog opens.
	/// </summary>
	internal static class csInfo
	{
		public static string UserName = string.Empty;
		public static string UserLang = "eng";
		public static string LCName = string.Empty;
	}
}
