/*
 * Checks the game state against a bare event manager: each mode's starting clock, when the clocks
 * begin to run, how buffered score is fed in and what it does to the boost, and the combo's cap,
 * floor and decay. Run plays the game loop, delivering queued events before each state update.
 */
using System;
using CyreDex.Events;
using Microsoft.Xna.Framework;
using RescueChopper.Missions;
using Xunit;

namespace RescueChopper.Tests
{
    /// <summary>
    /// The game state's rules: the game clock of each mode, and feeding the score and the combo.
    /// </summary>
    public class GameStateTests
    {
        /// <summary>
        /// 166667 ticks is 16.6667 ms, so 60 frames make one second; the expected clocks below fall
        /// by 16 ms a frame, so 60 frames take 960 ms off.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667));

        private readonly EventManager m_events = new EventManager();
        private readonly GameState m_state;

        public GameStateTests()
        {
            m_state = new GameState(m_events);
        }

        [Theory]
        [InlineData(GameState.GameMode.Arcade, 90, 110)]
        [InlineData(GameState.GameMode.ThreeMin, 180, 180)]
        [InlineData(GameState.GameMode.TenMin, 600, 600)]
        public void EachModeSetsItsClockWhichRunsOnlyOnceTheFirstMissionIsTaken(GameState.GameMode mode, int seconds, int afterMission)
        {
            m_state.SetGameMode(mode);
            Run(60);
            Assert.Equal(TimeSpan.FromSeconds(seconds), m_state.TimeLeft);

            // Arcade adds the mission's TimeToAddToMainClock to its 90 seconds, giving 110, while
            // the timed modes keep 180 or 600. The mission clock starts at once, but the main
            // clock waits for FirstMissionActivated.
            m_events.Send(new MissionStarted { MissionType = MissionType.Checkpoint, MissionClockTime = 30, TimeToAddToMainClock = 20 });
            Run(1);
            Assert.Equal(TimeSpan.FromSeconds(afterMission), m_state.TimeLeft);
            Assert.Equal(TimeSpan.FromMilliseconds(30000 - 16), m_state.MissionClock);

            m_state.FirstMissionActivated = true;
            Run(60);
            Assert.Equal(TimeSpan.FromMilliseconds(afterMission * 1000 - 960), m_state.TimeLeft);
        }

        [Fact]
        public void BufferedScoreFeedsIn200AFrameWithTheRemainderLast()
        {
            // 450 arrives as 200, 200, then the 50 left over; the fourth frame adds nothing.
            m_events.Send(new IncrementScoreEvent { ScoreToAdd = 450 });
            int[] scores = new int[4];
            for (int i = 0; i < scores.Length; i++)
            {
                Run(1);
                scores[i] = m_state.Score;
            }
            Assert.Equal(new[] { 200, 400, 450, 450 }, scores);
        }

        [Fact]
        public void EachStepOfScoreEarnedRefillsTheBoostUpToItsMaximum()
        {
            m_state.ChopperBoostLevel = 0;
            m_events.Send(new IncrementScoreEvent { ScoreToAdd = 450 });
            Run(3);
            Assert.Equal(200, m_state.ChopperBoostLevel);

            // Twenty below the maximum plus a full 200 step is clamped at the maximum, not beyond
            // it.
            m_state.ChopperBoostLevel = GameState.MaxChopperBoostLevel - 20;
            m_events.Send(new IncrementScoreEvent { ScoreToAdd = 200 });
            Run(1);
            Assert.Equal(GameState.MaxChopperBoostLevel, m_state.ChopperBoostLevel);
        }

        [Fact]
        public void TheComboStopsAtItsMaximumAndNeverDropsBelowZero()
        {
            for (int i = 0; i < m_state.MaxCombo + 2; i++)
                m_events.Send(new IncrementCombo());
            Run(1);
            Assert.Equal(m_state.MaxCombo, m_state.CurrentCombo);

            // Either event may lower the combo; the test only requires it to stop at zero.
            m_events.Send(new MissionFailed());
            m_events.Send(new DecrementCombo());
            Run(1);
            Assert.Equal(0, m_state.CurrentCombo);
        }

        [Fact]
        public void TheComboDecaysEveryFiveSecondsExceptDuringARace()
        {
            m_events.Send(new IncrementCombo());
            m_events.Send(new IncrementCombo());
            m_events.Send(new MissionStarted { MissionType = MissionType.Race, MissionClockTime = 60 });
            // 601 frames are just over ten seconds, two decay periods, yet the combo holds while
            // the race runs.
            Run(601);
            Assert.Equal(2, m_state.CurrentCombo);

            m_events.Send(new MissionEnded());
            // After the race ends, each further 300 frames, five seconds, takes one off.
            Run(300);
            Assert.Equal(1, m_state.CurrentCombo);
            Run(300);
            Assert.Equal(0, m_state.CurrentCombo);
        }

        private void Run(int frames)
        {
            for (int i = 0; i < frames; i++)
            {
                // Events go first, so anything sent before this frame reaches the state in the
                // same frame.
                m_events.Update(Frame.ElapsedGameTime);
                m_state.Update(Frame);
            }
        }
    }
}
