/*
 * Story progress markers: None, then chapters one through six.
 */
namespace CyvoDex.Systems
{
    public enum StoryChapter
    {
        None,
        Chapter1,
        Chapter2,
        Chapter3,
        Chapter4,
        Chapter5,
        Chapter6
    }
}
