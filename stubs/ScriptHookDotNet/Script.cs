// Stand-in for the game and its script hook, on flat ground.
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using IniParser;
using IniParser.Model;

namespace GTA;

public enum ExplosionType { Rocket }

public enum VehicleSeat { Driver, LeftRear, RightRear }

public class ParameterCollection { }

public class Script
{
    private readonly Dictionary<object, Action> bindings = new();
    public int Interval;
    public event EventHandler Tick;

    // the .ini named after the script's assembly, beside it
    public readonly SettingsFile Settings;

    public Script() => Settings = new SettingsFile(Path.ChangeExtension(new Uri(GetType().Assembly.CodeBase).LocalPath, ".ini"));

    public void BindConsoleCommand(string name, Action<ParameterCollection> method) => bindings[name] = () => method(new ParameterCollection());

    public void BindKey(Keys key, Action method) => bindings[key] = method;

    public static bool Exists(object thing) => thing is Blip || World.Vehicles.Contains(thing as Vehicle);

    // the host's side: a console command or a key, and an interval passing
    public void Input(object commandOrKey)
    {
        if (bindings.TryGetValue(commandOrKey, out Action bound))
        {
            bound();
        }
    }

    public void PassInterval()
    {
        // each living vehicle flies toward its driver's current target
        foreach (Vehicle vehicle in World.Vehicles)
        {
            if (vehicle.isAlive && vehicle.Seats.TryGetValue(VehicleSeat.Driver, out Ped driver) && driver.Sequence.Current < driver.Sequence.Drives.Count)
            {
                TaskSequence task = driver.Sequence;
                Vector3 way = vehicle.Position - task.Drives[task.Current].To;
                float step = task.Drives[task.Current].Speed * Interval / 1000f;
                bool arrives = way.Length() <= step;
                vehicle.Position = vehicle.Position - (arrives ? way : way / (way.Length() / step));
                task.Current += arrives ? 1 : 0;
            }
        }
        Tick?.Invoke(this, EventArgs.Empty);
    }
}

public class SettingsFile
{
    private readonly string path;
    private IniData data = new();

    public SettingsFile(string path) => this.path = path;

    public void Load()
    {
        if (File.Exists(path))
        {
            data = new FileIniDataParser().ReadFile(path);
        }
    }

    public string GetValueString(string name, string category, string defaultValue) => data[category]?[name] ?? defaultValue;

    public bool GetValueBool(string name, string category, bool defaultValue) => bool.TryParse(GetValueString(name, category, null), out bool value) ? value : defaultValue;

    public Keys GetValueKey(string name, string category, Keys defaultValue) => Enum.TryParse(GetValueString(name, category, null), out Keys value) ? value : defaultValue;
}

public struct Vector3
{
    private static readonly Random random = new();
    public float X, Y, Z;

    public Vector3(float x, float y, float z) => (X, Y, Z) = (x, y, z);

    public float Length() => (float)Math.Sqrt(X * X + Y * Y + Z * Z);

    public float DistanceTo2D(Vector3 other) => new Vector3(X - other.X, Y - other.Y, 0f).Length();

    // a random point at that horizontal distance
    public Vector3 Around(float distance)
    {
        double angle = random.NextDouble() * 2 * Math.PI;
        return new(X + distance * (float)Math.Cos(angle), Y + distance * (float)Math.Sin(angle), Z);
    }

    public Vector3 ToGround() => new(X, Y, 0f);

    public static Vector3 RandomXYZ()
    {
        float z = (float)random.NextDouble() * 2 - 1;
        return new Vector3(0f, 0f, z).Around((float)Math.Sqrt(1 - z * z));
    }

    public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);

    public static Vector3 operator /(Vector3 v, float f) => new(v.X / f, v.Y / f, v.Z / f);

    public override string ToString() => "(" + X + ", " + Y + ", " + Z + ")";
}

public static class World
{
    public static readonly List<Vehicle> Vehicles = new();
    public static readonly List<Vector3> Explosions = new();

    public static Vehicle CreateVehicle(string model, Vector3 position)
    {
        Console.WriteLine("Vehicle created: " + model + " at " + position);
        Vehicles.Add(new Vehicle { Position = position });
        return Vehicles[Vehicles.Count - 1];
    }

    public static void AddExplosion(Vector3 position, ExplosionType type, float radius)
    {
        // This stub only logs the explosion and records its position, while the game itself
        // creates a real explosion.
        Console.WriteLine("Explosion: " + type + " at " + position + ", radius " + radius);
        Explosions.Add(position);
    }
}

public class Entity
{
    public bool Needed = true;

    public void NoLongerNeeded() => Needed = false;
}

public class Vehicle : Entity
{
    public Vector3 Position;
    public float Heading;
    public bool isAlive = true;
    public Blip Blip;
    public readonly Dictionary<VehicleSeat, Ped> Seats = new();

    public Blip AttachBlip() => Blip = new Blip();

    public Ped CreatePedOnSeat(VehicleSeat seat) => Seats[seat] = new Ped();

    public void Delete()
    {
        Console.WriteLine("Vehicle deleted at " + Position);
        World.Vehicles.Remove(this);
    }
}

public class Ped : Entity
{
    public TaskSequence Sequence = new();

    public Ped Task => this;

    public void PerformSequence(TaskSequence sequence) => Sequence = sequence;
}

public class TaskSequence
{
    // where and how fast to drive, and which drive is under way
    public readonly List<(Vector3 To, float Speed)> Drives = new();
    public int Current;

    public TaskSequence AddTask => this;

    /// <summary>
    /// The obeyTrafficLaws argument is ignored here: PassInterval moves the vehicle in a straight
    /// line toward each target in turn, instead of the game's driving AI.
    /// </summary>
    public void DriveTo(Vector3 position, float speed, bool obeyTrafficLaws) => Drives.Add((position, speed));
}

public class Blip
{
    public Vector3 Position;
    public bool Friendly;
    public string Name;
}

public static class Game
{
    // the host's side: the player's map waypoint, or null
    public static Blip Waypoint;

    public static Blip GetWaypoint() => Waypoint;

    /// <summary>
    /// This stub writes the text to the console instead of showing it on screen as the game does.
    /// </summary>
    public static void DisplayText(string text) => Console.WriteLine("Text: " + text);
}

public static class Helper
{
    // degrees, 0 facing north (+Y), turning left
    public static float DirectionToHeading(Vector3 direction) => (float)(Math.Atan2(-direction.X, direction.Y) * 180 / Math.PI + 360) % 360;
}
