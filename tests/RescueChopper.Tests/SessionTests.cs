/*
 * Drives a full game through GameHarness, with key presses and ticks going through the real
 * screens. The private parts of the session (game state, missions, physics body and bonus helper)
 * are reached by reflection through the internal helpers at the end, which MissionTests also
 * imports. Place, Activate and StartMission move the chopper's body directly, so a test can reach
 * a mission start without flying there. Several tests start a mission first, because with none
 * taken the session clock stays put.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Input;
using RescueChopper.GameStateAndEvents;
using RescueChopper.Missions;
using RescueChopper.Physics;
using RescueChopper.Rendering;
using RescueChopper.Screens;
using Xunit;

namespace RescueChopper.Tests
{
    /// <summary>
    /// A game session in the running game: starting it, flying, scoring, pausing, the pause menu,
    /// game over and quitting.
    /// </summary>
    public class SessionTests
    {
        /// <summary>
        /// Where the chopper rests at the start, and where a hard landing puts it back.
        /// </summary>
        private static readonly Vector3 PadPosition = new Vector3(0, 1422, 880);

        [Theory]
        [InlineData(true, GameState.GameMode.ThreeMin)]
        [InlineData(false, GameState.GameMode.Arcade)]
        public void StartingAModeReplacesTheBackgroundWithALoadedSession(bool trial, GameState.GameMode mode)
        {
            // trial picks the mode the harness starts: ThreeMin in trial, Arcade otherwise.
            using (GameHarness h = new GameHarness(trial))
            {
                MainGameScreen s = h.StartSession();
                GameState gs = State(s);

                // The background city view is gone, six missions are loaded, and the HUD's
                // UiManager is a game component.
                Assert.Null(h.Find<BackgroundCityViewScreen>());
                Assert.Equal(6, Manager(s).Missions.Count);
                Assert.Contains(h.Game.Components, c => c is UiManager);
                Assert.Equal(mode, gs.Mode);
                TimeSpan start = gs.TimeLeft;
                // With no mission taken, 60 frames leave the time unchanged.
                h.Tick(60);
                Assert.Equal(start, gs.TimeLeft);
            }
        }

        [Fact]
        public void TheTriggersLiftAndLowerTheChopperTheStickMovesItAndAHardLandingSendsItBack()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                ChopperController controller = GameHarness.Field<ChopperController>(s, "m_chopperController");
                Body body = Body(s);
                // After 30 idle frames the chopper still sits exactly on the pad.
                h.Tick(30);
                Assert.Equal(PadPosition, body.Position);
                // W acts as the lift trigger, and a short hold only begins the start-up.
                Hold(h, Keys.W, 10);
                Assert.Equal(CopterState.starting, controller.ChopperState);
                // Held through the wait, since Hold releases its key.
                Keyboard.SetKey(Keys.W, true);
                h.TickUntil(() => controller.ChopperState == CopterState.inflight, 200);
                // 120 more frames of lift give an upward speed above 20.
                Hold(h, Keys.W, 120);
                Assert.True(body.Velocity.Y > 20);

                Vector3 before = body.Position;
                // Up moves toward negative Z and Right toward positive X, each by more than 20
                // over 60 frames.
                Hold(h, Keys.Up, 60);
                Hold(h, Keys.Right, 60);
                Assert.True(body.Position.Z < before.Z - 20);
                Assert.True(body.Position.X > before.X + 20);
                // The chopper's sound emitter follows the body.
                Assert.Equal(body.Position, GameHarness.Field<GamePhysicsManager>(s, "m_physicsManager").GetChopperEmitter().Position);

                // From 8 above the ground, 120 frames of lowering settle it 0.5 to 3 high while
                // still in flight, so a gentle touch is not a landing.
                Place(body, new Vector3(0, 8, 0));
                Hold(h, Keys.S, 120);
                Assert.Equal(CopterState.inflight, controller.ChopperState);
                Assert.InRange(body.Position.Y, 0.5f, 3f);

                // From 300 up with S held, the descent ends in the landed state, and two frames
                // later the body is back on the pad.
                Place(body, new Vector3(0, 300, 0));
                Keyboard.SetKey(Keys.S, true);
                h.TickUntil(() => controller.ChopperState == CopterState.landed, 600);
                h.Tick(2);
                Assert.Equal(PadPosition, body.Position);
            }
        }

        [Fact]
        public void BonusesPayTheirAmountTimesTheComboAtMost200PerFrameAndTheComboDecays()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                GameState gs = State(s);
                // Two gate events are queued directly; one tick delivers them and raises the combo
                // to 2.
                h.Game.EventManager.Send(new CheckPointMissionCheckPointReached());
                h.Game.EventManager.Send(new CheckPointMissionCheckPointReached());
                h.Tick();
                Assert.Equal(2, gs.CurrentCombo);

                int last = 0;
                // Stops at 1000 points or after 240 frames, and no frame may add more than 200.
                for (int i = 0; i < 240 && gs.Score < 1000; i++)
                {
                    h.Tick();
                    Assert.InRange(gs.Score - last, 0, 200);
                    last = gs.Score;
                }
                // 250 per gate event at combo 2: 2 × 250 × 2 = 1000, which takes at least 5 frames
                // at 200 each.
                Assert.Equal(2 * 250 * 2, gs.Score);

                // After the combo falls to 1, it holds for 290 more frames and is gone within 20
                // after that, so this step down takes 291 to 310 frames, about 4.9 to 5.2 s.
                h.TickUntil(() => gs.CurrentCombo == 1, 300);
                h.Tick(290);
                Assert.Equal(1, gs.CurrentCombo);
                h.Tick(20);
                Assert.Equal(0, gs.CurrentCombo);
            }
        }

        [Fact]
        public void WhenTheClockRunsOutTheScoreIsSavedAsGuestAndAPressLeadsBackToTheTitle()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                GameState gs = State(s);
                // A mission is started so that the session clock runs.
                StartMission(h, s, Manager(s).Missions[0]);
                // 1234 points are sent directly as a score event.
                h.Game.EventManager.Send(new IncrementScoreEvent { ScoreToAdd = 1234 });
                h.Tick(10);

                // With 50 ms left, the session ends within a few frames.
                gs.TimeLeft = TimeSpan.FromMilliseconds(50);
                h.TickUntil(() => h.Top is GameOverScreen, 30);
                // By game over, the session is gone, and one game and the Guest score are already
                // saved to GameStats.txt and HighScores.txt.
                Assert.Null(h.Find<MainGameScreen>());
                Assert.Equal(1, GameStatisticsManager.GameStatistics.TotalGamesPlayed);
                Assert.Contains("Guest:1234:", File.ReadAllText(SaveFile(h, "HighScores.txt")));
                Assert.Contains("<TotalGamesPlayed>1</TotalGamesPlayed>", File.ReadAllText(SaveFile(h, "GameStats.txt")));

                // A from game over leads to the score screen, and A again leads to the title with
                // the city background back.
                h.Tick(100);
                h.Press(Keys.A);
                h.TickUntil(() => h.Top is GameOverScoreScreen, 10);
                h.Tick(100);
                h.Press(Keys.A);
                h.TickUntil(() => h.Top is TitleMenuScreen && h.Find<BackgroundCityViewScreen>() != null, 10);
            }
        }

        [Fact]
        public void StartPausesTheSessionAndBOrResumeCarriesOn()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                GameState gs = State(s);
                StartMission(h, s, Manager(s).Missions[0]);
                // Deleted so that its reappearance shows that resuming saves the options.
                string options = SaveFile(h, "Options.txt");
                File.Delete(options);

                int pauses = 0;
                h.Game.EventManager.Subscribe<PauseEvent>(e => pauses++);
                // Enter acts as start, and exactly one PauseEvent is sent.
                h.Press(Keys.Enter, 2);
                Assert.Equal(1, pauses);
                Assert.True(gs.Paused);
                Assert.IsType<PauseScreen>(h.Top);
                TimeSpan left = gs.TimeLeft;
                // 60 paused frames leave the time unchanged.
                h.Tick(60);
                Assert.Equal(left, gs.TimeLeft);

                // B resumes: the options file is written again and the clock counts down.
                h.Press(Keys.B, 40);
                Assert.False(gs.Paused);
                Assert.Null(h.Find<PauseScreen>());
                Assert.True(File.Exists(options));
                h.Tick(10);
                Assert.True(gs.TimeLeft < left);

                // Resuming from the menu with A works the same way.
                h.Press(Keys.Enter, 70);
                Assert.True(gs.Paused);
                h.Press(Keys.A, 40);
                Assert.False(gs.Paused);
                Assert.Null(h.Find<PauseScreen>());
            }
        }

        [Fact]
        public void ThePauseMenuChangesThePaletteAndTheVolumesAndSavesThemOnResume()
        {
            using (GameHarness h = new GameHarness())
            {
                h.StartSession();
                CreatePalettes palettes = h.Screens.CreatedPalettes;
                // The audio controller's categories, read through private fields, show the volumes
                // actually applied.
                AudioCategory music = GameHarness.Field<AudioCategory>(h.Game.AudioController, "musicCategory");
                AudioCategory sfx = GameHarness.Field<AudioCategory>(h.Game.AudioController, "sfxCategory");
                int palette = palettes.CurrentIndex;
                h.Press(Keys.Enter, 70);

                // The first row down is the palette; Right moves to the next one, wrapping to
                // index 0 after the last.
                h.Press(Keys.Down);
                h.Press(Keys.Right);
                Assert.Equal((palette + 1) % palettes.Palettes.Count, palettes.CurrentIndex);
                // The next rows are music, raised by Right to 0.9, and sound effects, lowered by
                // Left to 0.7.
                h.Press(Keys.Down);
                h.Press(Keys.Right);
                h.Press(Keys.Down);
                h.Press(Keys.Left);
                Assert.Equal(0.9f, OptionsManager.CurrentOptions.Music, 3);
                Assert.Equal(0.7f, OptionsManager.CurrentOptions.Sfx, 3);
                // While paused, the music category plays at 0.45, half the 0.9 setting.
                Assert.Equal(0.45f, music.Volume, 3);

                // Resuming applies the full volumes and writes the music, effects and palette name
                // to Options.txt.
                h.Press(Keys.B, 40);
                Assert.Equal(0.9f, music.Volume, 3);
                Assert.Equal(0.7f, sfx.Volume, 3);
                string saved = File.ReadAllText(SaveFile(h, "Options.txt"));
                Assert.Contains("<Music>0.9", saved);
                Assert.Contains("<Sfx>0.7", saved);
                Assert.Contains(palettes.CurrentPalette.Name, saved);
            }
        }

        [Fact]
        public void TheHelpPagesTurnBothWaysAndBClosesThem()
        {
            using (GameHarness h = new GameHarness())
            {
                h.StartSession();
                h.Press(Keys.Enter, 70);
                // Four rows down is Help.
                for (int i = 0; i < 4; i++)
                    h.Press(Keys.Down);
                h.Press(Keys.A, 70);
                HelpScreen help = Assert.IsType<HelpScreen>(h.Top);

                // theScreen is the help page index: Right goes from 0 to 1, and two Lefts pass 0
                // and wrap round to 2.
                h.Press(Keys.Right);
                Assert.Equal(1, GameHarness.Field<int>(help, "theScreen"));
                h.Press(Keys.Left);
                h.Press(Keys.Left);
                Assert.Equal(2, GameHarness.Field<int>(help, "theScreen"));

                // B closes help and returns to the pause menu without leaving the pause.
                h.Press(Keys.B, 40);
                Assert.Null(h.Find<HelpScreen>());
                Assert.IsType<PauseScreen>(h.Top);
            }
        }

        [Fact]
        public void QuittingFromThePauseMenuReturnsToTheTitleWithoutSavingAScore()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                StartMission(h, s, Manager(s).Missions[0]);
                h.Press(Keys.Enter, 70);
                // Five rows down is Quit.
                for (int i = 0; i < 5; i++)
                    h.Press(Keys.Down);
                h.Press(Keys.A);
                // Quitting takes several frames: up to 300 until the title is on top and the pause
                // screen is gone.
                h.TickUntil(() => h.Top is TitleMenuScreen && h.Find<PauseScreen>() == null, 300);

                Assert.Null(h.Find<MainGameScreen>());
                Assert.NotNull(h.Find<BackgroundCityViewScreen>());
                // Quitting removes the session UI, hooks the game's events up again, and commits
                // no game and no score.
                Assert.DoesNotContain(h.Game.Components, c => c is UiManager);
                Assert.True(h.Game.EventsHookedUp);
                Assert.Equal(0, GameStatisticsManager.GameStatistics.TotalGamesPlayed);
                Assert.Null(h.Game.LastHighScoreEntry);
                Assert.DoesNotContain("Guest", File.ReadAllText(SaveFile(h, "HighScores.txt")));

                // The subscriptions hooked up again include the bloom toggle.
                BloomPostprocess.BloomComponent bloom = h.Game.Components.OfType<BloomPostprocess.BloomComponent>().Single();
                bool enabled = bloom.Enabled;
                // One tick after the toggle is sent, bloom has flipped.
                h.Game.EventManager.Send(new BloomToggle());
                h.Tick();
                Assert.NotEqual(enabled, bloom.Enabled);
            }
        }

        [Fact]
        public void DebugCommandsFromTheConsoleRunOnTheGamesThread()
        {
            // Console.In is replaced so that console commands are read from CommandInput; the
            // finally block restores it.
            TextReader original = Console.In;
            CommandInput input = new CommandInput();
            Console.SetIn(input);
            try
            {
                using (GameHarness h = new GameHarness())
                {
                    CreatePalettes palettes = h.Screens.CreatedPalettes;
                    // np moves to the next palette index, wrapping at the count.
                    int next = (palettes.CurrentIndex + 1) % palettes.Palettes.Count;
                    input.Type("np");
                    h.TickUntil(() => palettes.CurrentIndex == next);
                    // sp without a name goes first; the wait only checks that sp embers then
                    // selects embers.
                    input.Type("sp");
                    input.Type("sp embers");
                    h.TickUntil(() => palettes.CurrentPalette.Name == "embers");

                    BloomPostprocess.BloomComponent bloom = h.Game.Components.OfType<BloomPostprocess.BloomComponent>().Single();
                    bool enabled = bloom.Enabled;
                    // bloom flips the bloom component.
                    input.Type("bloom");
                    h.TickUntil(() => bloom.Enabled != enabled);

                    MainGameScreen s = h.StartSession();
                    // testbonus is sent during a session; it raises the combo to 1, and one tick
                    // later one bonus is in play.
                    input.Type("testbonus");
                    h.TickUntil(() => State(s).CurrentCombo == 1);
                    h.Tick();
                    Assert.Single(Bonuses(h).BonusesInPlay);
                }
            }
            finally
            {
                // Finishing lets a blocked ReadLine return null before the real input is restored.
                input.Finish();
                Console.SetIn(original);
            }
        }

        /// <summary>
        /// Reflection into MainGameScreen's private fields; the strings must match the screen's
        /// field names.
        /// </summary>
        internal static GameState State(MainGameScreen s)
        {
            return GameHarness.Field<GameState>(s, "m_gameState");
        }

        internal static MissionManager Manager(MainGameScreen s)
        {
            return GameHarness.Field<MissionManager>(s, "m_missionManager");
        }

        internal static Body Body(MainGameScreen s)
        {
            return GameHarness.Field<GamePhysicsManager>(s, "m_physicsManager").CopterPhysicsBody;
        }

        /// <summary>Puts the chopper at a point, at rest.</summary>
        internal static void Place(Body body, Vector3 position)
        {
            body.MoveTo(position, Matrix.Identity);
            body.Velocity = Vector3.Zero;
        }

        /// <summary>Hovers at the mission's start until it is active.</summary>
        internal static void Activate(GameHarness h, MainGameScreen s, Mission mission)
        {
            // Hovers at rest on the start point and waits up to 90 frames for activation.
            Place(Body(s), mission.StartPoint);
            h.TickUntil(() => Manager(s).ActiveMission == mission, 90);
        }

        /// <summary>Takes the mission and waits out its countdown, so the clocks run.</summary>
        internal static void StartMission(GameHarness h, MainGameScreen s, Mission mission)
        {
            Activate(h, s, mission);
            // Then waits up to 90 more frames for the countdown, and two further frames so the
            // clocks have started.
            h.TickUntil(() => mission.StartDelayFinished, 90);
            h.Tick(2);
        }

        internal static BonusHelper Bonuses(GameHarness h)
        {
            // Single throws unless exactly one UiManager is present, which is only while a
            // session's UI is up.
            return GameHarness.Field<BonusHelper>(h.Game.Components.OfType<UiManager>().Single(), "m_bonusHelper");
        }

        private static void Hold(GameHarness h, Keys key, int frames)
        {
            // The key is down for exactly the given frames and is up again when this returns.
            Keyboard.SetKey(key, true);
            h.Tick(frames);
            Keyboard.SetKey(key, false);
        }

        /// <summary>
        /// Standard input whose lines the test types while the game runs; it ends when finished.
        /// </summary>
        private sealed class CommandInput : TextReader
        {
            /// <summary>
            /// Lines typed by the test wait here until the reader takes them.
            /// </summary>
            private readonly BlockingCollection<string> m_lines = new BlockingCollection<string>();

            public void Type(string line)
            {
                m_lines.Add(line);
            }

            public void Finish()
            {
                m_lines.CompleteAdding();
            }

            public override string ReadLine()
            {
                string line;
                // Blocks with no timeout until a line arrives; after Finish, TryTake on the empty
                // collection fails and the null marks the end of input.
                return m_lines.TryTake(out line, Timeout.Infinite) ? line : null;
            }
        }

        private static string SaveFile(GameHarness h, string name)
        {
            // The game saves its files in the Rotor container under the harness's save folder.
            return Path.Combine(h.SaveFolder, "Rotor", name);
        }
    }
}
