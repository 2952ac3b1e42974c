/*
 * Names the three mission kinds: checkpoint, race and orb.
 */
namespace RescueChopper.Missions
{
    public enum MissionType
    {
        Checkpoint,
        Race,
        Orb
    }
}
