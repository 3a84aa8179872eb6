// Stand-in for the game's native functions.
namespace GTA.Native;

public static class Function
{
    public static void Call(string name)
    {
        if (name == "SWITCH_OFF_WAYPOINT")
        {
            Game.Waypoint = null;
        }
    }
}
