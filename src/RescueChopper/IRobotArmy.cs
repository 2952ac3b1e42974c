/*
 * Contract for drawing an animated walking robot at a given point in its walk cycle.
 */
using Microsoft.Xna.Framework;

namespace RescueChopper
{
    interface IRobotArmy
    {
        float WalkCycleLengthInSeconds{get;}
        void DrawRobot(Matrix world, Matrix view, Matrix proj, float animCycle, float walkBlend, Vector3 cameraPosition);
    }
}
