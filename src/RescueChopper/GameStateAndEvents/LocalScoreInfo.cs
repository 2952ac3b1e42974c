/*
 * Keeps three high-score tables, one per game mode, in memory and mirrors them to a
 * colon-separated text file inside a storage container. AddNewHighScore routes a new entry by
 * mode, re-sorts that table with the highest score first using ScoreComparer, trims it to
 * ScoreboardMaxSize and at once rewrites the whole file through Serialize. Deserialize rebuilds
 * the tables from that file and sets fileUnreadable, which Serialize checks before writing.
 * Because Serialize overwrites the file, a load should run before the first save or the stored
 * scores are replaced. File errors are caught inside these methods instead of reaching callers.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Storage;
using System;

namespace RescueChopper.GameStateAndEvents
{
    public class HighScoreEntry
    {
        public string GamerTag { get;set;}
        public int Score { get;set;}
        public GameState.GameMode GameMode { get; set; }

        public HighScoreEntry(string name, int score, GameState.GameMode mode)
        {
            GamerTag = name;
            Score = score;
            GameMode = mode;
        }
    }

    /// <summary>
    /// Returns a positive value when y outscores x, so List.Sort puts higher scores first. For
    /// example, x=100 and y=250 gives 150, and y sorts ahead of x.
    /// </summary>
    public class ScoreComparer : IComparer<HighScoreEntry>
    {
        public int Compare(HighScoreEntry x, HighScoreEntry y)
        {
            return y.Score - x.Score;
        }
    }

    public class LocalScoreInfo
    {
        /// <summary>
        /// Per-table cap. TruncateLists drops the lowest entry once a table grows past it.
        /// </summary>
        private const int ScoreboardMaxSize = 20;

        public List<HighScoreEntry> ArcadeScoreList { get; set; }
        public List<HighScoreEntry> FiveMinScoreList { get; set; }
        public List<HighScoreEntry> TenMinScoreList { get; set; }
        public StorageDevice StorageDevice { get; set; }

        private ScoreComparer m_scoreComparer;

        // file
        private string fileName = "HighScores.txt";
        // Set when the file was there but could not be opened, so no save overwrites it.
        private bool fileUnreadable;


        public LocalScoreInfo()
        {
            ArcadeScoreList = new List<HighScoreEntry>();
            FiveMinScoreList = new List<HighScoreEntry>();
            TenMinScoreList = new List<HighScoreEntry>();
            m_scoreComparer = new ScoreComparer();
        }

        /// <summary>
        /// A null container drops the score before it reaches any list. A mode other than Arcade,
        /// ThreeMin or TenMin adds nothing, but the lists are still truncated and saved.
        /// </summary>
        public void AddNewHighScore(string gamerTag, int score, GameState.GameMode mode, Microsoft.Xna.Framework.Storage.StorageContainer container)
        {
            if (container == null)
                return;

            if (mode == GameState.GameMode.Arcade)
            {
                HighScoreEntry entry = new HighScoreEntry(gamerTag, score, mode);
                ArcadeScoreList.Add(entry);
                ArcadeScoreList.Sort(m_scoreComparer);
            }
            // ThreeMin scores go into FiveMinScoreList and are saved with the "5min" tag.
            // Deserialize maps that tag back to ThreeMin, so the mode survives a round trip.
            if (mode == GameState.GameMode.ThreeMin)
            {
                HighScoreEntry entry = new HighScoreEntry(gamerTag, score,mode);
                FiveMinScoreList.Add(entry);
                FiveMinScoreList.Sort(m_scoreComparer);
            }
            if (mode == GameState.GameMode.TenMin)
            {
                HighScoreEntry entry = new HighScoreEntry(gamerTag, score,mode);
                TenMinScoreList.Add(entry);
                TenMinScoreList.Sort(m_scoreComparer);
            }

            TruncateLists();
      
            Serialize(container);
        }

        /// <summary>
        /// Removes at most one entry per list. That is enough to hold the cap because each
        /// AddNewHighScore grows only one list by one and sorts it first, so the removed last item
        /// is the lowest score. With 20 entries, a 21st entry pushes out the smallest.
        /// </summary>
        private void TruncateLists()
        {
             if ( ArcadeScoreList.Count > ScoreboardMaxSize )
                 ArcadeScoreList.RemoveAt(ArcadeScoreList.Count-1);
            if (FiveMinScoreList.Count > ScoreboardMaxSize)
                FiveMinScoreList.RemoveAt(FiveMinScoreList.Count - 1);
            if (TenMinScoreList.Count > ScoreboardMaxSize)
                TenMinScoreList.RemoveAt(TenMinScoreList.Count - 1);
        }

        /// <summary>
        /// A missing file gets created empty and the in-memory lists are kept. Otherwise the lists
        /// are rebuilt from "tag:score:mode" lines. A malformed line aborts the rest of the load,
        /// leaving the lists partly filled. A file that could not be opened (locked, say) is not
        /// saved over.
        /// </summary>
        public void Deserialize(StorageContainer container)
        {
            try
            {
                // Every path here is container.Path and the file name joined with a backslash.
                // fileUnreadable is not reset on the missing-file branch.
                if (!File.Exists(container.Path + "\\" + fileName))
                {
                    CreateSaveFile(container);
                    return;
                }

                ArcadeScoreList.Clear();
                FiveMinScoreList.Clear();
                TenMinScoreList.Clear();
                // The flag is cleared here so a file that opens on a later call becomes writable
                // again. A failed open sets it back in the catch.
                fileUnreadable = false;

                List<string> lines = new List<string>();
                // All lines are read and the stream is closed before any parsing, so a parse
                // exception never leaves the file open.
                using (FileStream fs = new FileStream(container.Path + "\\" + fileName, FileMode.Open, FileAccess.Read))
                using (StreamReader reader = new StreamReader(fs))
                {
                    while (!reader.EndOfStream)
                        lines.Add(reader.ReadLine());
                }

                foreach (string line in lines)
                {
                    // Each line needs at least three fields: tag, score and mode. Fewer fields
                    // throw IndexOutOfRangeException and a non-numeric score throws
                    // FormatException, and both end in the catch. A line with any other mode text
                    // is skipped.
                    string[] fields = line.Split(new char[] { ':' });
                    
                    if(fields[2] == "arcade")
                        ArcadeScoreList.Add(new HighScoreEntry(fields[0], int.Parse(fields[1]), GameState.GameMode.Arcade));

                    if(fields[2] == "5min")
                        FiveMinScoreList.Add(new HighScoreEntry(fields[0], int.Parse(fields[1]), GameState.GameMode.ThreeMin));
                    
                    if(fields[2] == "10min")
                        TenMinScoreList.Add(new HighScoreEntry(fields[0], int.Parse(fields[1]), GameState.GameMode.TenMin));
                }
            }
            catch (Exception e)
            {
                // A parse error leaves the flag false, so the next Serialize rewrites the file
                // from the partly loaded lists.
                fileUnreadable = e is IOException || e is UnauthorizedAccessException;
            }
        }

        private void CreateSaveFile(StorageContainer container)
        {
            // FileMode.Create truncates any existing file. The stream is disposed at once, leaving
            // an empty file that later loads as three empty tables.
            FileStream newfile = new FileStream(container.Path + "\\" + fileName, FileMode.Create, FileAccess.Write);
            newfile.Dispose();
        }

        /// <summary>
        /// Rewrites the file in full (append false): arcade lines first, then 5min, then 10min,
        /// each in its list's current order. For example, tag Ace with 1200 in arcade becomes the
        /// line "Ace:1200:arcade".
        /// </summary>
        public void Serialize(StorageContainer container)
        {
            try
            {
                if (fileUnreadable)
                    return;

                using (StreamWriter writer = new StreamWriter(container.Path + "\\" + fileName, false))
                {
                    foreach (HighScoreEntry entry in ArcadeScoreList)
                        writer.WriteLine(entry.GamerTag + ":" + entry.Score.ToString() + ":arcade");
                
                    foreach (HighScoreEntry entry in FiveMinScoreList)
                        writer.WriteLine(entry.GamerTag + ":" + entry.Score.ToString() + ":5min");

                    foreach (HighScoreEntry entry in TenMinScoreList)
                        writer.WriteLine(entry.GamerTag + ":" + entry.Score.ToString() + ":10min");
                }
            }
            catch (Exception)
            {
                // if for whatever reason we fail here it doesnt matter
            }
        }
    }

}
