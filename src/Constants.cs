namespace Airstrike
{
    public partial class Airstrike
    {
        // a chain of 10 explosions
        private const int NUM_EXPLOSIONS = 10;

        // each explosion 8m from the last
        private const float EXPLOSION_OFFSET = 8f;

        // delete plane when more than 600m from the destination
        private const float DELETE_DISTANCE = 600f;

        // create plane 400m from the waypoint
        private const float PLANE_START_OFFSET = 400f;

        // create plane 150m above the ground
        private const float PLANE_START_Z_OFFSET = 150f;

        // fly 40m above the ground at the destination
        private const float DESTINATION_Z_OFFSET = 40f;
    }
}
