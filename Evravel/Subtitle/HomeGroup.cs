/*
 * Wraps a COM object that reports home group membership; the constructor creates the object and
 * IsMember reads the answer through a ref flag.
 */
using DMCStack.Utils;
using MS_VFS_HOMENETWORK;

namespace Evravel.Subtitle
{
    public class HomeGroup
    {
        
        private IHomeGroup ihg = null;
        private ILog logger = FileLogger.Instance;

        public HomeGroup()
        {
            if (ihg == null)
            {
                HomeGroupCom cp = new HomeGroupCom();
                ihg = (IHomeGroup)cp;
            }
        }

        public bool IsMember()
        {
            bool isMember = false;
            ihg.IsMember(ref isMember);
            return isMember;
        }
    }
}
