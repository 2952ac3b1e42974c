using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
using RescueChopper.GameStateAndEvents;
using RescueChopper;


namespace RescueChopper.GameStateAndEvents
{
    /// <summary>
    /// Tallies for one game, filled during play and folded into GameStatistics by
    /// CommitDataToRepository. playerName is accepted but not stored.
    /// </summary>
    public class GameInstanceData
    {
        public GameState.GameMode GameMode = GameState.GameMode.Arcade;
        public int Score = 0;
        public int CheckPointMissionsCompleted = 0;
        public int CheckPointMissionsFailed = 0;
        public int AccuracyMissionsCompleted = 0;
        public int AccuracyMissionsFailed = 0;
        public int BestCheckPointScore = 0;
        public int BestAccuracyPointScore = 0;
        public int BestOrbPointScore = 0;
        public int OrbMissionCompleted = 0;
        public int OrbMissionFailed = 0;

        public TimeSpan TimeSurvivedInArcadeMode = TimeSpan.Zero;

        public int AirBrakesUsed = 0;
        public int BoostsUsed = 0;
        public int DivesUsed = 0;
        public int BladeGrinds = 0;
        public int Collisions = 0;

        /// <summary>
        /// Keyed by save data name, valued by the play time spent with it.
        /// </summary>
        public Dictionary<string, TimeSpan> palettesUsed;//save data names with play time spent with said save data

        public float LongestBoost = 0;
        public float LongestDive = 0;
        
        public GameInstanceData(string playerName, GameState.GameMode mode)
        {
            palettesUsed = new Dictionary<string, TimeSpan>();
            GameMode = mode;
        }
    }


    /// <summary>
    /// XmlSerializer does not write a TimeSpan's value, so Time is ignored and its ticks are saved
    /// as a long under the element name "Time".
    /// </summary>
    [Serializable]
    public struct ArcadeScoreData
    {
        private TimeSpan m_time;
        public int Score { get; set; }

        [XmlIgnore]
        public TimeSpan Time
        {
            get
            {
                return m_time;
            }
            set
            {
                m_time = value;
            }
        }

        /// <summary>
        /// 1.5 seconds is stored as 15000000 ticks and read back to the same TimeSpan.
        /// </summary>
        [XmlElement("Time")]
        public long TimeTicks
        {
            get
            {
                return m_time.Ticks;
            }
            set
            {
                m_time = new TimeSpan(value);
            }
        }
    }

    /// <summary>
    /// All lifetime statistics, saved to GameStats.txt through their public fields. The top-ten
    /// merges write back by index and rely on every array holding ten slots.
    /// </summary>
    [Serializable]
    public class GameStatistics
    {
        public int TotalGamesPlayed = 0;
        [XmlIgnore]
        public TimeSpan TimeSpentPlayed = TimeSpan.Zero;

        /// <summary>
        /// TimeSpentPlayed as ticks, since XmlSerializer does not write a TimeSpan's value.
        /// </summary>
        public long TimeSpentPlayedTicks
        {
            get { return TimeSpentPlayed.Ticks; }
            set { TimeSpentPlayed = new TimeSpan(value); }
        }

            
        /// <summary>
        /// Each top-ten array is kept in descending order. Empty slots hold 0.
        /// </summary>
        public int[] BestTenOverallArcadeScores;//first place index 0, last place index 9
        public int[] BestTenOverallFiveMinScores;
        public int[] BestTenOverallTenMinScores;
        public int[] BestTenCheckpointScores;
        public int[] BestTenAccuracyScores;
        public int[] BestTenOrbScores;
        public ArcadeScoreData[] ArcadeScores;

        public int AverageArcadeScore = 0;
        public int TotalArcadeGamesPlayed = 0;


        public int AverageFiveMinScore = 0;
        public int TotalFiveMinGamesPlayed = 0;


        public int AverageTenMinScore = 0;
        public int TotalTenMinGamesPlayed = 0;

        public int TotalCheckPointScoresPlayed = 0;
        public int CheckPointMissionsFailed = 0;

        public int TotalAccuracyMissionsPlayed = 0;
        public int AccuracyMissionsFailed = 0;

        public int TotalOrbMissionPlayed = 0;
        public int OrbMissionFailed = 0;

        public int AverageArcadePlayLengthInSeconds = 0;

        public int TotalAirBrakesUsed = 0;
        public int TotalBoostsUsed = 0;
        public int TotalDivesUsed = 0;
        public int TotalBladeGrinds = 0;
        public int TotalCollisions = 0;

        public int AverageAirBrakesUsed = 0;
        public int AverageBoostsUsed = 0;
        public int AverageDivesUsed = 0;
        public int AverageBladeGrinds = 0;
        public int AverageCollisions = 0;

        /// <summary>
        /// XmlSerializer runs this constructor before reading the file, so an array missing from
        /// the file keeps its ten zeros.
        /// </summary>
        public GameStatistics()
        {
            BestTenAccuracyScores = new int[10];
            BestTenCheckpointScores = new int[10];
            BestTenOverallArcadeScores = new int[10];
            BestTenOverallFiveMinScores = new int[10];
            BestTenOverallTenMinScores = new int[10];
            BestTenOrbScores = new int[10];
            ArcadeScores = new ArcadeScoreData[10];
        }
    }

    public static class GameStatisticsManager
    {
        public static GameInstanceData CurrentGameData;//used to pass updated stat info when game is complete
        public static GameStatistics GameStatistics;//this is the object via which we write to the save games, it hosts all the stats for all the games played
        private static string fileName = "GameStats.txt";
        // Set when the file was there but could not be opened, so no save overwrites it.
        private static bool fileUnreadable;

        /// <summary>
        /// Ensures GameStatistics exists before any load, so a game can be committed with no save
        /// file.
        /// </summary>
        static GameStatisticsManager()
        {
            GameStatistics = new GameStatistics();
        }

        /// <summary>
        /// CurrentGameData must be set first. TotalGamesPlayed is raised before the updates, so the
        /// divisions in UpdateIncidentalStats divide by at least 1. UpdateScores runs before
        /// UpdateIncidentalStats, so the arcade count already includes this game when the average
        /// play length is computed.
        /// </summary>
        public static void CommitDataToRepository()
        {
            GameStatistics.TotalGamesPlayed++;

            UpdateScores();
            UpdateMissionCountsAndScores();
            UpdateIncidentalStats();
        }

        private static void UpdateIncidentalStats()
        {
            // Running means over every game played, rebuilt from the truncated mean like the
            // score averages. For example, 10 air brakes in each of two games gives
            // (10 * 1 + 10) / 2 = 10.
            GameStatistics.AverageAirBrakesUsed = (GameStatistics.AverageAirBrakesUsed * (GameStatistics.TotalGamesPlayed - 1) + CurrentGameData.AirBrakesUsed) / GameStatistics.TotalGamesPlayed;
            GameStatistics.AverageBladeGrinds = (GameStatistics.AverageBladeGrinds * (GameStatistics.TotalGamesPlayed - 1) + CurrentGameData.BladeGrinds) / GameStatistics.TotalGamesPlayed;
            GameStatistics.AverageBoostsUsed = (GameStatistics.AverageBoostsUsed * (GameStatistics.TotalGamesPlayed - 1) + CurrentGameData.BoostsUsed) / GameStatistics.TotalGamesPlayed;
            GameStatistics.AverageCollisions = (GameStatistics.AverageCollisions * (GameStatistics.TotalGamesPlayed - 1) + CurrentGameData.Collisions) / GameStatistics.TotalGamesPlayed;
            GameStatistics.AverageDivesUsed = (GameStatistics.AverageDivesUsed * (GameStatistics.TotalGamesPlayed - 1) + CurrentGameData.DivesUsed) / GameStatistics.TotalGamesPlayed;

            GameStatistics.TotalCollisions += CurrentGameData.Collisions;
            GameStatistics.TotalAirBrakesUsed += CurrentGameData.AirBrakesUsed;
            GameStatistics.TotalBladeGrinds += CurrentGameData.BladeGrinds;
            GameStatistics.TotalBoostsUsed += CurrentGameData.BoostsUsed;
            GameStatistics.TotalDivesUsed += CurrentGameData.DivesUsed;

            #region UpdateTimes
            if (CurrentGameData.GameMode == GameState.GameMode.Arcade)
            {
                // Checks the count of games in every mode, not only arcade ones.
                if (GameStatistics.TotalGamesPlayed == 1)//if it's the first arcade game of our lives
                    GameStatistics.AverageArcadePlayLengthInSeconds = (int)CurrentGameData.TimeSurvivedInArcadeMode.TotalSeconds;
                else
                {
                    int totalArcadePlayTimeInSecondsUsingAverage = GameStatistics.AverageArcadePlayLengthInSeconds * (GameStatistics.TotalArcadeGamesPlayed - 1); //-1 because we already incremented the number above
                    int totalTimeInSeconds = totalArcadePlayTimeInSecondsUsingAverage + (int)CurrentGameData.TimeSurvivedInArcadeMode.TotalSeconds;
                    // With an average of 60 s over 2 earlier arcade games and 90 s in this one,
                    // (60*2 + 90) / 3 = 70.
                    GameStatistics.AverageArcadePlayLengthInSeconds = totalTimeInSeconds / GameStatistics.TotalArcadeGamesPlayed;
                }

                GameStatistics.TimeSpentPlayed += CurrentGameData.TimeSurvivedInArcadeMode;
            }

            // Timed modes add their fixed length rather than a measured time.
            if (CurrentGameData.GameMode == GameState.GameMode.ThreeMin)
                GameStatistics.TimeSpentPlayed += TimeSpan.FromMinutes(3);

            if (CurrentGameData.GameMode == GameState.GameMode.TenMin)
                GameStatistics.TimeSpentPlayed += TimeSpan.FromMinutes(10); 

           #endregion
        }

        /// <summary>
        /// Mission completions and failures are summed. Then this game's best score in each mission
        /// type is merged into that type's top ten.
        /// </summary>
        private static void UpdateMissionCountsAndScores()
        {
            GameStatistics.TotalCheckPointScoresPlayed += CurrentGameData.CheckPointMissionsCompleted;
            GameStatistics.TotalAccuracyMissionsPlayed += CurrentGameData.AccuracyMissionsCompleted;
            GameStatistics.TotalOrbMissionPlayed += CurrentGameData.OrbMissionCompleted;

            GameStatistics.CheckPointMissionsFailed += CurrentGameData.CheckPointMissionsFailed;
            GameStatistics.AccuracyMissionsFailed += CurrentGameData.AccuracyMissionsFailed;
            GameStatistics.OrbMissionFailed += CurrentGameData.OrbMissionFailed;

            #region Accuracy Missions
            #region UpdateScores
            // Merge pattern: copy the ten stored scores, add the new one, sort ascending, reverse
            // to descending, and drop index 10, the smallest of the eleven.
            List<int> currentAccuracyScores = new List<int>();

            for (int i = 0; i < GameStatistics.BestTenAccuracyScores.Length; i++)
                currentAccuracyScores.Add(GameStatistics.BestTenAccuracyScores[i]);


            // This is added even if no accuracy mission was played. A 0 then only stays in the
            // list if some slot already holds 0 or less.
            currentAccuracyScores.Add(CurrentGameData.BestAccuracyPointScore);

            currentAccuracyScores.Sort();
            currentAccuracyScores.Reverse();

            if (currentAccuracyScores.Count > 10)
                currentAccuracyScores.RemoveAt(10);  //trim the lowest, 11th entry so that ten remain to be saved

            for (int i = 0; i < currentAccuracyScores.Count; i++)
                GameStatistics.BestTenAccuracyScores[i] = currentAccuracyScores[i];

            #endregion
            #endregion

            #region Checkpoint Missions
            #region UpdateScores
            List<int> currentCheckpointScores = new List<int>();

            for (int i = 0; i < GameStatistics.BestTenCheckpointScores.Length; i++)
                currentCheckpointScores.Add(GameStatistics.BestTenCheckpointScores[i]);


            currentCheckpointScores.Add(CurrentGameData.BestCheckPointScore);


            currentCheckpointScores.Sort();
            currentCheckpointScores.Reverse();

            if (currentCheckpointScores.Count > 10)
                currentCheckpointScores.RemoveAt(10);

            for (int i = 0; i < currentCheckpointScores.Count; i++)
                GameStatistics.BestTenCheckpointScores[i] = currentCheckpointScores[i];
            #endregion
            #endregion

            #region Orb Missions
            #region UpdateScores
            List<int> currentOrbScores = new List<int>();

            for (int i = 0; i < GameStatistics.BestTenOrbScores.Length; i++)
                currentOrbScores.Add(GameStatistics.BestTenOrbScores[i]);


            currentOrbScores.Add(CurrentGameData.BestOrbPointScore);


            currentOrbScores.Sort();
            currentOrbScores.Reverse();

            if (currentOrbScores.Count > 10)
                currentOrbScores.RemoveAt(10);

            for (int i = 0; i < currentOrbScores.Count; i++)
                GameStatistics.BestTenOrbScores[i] = currentOrbScores[i];
            #endregion
            #endregion
        }

        /// <summary>
        /// Only the branch matching CurrentGameData.GameMode runs. ThreeMin games are recorded in
        /// the FiveMin fields.
        /// </summary>
        private static void UpdateScores()
        {
            //update arcade scores and arcade game stats
            #region Arcade Mode
            if (CurrentGameData.GameMode == GameState.GameMode.Arcade)
            {
                // The old sum is rebuilt from the truncated mean. With an average of 100 over 4
                // games and a score of 150, the result is (400 + 150) / 5 = 110.
                int TotalArcadeScoreSum = GameStatistics.AverageArcadeScore * GameStatistics.TotalArcadeGamesPlayed;
                int TotalArcadeScoreSumPlusLastGamesScore = TotalArcadeScoreSum + CurrentGameData.Score;
                // The count must rise after the old sum is rebuilt and before dividing. Otherwise
                // the old mean would be weighted by the new count.
                GameStatistics.TotalArcadeGamesPlayed++;
                GameStatistics.AverageArcadeScore = TotalArcadeScoreSumPlusLastGamesScore / GameStatistics.TotalArcadeGamesPlayed;

                #region UpdateBestArcadeScores
                List<int> currentBestArcadeScores = new List<int>();

                for (int i = 0; i < GameStatistics.BestTenOverallArcadeScores.Length; i++)
                    currentBestArcadeScores.Add(GameStatistics.BestTenOverallArcadeScores[i]);

                currentBestArcadeScores.Add(CurrentGameData.Score);

                currentBestArcadeScores.Sort();
                currentBestArcadeScores.Reverse();//reorder descending

                if (currentBestArcadeScores.Count > 10)
                    currentBestArcadeScores.RemoveAt(10);//if we have more, 11th entry, remove it from list

                for (int i = 0; i < currentBestArcadeScores.Count; i++)
                    GameStatistics.BestTenOverallArcadeScores[i] = currentBestArcadeScores[i];
                #endregion

                #region UpdateIndividualGameArcadeScores

                // ArcadeScores keeps the ten highest-scoring arcade games together with how long
                // each one survived.
                ArcadeScoreData thisGameDataAsStruct = new ArcadeScoreData();
                thisGameDataAsStruct.Time = CurrentGameData.TimeSurvivedInArcadeMode;
                thisGameDataAsStruct.Score = CurrentGameData.Score;

                //rearrange the list to include this game data
                List<ArcadeScoreData> arcadeDatasCurrent = new List<ArcadeScoreData>();

                for (int i = 0; i < GameStatistics.ArcadeScores.Length; i++)
                    arcadeDatasCurrent.Add(GameStatistics.ArcadeScores[i]);

                arcadeDatasCurrent.Add(thisGameDataAsStruct);

                //sort list in ascending order
                arcadeDatasCurrent = arcadeDatasCurrent.OrderBy(entry => entry.Score).ToList();

                // OrderBy is stable and the new game was added last, so after reversing, the new
                // game ranks ahead of older entries with the same score.
                arcadeDatasCurrent.Reverse();

                if (arcadeDatasCurrent.Count > 10)
                    arcadeDatasCurrent.RemoveAt(10);//if we have more, 11th entry, remove it from list

                //write the array to the game statistics data
                for (int i = 0; i < arcadeDatasCurrent.Count; i++)
                    GameStatistics.ArcadeScores[i] = arcadeDatasCurrent[i];
            #endregion
            }
            #endregion


            #region Five Min Mode
            //update five min stats and five min game stats

            if (CurrentGameData.GameMode == GameState.GameMode.ThreeMin)
            {
                // Same running mean as arcade mode. For example, an average of 200 over 2 games
                // plus 260 gives 660 / 3 = 220.
                int TotalFiveMinScoreSum = GameStatistics.AverageFiveMinScore * GameStatistics.TotalFiveMinGamesPlayed;
                int TotalFiveMinScoreSumPlusLastGamesScore = TotalFiveMinScoreSum + CurrentGameData.Score;
                GameStatistics.TotalFiveMinGamesPlayed++;
                GameStatistics.AverageFiveMinScore = TotalFiveMinScoreSumPlusLastGamesScore / GameStatistics.TotalFiveMinGamesPlayed;

                #region UpdateBestFiveMinScores
                List<int> currentBestFiveMinScores = new List<int>();

                for (int i = 0; i < GameStatistics.BestTenOverallFiveMinScores.Length; i++)
                    currentBestFiveMinScores.Add(GameStatistics.BestTenOverallFiveMinScores[i]);

                currentBestFiveMinScores.Add(CurrentGameData.Score);

                currentBestFiveMinScores.Sort();
                currentBestFiveMinScores.Reverse();//reorder descending

                if (currentBestFiveMinScores.Count > 10)
                    currentBestFiveMinScores.RemoveAt(10);//if we have more, 11th entry, remove it from list

                for (int i = 0; i < currentBestFiveMinScores.Count; i++)
                    GameStatistics.BestTenOverallFiveMinScores[i] = currentBestFiveMinScores[i];
                #endregion
            }
            #endregion


            #region Ten Min Mode

            if (CurrentGameData.GameMode == GameState.GameMode.TenMin)
            {
                int TotalTenMinScoreSum = GameStatistics.AverageTenMinScore * GameStatistics.TotalTenMinGamesPlayed;
                int TotalTenMinScoreSumPlusLastGamesScore = TotalTenMinScoreSum + CurrentGameData.Score;
                GameStatistics.TotalTenMinGamesPlayed++;
                GameStatistics.AverageTenMinScore = TotalTenMinScoreSumPlusLastGamesScore / GameStatistics.TotalTenMinGamesPlayed;

                #region UpdateBestTenMinScores
                List<int> currentBestTenMinScores = new List<int>();

                for (int i = 0; i < GameStatistics.BestTenOverallTenMinScores.Length; i++)
                    currentBestTenMinScores.Add(GameStatistics.BestTenOverallTenMinScores[i]);

                currentBestTenMinScores.Add(CurrentGameData.Score);

                currentBestTenMinScores.Sort();
                currentBestTenMinScores.Reverse();//reorder descending

                if (currentBestTenMinScores.Count > 10)
                    currentBestTenMinScores.RemoveAt(10);//if we have more, 11th entry, remove it from list

                for (int i = 0; i < currentBestTenMinScores.Count; i++)
                    GameStatistics.BestTenOverallTenMinScores[i] = currentBestTenMinScores[i];
                #endregion
            }
            #endregion
        }
        
        /// <summary>
        /// A null container leaves GameStatistics as it was. A missing file gets written from
        /// defaults. Any read error resets the statistics to defaults in memory; a file that could
        /// not be opened (locked, say) is then left as it is, and SerializeData does not write it.
        /// </summary>
        public static void DeserializeData(StorageContainer container)
        {
            try
            {
                if (container == null)
                    return;

                GameStatistics = new GameStatistics();
                fileUnreadable = false;

                string filePath = container.Path + "\\" + fileName;

                //if the file doesn't exist yet, then what we do is create it, and write to it a new instance of the default game statistics
                //this will work fine, because we know that no statistics file exists, the user could not possibly need his (non existent) statistics data
                if (File.Exists(filePath) == false)
                {
                    // Writes the empty GameStatistics created above.
                    CreateSaveFile(container);
                    return;
                }
                
                //otherwise, open it, and deserialize it
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(GameStatistics));
                    GameStatistics = serializer.Deserialize(fileStream) as GameStatistics;
                }
            }
            catch (Exception e)
            {
                GameStatistics = new GameStatistics();
                // A malformed file holds nothing to keep; one that could not be opened is not
                // saved over.
                fileUnreadable = e is IOException || e is UnauthorizedAccessException;
            }
        }

        /// <summary>
        /// FileMode.CreateNew throws if the file already exists. DeserializeData only calls it
        /// after File.Exists returned false, and catches any exception.
        /// </summary>
        private static void CreateSaveFile(StorageContainer container)
        {
            if (container==null)
                return;

            using (FileStream fileStream = new FileStream(container.Path + "\\" + fileName, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(GameStatistics)); //create our xml serializer
                serializer.Serialize(fileStream, GameStatistics);//write the scores data to the file
            }
        }

        /// <summary>
        /// FileMode.Create truncates and rewrites the whole file. An error leaves the in-memory
        /// statistics as they are, for the next save.
        /// </summary>
        public static void SerializeData(StorageContainer container)
        {
            try
            {

                if (container == null || fileUnreadable)
                    return;

                using (FileStream fileStream = new FileStream(container.Path + "\\" + fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(GameStatistics)); //create our xml serializer
                    serializer.Serialize(fileStream, GameStatistics);//write the scores data to the file
                }
            }
            catch (Exception e)
            {
            }

        }
    }
}
