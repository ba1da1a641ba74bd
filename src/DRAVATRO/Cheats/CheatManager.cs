/*
 * Declares the callback type used to draw cheats, returning a bool.
 */
namespace DRAVATRO.Cheats
{
    public delegate bool DrawCheats();
}
