// Stand-in for the Windows home-group COM library (MS_VFS_HOMENETWORK: IHomeGroup, coclass HomeGroupCom),
// which exists only on Windows. This machine belongs to no home group, so IsMember reports false.
namespace MS_VFS_HOMENETWORK
{
    public interface IHomeGroup
    {
        void IsMember(ref bool isMember);
    }

    public class HomeGroupCom : IHomeGroup
    {
        public void IsMember(ref bool isMember)
        {
            isMember = false;
        }
    }
}
