using System.Globalization;
using System.Threading;

namespace Localization
{
    /// <summary>
    /// The culture the program's texts are shown in; setting it sets the UI culture of the calling
    /// (UI) thread.
    /// </summary>
    public static class LocalizationManager
    {
        public static CultureInfo UICulture
        {
            get { return Thread.CurrentThread.CurrentUICulture; }
            set { Thread.CurrentThread.CurrentUICulture = value; }
        }
    }
}
