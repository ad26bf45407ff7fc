/*
 * Sets the thread's UI culture for each case, checks the code GetUserLang returns, and restores
 * the previous culture afterwards even if the check fails; ko-KR gives Kor, pt-BR gives Brz, and
 * ja-JP gives Eng.
 */
using System.Globalization;
using System.Threading;
using SmartShareStart;
using Xunit;

namespace Tests.Start
{
    public class UserLangTests
    {
        [Theory]
        [InlineData("ko-KR", "Kor")]
        [InlineData("pt-BR", "Brz")]
        [InlineData("ja-JP", "Eng")]
        public void GetUserLangGivesTheLanguageFilesCode(string culture, string code)
        {
            CultureInfo before = Thread.CurrentThread.CurrentUICulture;
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            try
            {
                Assert.Equal(code, ssSystemInfo.GetUserLang());
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = before;
            }
        }
    }
}
