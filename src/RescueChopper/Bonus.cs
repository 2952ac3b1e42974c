/*
 * Holds a fixed lookup of eight bonus kinds, each mapped to a display label and a point amount in
 * two public static dictionaries. The static constructor fills both tables once, before the class
 * is first used, so callers only read them by enum key.
 */
using System.Collections.Generic;

namespace RescueChopper
{
    public static class Bonus
    {
        public enum BonusType
        {
            CheckpointReached,
            CheckpointMissionSucceeded,
            HedgeTrimmer,
            MissionTimeRemaining,
            RaceMissionSucceeded,
            RaceMissionInZone,
            OrbCollected,
            OrbMissionSucceeded
        }

        public static Dictionary<BonusType, string> BonusMessages;
        public static Dictionary<BonusType, int> BonusAmounts;

        static Bonus()
        {
            BonusMessages = new Dictionary<BonusType, string>();
            BonusAmounts = new Dictionary<BonusType, int>();

            BonusMessages.Add(BonusType.CheckpointReached, "Checkpoint Reached");
            BonusMessages.Add(BonusType.CheckpointMissionSucceeded, "Checkpoint Mission Success");
            BonusMessages.Add(BonusType.HedgeTrimmer, "Hedge Trimmer");
            BonusMessages.Add(BonusType.MissionTimeRemaining, "Time Bonus");
            BonusMessages.Add(BonusType.RaceMissionSucceeded, "Race Success");
            BonusMessages.Add(BonusType.RaceMissionInZone, "Flight Accuracy");
            BonusMessages.Add(BonusType.OrbCollected, "Orb Found");
            BonusMessages.Add(BonusType.OrbMissionSucceeded, "Orb Mission Success");

            // Add throws on a duplicate key, and a lookup for an enum value with no entry throws
            // KeyNotFoundException, so a new BonusType needs a line in both tables.
            BonusAmounts.Add(BonusType.CheckpointMissionSucceeded, 2000);
            BonusAmounts.Add(BonusType.CheckpointReached, 250);
            // Three kinds carry an amount of 0 in this table.
            BonusAmounts.Add(BonusType.HedgeTrimmer, 0);
            BonusAmounts.Add(BonusType.MissionTimeRemaining, 0);
            BonusAmounts.Add(BonusType.RaceMissionSucceeded, 1000);
            BonusAmounts.Add(BonusType.RaceMissionInZone, 0);
            BonusAmounts.Add(BonusType.OrbCollected, 1000);
            BonusAmounts.Add(BonusType.OrbMissionSucceeded, 2000);
        }
    }
}
