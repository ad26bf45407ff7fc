/*
 * Content categories, with Root fixed at 0, then Video 1, Music 2 and Image 3.
 */
namespace Evravel.ViewModels
{
    public enum ContentItemList
    {
        Root = 0,
        Video,
        Music,
        Image
    }
}
