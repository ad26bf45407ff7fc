using DMCStack.Utils;
using SmartShare.ViewUtils;
using Xunit;

namespace Tests.Evravel.Play
{
    public class DMRProtocolTests
    {
        /// <summary>
        /// The main program finds the renderer program (009) by the title that program sets,
        /// SmartShareDMR_&lt;user&gt; (it sets no class name), and posts its play requests (701-703)
        /// in the message the renderer reads them from, 3005.
        /// </summary>
        [Fact]
        public void TheRendererProgramIsReachedByItsTitleAndItsRequestMessage()
        {
            Assert.Equal("SmartShareDMR_" + UserInfo.UserName, DMRProtocol.Instance.DMRTitle);
            Assert.Equal(3005, DMRProtocol.WM_USER);
        }
    }
}
