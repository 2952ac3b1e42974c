/*
 * Exercises persistence against a fresh temporary folder per test. Statistics and high scores are
 * written through a StorageContainer over that folder and read back. The harnessed game is used
 * where the title screen, the palette screens or the storage callback are involved. Tests replace
 * the static options, statistics and current game record, so these are captured before each test
 * and restored on Dispose. Commit folds one hand-built game at a time into the shared statistics.
 * Faults are made with real files: a directory where a file should be, an exclusive lock, or text
 * that is not saved data.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using RescueChopper.GameStateAndEvents;
using RescueChopper.Rendering;
using RescueChopper.Screens;
using Xunit;

namespace RescueChopper.Tests
{
    /// <summary>
    /// The saved data (Options.txt, GameStats.txt, HighScores.txt), the statistics commit, the palette rules and the
    /// storage callback's fallbacks.
    /// </summary>
    public class SavedDataTests : IDisposable
    {
        /// <summary>
        /// A unique temp folder per test, so tests don't see each other's files.
        /// </summary>
        private readonly string m_folder;
        private readonly StorageContainer m_container;
        /// <summary>
        /// Captured per test instance before any test changes them; Dispose puts them back.
        /// </summary>
        private readonly Options m_options = OptionsManager.CurrentOptions;
        private readonly GameStatistics m_statistics = GameStatisticsManager.GameStatistics;
        private readonly GameInstanceData m_gameData = GameStatisticsManager.CurrentGameData;

        public SavedDataTests()
        {
            m_folder = Path.Combine(Path.GetTempPath(), "rescuechopper-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_folder);
            m_container = new StorageContainer(m_folder);
            // New statistics, so the counts asserted below start from a new object rather than
            // from earlier tests.
            GameStatisticsManager.GameStatistics = new GameStatistics();
        }

        public void Dispose()
        {
            OptionsManager.CurrentOptions = m_options;
            GameStatisticsManager.GameStatistics = m_statistics;
            GameStatisticsManager.CurrentGameData = m_gameData;
            // A recursive delete removes the files written during the test.
            Directory.Delete(m_folder, true);
        }

        [Fact]
        public void SavedPalettesAndTheLastSelectedAreRestoredByTheNextStartsStorageCallback()
        {
            using (GameHarness h = new GameHarness())
            {
                // A custom palette that is kept both in the saved list and as LastSelected.
                Palette custom = new Palette("custom4", "102030", "405060", "708090");
                OptionsManager.CurrentOptions = new Options { Music = 0.3f, LastSelected = custom };
                OptionsManager.CurrentOptions.Palettes.Add(custom);
                // Writes these options into the Rotor container; the defaults then replace them in
                // memory, so only a load can bring them back.
                OptionsManager.Serialize(new StorageDevice().OpenContainer("Rotor"));
                OptionsManager.CurrentOptions = new Options();

                // Pressing Enter at the title leads to the storage callback, and the asserts show
                // that the saved list and selection are restored.
                h.ToTitle();
                h.Press(Keys.Enter);
                CreatePalettes palettes = h.Screens.CreatedPalettes;
                // The restored palette is appended last and made current, with its first colour in
                // ColourOne.
                Assert.Same(palettes.Palettes.Last(), palettes.CurrentPalette);
                Assert.Equal("custom4", palettes.CurrentPalette.Name);
                Assert.Equal(custom.Kulers, palettes.CurrentPalette.Kulers);
                Assert.Equal(custom.Kulers[0], RenderParameterStore.ColourOne);
                // Non-palette options come back too.
                Assert.Equal(0.3f, OptionsManager.CurrentOptions.Music);
            }
        }

        [Fact]
        public void GameStatsRoundTripKeepsEveryCountAndTheArcadeTimesAsTicks()
        {
            GameStatistics stats = GameStatisticsManager.GameStatistics;
            stats.TotalGamesPlayed = 3;
            stats.TimeSpentPlayed = TimeSpan.FromMinutes(7);
            stats.AverageArcadeScore = 450;
            stats.TotalCollisions = 12;
            stats.BestTenOverallFiveMinScores[1] = 800;
            stats.BestTenOrbScores[0] = 2000;
            stats.ArcadeScores[0] = new ArcadeScoreData { Score = 900, Time = TimeSpan.FromSeconds(1.5) };

            GameStatisticsManager.SerializeData(m_container);
            // A TimeSpan is written as ticks: 1.5 s is 15,000,000.
            Assert.Contains("<Time>15000000</Time>", File.ReadAllText(Path.Combine(m_folder, "GameStats.txt")));
            // Set to null so the values read next can only come from the file.
            GameStatisticsManager.GameStatistics = null;
            GameStatisticsManager.DeserializeData(m_container);

            GameStatistics loaded = GameStatisticsManager.GameStatistics;
            Assert.Equal(3, loaded.TotalGamesPlayed);
            Assert.Equal(TimeSpan.FromMinutes(7), loaded.TimeSpentPlayed);
            Assert.Equal(450, loaded.AverageArcadeScore);
            Assert.Equal(12, loaded.TotalCollisions);
            Assert.Equal(stats.BestTenOverallFiveMinScores, loaded.BestTenOverallFiveMinScores);
            Assert.Equal(stats.BestTenOrbScores, loaded.BestTenOrbScores);
            Assert.Equal(900, loaded.ArcadeScores[0].Score);
            Assert.Equal(TimeSpan.FromSeconds(1.5), loaded.ArcadeScores[0].Time);
        }

        [Fact]
        public void AFailedSaveKeepsTheStatisticsAndAFileThatCouldNotBeOpenedIsNotSavedOver()
        {
            GameStatisticsManager.GameStatistics.TotalGamesPlayed = 5;
            string path = Path.Combine(m_folder, "GameStats.txt");
            // A directory at the file's path makes the write fail, and the statistics in memory
            // must survive that.
            Directory.CreateDirectory(path);
            GameStatisticsManager.SerializeData(m_container);
            Assert.Equal(5, GameStatisticsManager.GameStatistics.TotalGamesPlayed);

            Directory.Delete(path);
            // With the path free again, the save succeeds and the file holds 5.
            GameStatisticsManager.SerializeData(m_container);
            // An exclusive lock makes the load fail; the using block covers only that load.
            using (new FileStream(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                GameStatisticsManager.DeserializeData(m_container);
            // Whatever the failed load leaves in memory, this save must not replace the 5 on disk.
            GameStatisticsManager.SerializeData(m_container);
            Assert.Contains("<TotalGamesPlayed>5</TotalGamesPlayed>", File.ReadAllText(path));
            // Loading the untouched file gives 5 back.
            GameStatisticsManager.DeserializeData(m_container);
            Assert.Equal(5, GameStatisticsManager.GameStatistics.TotalGamesPlayed);
        }

        [Fact]
        public void HighScoresAreKeptBestFirstPerModeCappedAtTwentyAndReadBackFromTheirLines()
        {
            LocalScoreInfo scores = new LocalScoreInfo();
            // Without a container the score is not kept at all.
            scores.AddNewHighScore("Guest", 5, GameState.GameMode.Arcade, null);
            Assert.Empty(scores.ArcadeScoreList);
            // 22 arcade scores, from 10 to 220, each saved as it is added.
            for (int i = 1; i <= 22; i++)
                scores.AddNewHighScore("Guest", i * 10, GameState.GameMode.Arcade, m_container);
            scores.AddNewHighScore("Ace", 70, GameState.GameMode.ThreeMin, m_container);
            scores.AddNewHighScore("Bee", 90, GameState.GameMode.ThreeMin, m_container);
            scores.AddNewHighScore("Ace", 40, GameState.GameMode.TenMin, m_container);

            // Only the best 20 remain, best first: 220 down to 30, so 10 and 20 are dropped.
            Assert.Equal(Enumerable.Range(3, 20).Select(i => i * 10).Reverse(), scores.ArcadeScoreList.Select(e => e.Score));
            string[] lines = File.ReadAllLines(Path.Combine(m_folder, "HighScores.txt"));
            // 20 arcade lines, two ThreeMin lines and one TenMin line.
            Assert.Equal(23, lines.Length);
            // Each line is tag:score:mode, with arcade first; ThreeMin scores carry the 5min label
            // and TenMin scores 10min.
            Assert.Equal("Guest:220:arcade", lines[0]);
            Assert.Equal(new[] { "Bee:90:5min", "Ace:70:5min", "Ace:40:10min" }, lines.Skip(20));

            LocalScoreInfo loaded = new LocalScoreInfo();
            loaded.Deserialize(m_container);
            Assert.Equal(20, loaded.ArcadeScoreList.Count);
            // ThreeMin scores come back in the five-minute list, still best first, and keep their
            // mode.
            Assert.Equal(new[] { "Bee", "Ace" }, loaded.FiveMinScoreList.Select(e => e.GamerTag));
            Assert.All(loaded.FiveMinScoreList, e => Assert.Equal(GameState.GameMode.ThreeMin, e.GameMode));
            Assert.Equal(40, loaded.TenMinScoreList.Single().Score);
            Assert.Equal(GameState.GameMode.TenMin, loaded.TenMinScoreList[0].GameMode);
        }

        [Fact]
        public void CommittingGamesUpdatesTotalsAveragesAndTheBestTenOfEachMode()
        {
            GameStatistics stats = GameStatisticsManager.GameStatistics;
            // Existing checkpoint bests from 1000 down to 100 in steps of 100.
            for (int i = 0; i < 10; i++)
                stats.BestTenCheckpointScores[i] = 1000 - i * 100;

            // Two arcade games, one ThreeMin and one TenMin; only the arcade games give survival
            // times.
            Commit(new GameInstanceData("Guest", GameState.GameMode.Arcade) { Score = 100, TimeSurvivedInArcadeMode = TimeSpan.FromSeconds(60), AirBrakesUsed = 4, BestCheckPointScore = 550 });
            Commit(new GameInstanceData("Guest", GameState.GameMode.Arcade) { Score = 300, TimeSurvivedInArcadeMode = TimeSpan.FromSeconds(90), Collisions = 2, CheckPointMissionsCompleted = 3, OrbMissionFailed = 1 });
            Commit(new GameInstanceData("Guest", GameState.GameMode.ThreeMin) { Score = 500, BestOrbPointScore = 2000 });
            Commit(new GameInstanceData("Guest", GameState.GameMode.TenMin) { Score = 250, AirBrakesUsed = 1 });

            Assert.Equal(4, stats.TotalGamesPlayed);
            Assert.Equal(2, stats.TotalArcadeGamesPlayed);
            // Arcade averages: (100 + 300) / 2 = 200 points, and (60 + 90) / 2 = 75 seconds.
            Assert.Equal(200, stats.AverageArcadeScore);
            Assert.Equal(75, stats.AverageArcadePlayLengthInSeconds);
            // Best arcade scores come best first, with unused slots left at 0.
            Assert.Equal(new[] { 300, 100, 0 }, stats.BestTenOverallArcadeScores.Take(3));
            // ArcadeScores is ordered by score too, so the 100-point game's 60 s time sits second.
            Assert.Equal(300, stats.ArcadeScores[0].Score);
            Assert.Equal(TimeSpan.FromSeconds(60), stats.ArcadeScores[1].Time);
            // ThreeMin games count under the five-minute totals.
            Assert.Equal(new[] { 1, 500 }, new[] { stats.TotalFiveMinGamesPlayed, stats.AverageFiveMinScore });
            Assert.Equal(500, stats.BestTenOverallFiveMinScores[0]);
            Assert.Equal(new[] { 1, 250, 250 }, new[] { stats.TotalTenMinGamesPlayed, stats.AverageTenMinScore, stats.BestTenOverallTenMinScores[0] });
            // Play time adds the arcade survival (60 + 90) to a fixed length for each timed mode:
            // 180 s for ThreeMin and 600 s for TenMin.
            Assert.Equal(TimeSpan.FromSeconds(150 + 180 + 600), stats.TimeSpentPlayed);
            // Totals: air brakes 4 + 1, collisions 2, checkpoint missions completed 3, orb
            // failures 1.
            Assert.Equal(new[] { 5, 2, 3, 1 }, new[] { stats.TotalAirBrakesUsed, stats.TotalCollisions, stats.TotalCheckPointScoresPlayed, stats.OrbMissionFailed });
            // Running means over the four games, truncated each time: air brakes 4, 2, 1, then (1 * 3 + 1) / 4.
            Assert.Equal(new[] { 1, 0 }, new[] { stats.AverageAirBrakesUsed, stats.AverageCollisions });
            // Game one's best checkpoint score of 550 is slotted between 600 and 500, pushing 100
            // off the end.
            Assert.Equal(new[] { 1000, 900, 800, 700, 600, 550, 500, 400, 300, 200 }, stats.BestTenCheckpointScores);
            Assert.Equal(2000, stats.BestTenOrbScores[0]);
        }

        [Fact]
        public void PalettesAreCreatedPastTheHighestCustomRemovedButNeverTheLastAndSelectedOnlyByAKnownName()
        {
            using (GameHarness h = new GameHarness())
            {
                CreatePalettes palettes = h.Screens.CreatedPalettes;
                // Selecting by name sets the current palette, ColourOne and the options'
                // LastSelected.
                palettes.SetPalette("embers", true);
                Palette embers = palettes.CurrentPalette;
                Assert.Equal(embers.Kulers[0], RenderParameterStore.ColourOne);
                Assert.Same(embers, OptionsManager.CurrentOptions.LastSelected);
                // An unknown name leaves all three unchanged.
                palettes.SetPalette("no such palette", true);
                Assert.Same(embers, palettes.CurrentPalette);
                Assert.Equal(embers.Kulers[0], RenderParameterStore.ColourOne);
                Assert.Same(embers, OptionsManager.CurrentOptions.LastSelected);

                // With custom10 and custom2 present, the new palette takes the number after the
                // highest, 11, not the count; constructing the screen alone creates and selects
                // it.
                palettes.Palettes.Add(new Palette("custom10"));
                palettes.Palettes.Add(new Palette("custom2"));
                new CreatePaletteScreen(h.Screens);
                Palette created = palettes.CurrentPalette;
                Assert.Equal("custom11", created.Name);

                // Also added to the saved options, so its removal can be seen clearing it there.
                OptionsManager.CurrentOptions.Palettes.Add(created);
                int count = palettes.Palettes.Count;
                // Removing the current palette drops it from both lists and selects another one.
                palettes.RemoveCurrentPalette();
                Assert.Equal(count - 1, palettes.Palettes.Count);
                Assert.DoesNotContain(created, palettes.Palettes);
                Assert.Empty(OptionsManager.CurrentOptions.Palettes);
                Assert.NotSame(created, palettes.CurrentPalette);

                // Cut down to a single selected palette; removing that one is refused.
                palettes.Palettes.RemoveRange(1, palettes.Palettes.Count - 1);
                palettes.SetPalette(palettes.Palettes[0].Name, true);
                palettes.RemoveCurrentPalette();
                Assert.Single(palettes.Palettes);
            }
        }

        [Theory]
        [InlineData("no device")]
        [InlineData("container fails")]
        [InlineData("files unreadable")]
        public void TheStorageCallbackFallsBackToDefaults(string fault)
        {
            using (GameHarness h = new GameHarness())
            {
                // The save container's folder under the harness's save folder.
                string rotor = Path.Combine(h.SaveFolder, "Rotor");
                Directory.CreateDirectory(h.SaveFolder);
                if (fault == "container fails")
                {
                    // A file named Rotor sits where the container's folder should be.
                    File.WriteAllText(rotor, "");
                }
                if (fault == "files unreadable")
                {
                    // The folder exists, but each file holds text that is not saved data.
                    Directory.CreateDirectory(rotor);
                    foreach (string file in new[] { "Options.txt", "GameStats.txt", "HighScores.txt" })
                        File.WriteAllText(Path.Combine(rotor, file), "not saved data");
                }
                // Values away from the defaults are set before the callback, so a fallback to
                // defaults is visible.
                OptionsManager.CurrentOptions.Music = 0.1f;
                GameStatisticsManager.GameStatistics.TotalGamesPlayed = 7;
                h.Game.LocalHighScores.ArcadeScoreList.Add(new HighScoreEntry("Guest", 10, GameState.GameMode.Arcade));

                if (fault == "no device")
                {
                    // With no device, a private SelectorResult built from null arguments is passed
                    // straight to the private callback through reflection.
                    Type result = typeof(Guide).GetNestedType("SelectorResult", BindingFlags.NonPublic);
                    MethodInfo callback = typeof(RescueChopperMain).GetMethod("StorageContainerCallback", BindingFlags.Instance | BindingFlags.NonPublic);
                    callback.Invoke(h.Game, new[] { Activator.CreateInstance(result, new object[] { null, null }) });
                }
                else
                {
                    // The other faults go through the normal prompt; one tick lets the callback
                    // run.
                    h.Game.PromptForStorage();
                    h.Tick();
                }

                // Only the unreadable files leave a container; the other two faults leave none.
                Assert.Equal(fault == "files unreadable", h.Game.Container != null);
                // Every fault ends with music at 0.8, zero games played and no high scores.
                Assert.Equal(0.8f, OptionsManager.CurrentOptions.Music);
                Assert.Equal(0, GameStatisticsManager.GameStatistics.TotalGamesPlayed);
                Assert.Empty(h.Game.LocalHighScores.ArcadeScoreList);
            }
        }

        /// <summary>
        /// Makes the game current and commits it, folding it into the shared statistics.
        /// </summary>
        private static void Commit(GameInstanceData game)
        {
            GameStatisticsManager.CurrentGameData = game;
            GameStatisticsManager.CommitDataToRepository();
        }
    }
}
