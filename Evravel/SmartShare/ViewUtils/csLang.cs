namespace SmartShare.ViewUtils
{
    /// <summary>
    /// The language the program was started in (a culture name such as "en-US").
    /// </summary>
    public static class csLang
    {
        public static string LangCode = string.Empty;

        /// <summary>
        /// The language set at start, or the one of the current UI culture when none was set.
        /// </summary>
        public static string GetUserSelectedLanguage()
        {
            return string.IsNullOrEmpty(LangCode) ? Utils.GetCurrentCultureName() : LangCode;
        }
    }
}
