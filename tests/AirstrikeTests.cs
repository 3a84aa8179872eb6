/*
 * Drives the Airstrike script through the stubbed game: console commands and keys go in through
 * Input, time passes by PassInterval, and each test then checks World's vehicles and explosions,
 * the blips and the captured console text. The constructor runs before every test, capturing
 * console output, emptying the static World lists and setting a waypoint before it builds the
 * script, so each test starts from the same shared static state.
 */
using System;
using System.IO;
using System.Windows.Forms;
using GTA;
using Xunit;

namespace Airstrike.Tests;

public class AirstrikeTests
{
    private readonly StringWriter output = new();
    private readonly Vector3 waypoint = new(1200f, -800f, 0f);
    private readonly Airstrike script;

    public AirstrikeTests()
    {
        Console.SetOut(output);
        // World's lists are static, so without clearing them, vehicles from an earlier test would
        // sit at index 0 and break the index-based lookups below.
        World.Vehicles.Clear();
        World.Explosions.Clear();
        Game.Waypoint = new Blip { Position = waypoint };
        script = new Airstrike();
    }

    [Fact]
    public void ConsoleCommandSendsPlaneToWaypoint()
    {
        script.Input("airstrike");
        Vehicle plane = World.Vehicles[0];
        // The plane spawns 400m from the waypoint horizontally, checked to 2 decimal places.
        Assert.Equal(400f, plane.Position.DistanceTo2D(waypoint), 2);
        Assert.Equal(3, plane.Seats.Count);
        Assert.True(plane.Blip.Friendly && plane.Blip.Name == "Airstrike");
        Assert.Contains("created: ANNIHILATOR", output.ToString());
        Assert.Contains("Cheat activated: Airstrike is on its way.", output.ToString());

        // a strike while a plane is out flies the new plane
        script.Input("airstrike");
        Assert.NotEmpty(World.Vehicles[1].Seats[VehicleSeat.Driver].Sequence.Drives);

        // With no waypoint, the third strike must create no plane, so the count stays at the two
        // from the earlier strikes.
        Game.Waypoint = null;
        script.Input("airstrike");
        Assert.Equal(2, World.Vehicles.Count);
        Assert.Contains("Cheat not activated: ", output.ToString());
    }

    [Fact]
    public void HotkeyIsBoundOnlyWhenTurnedOn()
    {
        // With the ini's default settings no hotkey is bound, so F1 adds nothing and the one
        // vehicle asserted at the end comes from F5.
        script.Input(Keys.F1);
        string ini = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Airstrike.ini");
        string defaults = File.ReadAllText(ini);
        // The file is changed before withKey is constructed and restored before F5 is pressed, so
        // this test relies on the settings being read and the key bound during construction.
        File.WriteAllText(ini, "[SETTINGS]\nUSE_KEY_COMMAND=true\nKEY_COMMAND=F5");
        Airstrike withKey = new();
        File.WriteAllText(ini, defaults);
        withKey.Input(Keys.F5);
        Assert.Single(World.Vehicles);
    }

    [Fact]
    public void StrikeExplodesOnceOverDestination()
    {
        script.Input("airstrike");
        for (int i = 0; i < 20 && World.Explosions.Count == 0; i++)
        {
            script.PassInterval();
        }
        // The loop stops at the first explosion, so the plane is then within 3m of the waypoint
        // horizontally.
        Assert.True(World.Vehicles[0].Position.DistanceTo2D(waypoint) <= 3f);
        // Explosions form a chain that starts at the waypoint, each one 8m from the one before.
        Vector3 previous = waypoint;
        foreach (Vector3 explosion in World.Explosions)
        {
            Assert.Equal(8f, explosion.DistanceTo2D(previous), 2);
            previous = explosion;
        }
        Assert.Null(Game.GetWaypoint());

        // a next tick at once, over the destination still, sets off no second chain
        script.Interval = 0;
        script.PassInterval();
        Assert.Equal(10, World.Explosions.Count);
    }

    [Fact]
    public void FarOrDeadPlaneIsDeletedAndCrewReleased()
    {
        script.Input("airstrike");
        Vehicle far = World.Vehicles[0];
        for (int i = 0; i < 20 && World.Vehicles.Count > 0; i++)
        {
            script.PassInterval();
        }
        // far keeps its last position after deletion, and that position shows it was more than
        // 600m from the destination when deleted.
        Assert.True(far.Position.DistanceTo2D(waypoint) > 600f);

        // the next strike's crew is its own, and a plane shot down is deleted at once
        Game.Waypoint = new Blip { Position = waypoint };
        script.Input("airstrike");
        Vehicle dead = World.Vehicles[0];
        Assert.NotEmpty(dead.Seats[VehicleSeat.Driver].Sequence.Drives);
        // The stub stops moving dead vehicles, so only the script's next tick can delete this
        // plane and mark each crew member as no longer needed.
        dead.isAlive = false;
        script.PassInterval();
        Assert.Empty(World.Vehicles);
        Assert.All(dead.Seats.Values, pilot => Assert.False(pilot.Needed));
    }
}
