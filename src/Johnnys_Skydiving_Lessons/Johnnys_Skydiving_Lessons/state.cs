/*
 * Lists the game's four states: loading, title, upsell and play.
 */
namespace Johnnys_Skydiving_Lessons
{
    enum state
    {
        Load,
        Title,
        Upsell,
        Play
    }
}
