// The start: the script on the stand-in in stubs/.
using System;
using System.Windows.Forms;
using GTA;

namespace Airstrike;

public static class Program
{
    public static void Main(string[] args)
    {
        Airstrike script = new();
        foreach (string arg in args)
        {
            string[] xy = arg.Split(',');
            if (xy.Length == 2)
            {
                // the player sets the map waypoint
                Game.Waypoint = new Blip { Position = new Vector3(float.Parse(xy[0]), float.Parse(xy[1]), 0f) };
                continue;
            }
            // a console command, or a key
            script.Input(Enum.TryParse(arg, out Keys key) ? key : arg);
            for (int i = 0; i < 20; i++)
            {
                script.PassInterval();
            }
        }
    }
}
