/*
 * Checks that each TypeConvter converter turns every listed member into its text code and back to
 * the same member. It then pins one code and shows which member each converter returns for unknown
 * text or null.
 */
using libDragType;
using Xunit;

namespace Tests.libDragType
{
    public class TypeConvterTests
    {
        [Fact]
        public void TextCodesGoBothWaysAndUnknownCodesTakeTheDefault()
        {
            foreach (TreeViewType t in new[] { TreeViewType.Folder, TreeViewType.Music, TreeViewType.Video, TreeViewType.Photo, TreeViewType.VirtualFolder })
                Assert.Equal(t, TypeConvter.TreeViewTypeConvter(TypeConvter.TreeViewTypeConvter(t)));
            foreach (AddFlag f in new[] { AddFlag.Normal, AddFlag.AddItem, AddFlag.DeleteItem })
                Assert.Equal(f, TypeConvter.AddFlagConvter(TypeConvter.AddFlagConvter(f)));
            foreach (RangeState r in new[] { RangeState.SINGLE, RangeState.ALL, RangeState.NONE })
                Assert.Equal(r, TypeConvter.RangeStateConvter(TypeConvter.RangeStateConvter(r)));

            Assert.Equal("0", TypeConvter.RangeStateConvter(RangeState.SINGLE));
            Assert.Equal(TreeViewType.VirtualFolder, TypeConvter.TreeViewTypeConvter("x"));
            // Null input does not throw here; the AddFlag converter returns DeleteItem for it.
            Assert.Equal(AddFlag.DeleteItem, TypeConvter.AddFlagConvter(null));
            Assert.Equal(RangeState.NONE, TypeConvter.RangeStateConvter("9"));
        }
    }
}
