using System;
using GTA;
using GTA.Native;
using System.Collections;
using System.Windows.Forms;

namespace Airstrike
{
    public partial class Airstrike : Script
    {
        // only create explosions when airstrike is 3m or closer
        private const float EXPLOSION_DISTANCE = 3f;

        // create a bigger explosion
        ExplosionType EXPLOSION_TYPE = ExplosionType.Rocket;
        float EXPLOSION_RADIUS = 500f;

        // plane pilots - driver and two rear passengers
        ArrayList pilots;

        // sequence of plane tasks
        private TaskSequence FlySequence;

        // airstrike destination
        private Vector3 destination;

        // airstrike plane
        private Vehicle plane;

        // plane blip sprite
        private Blip planeBlip;

        // have the explosions already been created for this strike?
        private bool explosionDone;

        public Airstrike()
        {
            // The plane's distance is checked twice a second.
            Interval = 500;
            pilots = new ArrayList();
            Settings.Load();
            // By default only the console command is bound; the hotkey has to be turned on in the
            // settings.
            bool useConsole = Settings.GetValueBool("USE_CONSOLE_COMMAND", "SETTINGS", true);
            bool useKey = Settings.GetValueBool("USE_KEY_COMMAND", "SETTINGS", false);
            if (useConsole)
            {
                BindConsoleCommand(Settings.GetValueString("CONSOLE_COMMAND", "SETTINGS", "airstrike"), this.SpawnPlane);
            }
            if (useKey)
            {
                BindKey(Settings.GetValueKey("KEY_COMMAND", "SETTINGS", Keys.F1), this.SpawnPlane);
            }
            this.Tick += new EventHandler(Airstrike_Tick);
        }

        private void Airstrike_Tick(object sender, EventArgs e)
        {
            if (Exists(this.plane))
            {
                // Horizontal distance is used because the destination sits above the ground by an
                // offset, and only the plane's position over the target should count.
                float dist = destination.DistanceTo2D(this.plane.Position);
                // The tick runs every 500 ms, so without the flag the plane would keep triggering
                // explosions on every tick while it stays within range.
                if (!explosionDone && dist <= EXPLOSION_DISTANCE)
                {
                    // destination is where the explosions start
                    Vector3 pos = destination;
                    // Each position is taken around the previous one rather than the destination,
                    // so the explosions wander outward as a chain instead of ringing one point.
                    for (int i = 1; i <= NUM_EXPLOSIONS; i++)
                    {
                        // each time we explode, shift explosion position to random Around destination
                        pos = pos.Around(EXPLOSION_OFFSET).ToGround();
                        World.AddExplosion(pos, EXPLOSION_TYPE, EXPLOSION_RADIUS);
                    }
                    // only explode once per airstrike
                    explosionDone = true;
                    // Clearing the waypoint after the strike means a new strike needs a fresh
                    // waypoint.
                    Function.Call("SWITCH_OFF_WAYPOINT");
                }
                // delete plane if far away or dead
                else if (dist > DELETE_DISTANCE || !plane.isAlive)
                {
                    // Crew are released before the plane is deleted, and the list is emptied
                    // afterwards so the next strike starts with an empty crew list.
                    foreach (Ped pilot in this.pilots)
                    {
                        pilot.NoLongerNeeded();
                    }
                    this.plane.NoLongerNeeded();
                    this.plane.Delete();
                    this.pilots.Clear();
                }
            }
        }

        private void SpawnPlane(ParameterCollection Parameter)
        {
            // Console parameters are ignored; both bindings use the same spawn logic.
            SpawnPlane();
        }

        private void SpawnPlane()
        {
            // A strike needs a map waypoint; without one, only a message is shown.
            Blip blip = Game.GetWaypoint();
            if (Exists(blip))
            {
                Vector3 startPos = blip.Position.Around(PLANE_START_OFFSET).ToGround();

                // fly towards ground where marker is
                this.destination = blip.Position.ToGround();
                // fly higher than ground at destination
                this.destination.Z += DESTINATION_Z_OFFSET;
                // spawn higher than ground at start
                startPos.Z += PLANE_START_Z_OFFSET;
                
                // release a plane still out, and its crew
                if (Exists(this.plane))
                {
                    foreach (Ped pilot in this.pilots)
                    {
                        pilot.NoLongerNeeded();
                    }
                    this.plane.NoLongerNeeded();
                    this.pilots.Clear();
                }

                // put the plane into the game
                this.plane = World.CreateVehicle("ANNIHILATOR", startPos);
                // The blip lets the player follow the plane on the map.
                this.planeBlip = this.plane.AttachBlip();
                this.planeBlip.Friendly = true;
                this.planeBlip.Name = "Airstrike";

                // point plane towards the destination
                Vector3 direction = this.destination - startPos;
                // The direction is divided by its length so that a unit vector is passed for the
                // heading.
                this.plane.Heading = Helper.DirectionToHeading(direction / direction.Length());

                // pilot the plane
                this.pilots.Add(this.plane.CreatePedOnSeat(VehicleSeat.Driver));
                this.pilots.Add(this.plane.CreatePedOnSeat(VehicleSeat.LeftRear));
                this.pilots.Add(this.plane.CreatePedOnSeat(VehicleSeat.RightRear));

                // move plane to the destination
                this.FlySequence = new TaskSequence();
                // The driver is sent to the destination first; the second task moves the plane
                // away, which lets the distance check eventually delete it.
                this.FlySequence.AddTask.DriveTo(this.destination, 1000f, false);
                // move plane to a random position after destination - keeps plane out of the way
                this.FlySequence.AddTask.DriveTo(Vector3.RandomXYZ(), 1000f, false);

                // execute first set of plane instructions
                ((Ped) this.pilots[0]).Task.PerformSequence(this.FlySequence);

                // reset this for a new strike
                this.explosionDone = false;

                // say something to the player
                Game.DisplayText("Cheat activated: Airstrike is on its way.");
            }
            else
            {
                // say something to the player
                Game.DisplayText("Cheat not activated: Add a waypoint on the map to activate airstrike.");
            }
        }
    }
}
