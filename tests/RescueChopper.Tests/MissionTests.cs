/*
 * Plays each mission kind in a harnessed game session, then checks the start, gate, orb,
 * accuracy-zone and failure rules on missions built by hand. The hand-built missions use a private
 * EventManager, GameState and MissionManager. The game tests move the chopper's body with helpers
 * imported from SessionTests and tick the harness. The hand-built tests drive everything through
 * Step, which updates events, state and missions in the session's order while setting a bare
 * Body's position and speed directly. The static current game record is swapped for a fresh Arcade
 * one per test and put back on Dispose, so completion and failure counters start from that fresh
 * record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CyreDex.Events;
using CyreDex.Rendering;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using RescueChopper.GameStateAndEvents;
using RescueChopper.Missions;
using Xunit;
using static RescueChopper.Tests.SessionTests;

namespace RescueChopper.Tests
{
    /// <summary>
    /// Missions: each kind played in the running game, then the judging rules on missions built by hand.
    /// </summary>
    public class MissionTests : IDisposable
    {
        /// <summary>
        /// One 60-per-second frame: 166667 ticks is about 16.67 ms, so 63 frames are about 1.05 s
        /// and 130 frames about 2.17 s.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromTicks(166667));
        /// <summary>
        /// Start point of every hand-built mission; At offsets from it, and Step returns here to
        /// hover or wait out countdowns.
        /// </summary>
        private static readonly Vector3 Start = new Vector3(1000, 80, 1000);

        /// <summary>
        /// Captured when xUnit builds the instance for each test, before the constructor replaces
        /// it, so Dispose can restore the static value for other test classes.
        /// </summary>
        private readonly GameInstanceData m_savedGameData = GameStatisticsManager.CurrentGameData;
        private readonly EventManager m_events = new EventManager();
        /// <summary>
        /// The body the hand-built manager watches; only Step sets its position and velocity, and
        /// no physics update runs in these tests.
        /// </summary>
        private readonly Body m_body = new Body();
        private readonly GameState m_state;
        private readonly MissionManager m_manager;

        public MissionTests()
        {
            // A fresh Arcade record, so counters such as OrbMissionCompleted read exactly 1 after
            // one completion.
            GameStatisticsManager.CurrentGameData = new GameInstanceData("Guest", GameState.GameMode.Arcade);
            m_state = new GameState(m_events);
            // The manager shares m_events and m_state, the same three objects Step updates each
            // frame.
            m_manager = new MissionManager(m_body, m_events, m_state);
        }

        public void Dispose()
        {
            GameStatisticsManager.CurrentGameData = m_savedGameData;
        }

        [Fact]
        public void ACheckpointMissionStartsTheClockAfterItsCountdownAndEndsAtItsLastGate()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                GameState gs = State(s);
                MissionManager mm = Manager(s);
                // The first checkpoint mission in the session; its way points are copied before
                // starting so the loop below can walk every gate while the mission works through
                // its own list.
                CheckpointMission mission = mm.Missions.OfType<CheckpointMission>().First();
                List<Vector3> gates = mission.RemainingWayPoints.ToList();
                // Subscribed before the start so the single countdown-finish event is caught.
                List<CountdownFinish> go = Collect<CountdownFinish>(h.Game.EventManager);

                StartMission(h, s, mission);
                Assert.Single(go);
                // Just under 180 s remain once the clock has run for the few frames after the
                // countdown.
                Assert.InRange(gs.TimeLeft.TotalSeconds, 179.9, 179.99);

                foreach (Vector3 gate in gates)
                {
                    // Each gate in order, at rest, with two frames for the manager to see it.
                    Place(Body(s), gate);
                    h.Tick(2);
                }
                Assert.Equal(1, GameStatisticsManager.CurrentGameData.CheckPointMissionsCompleted);
                // The combo ends one below the gate count unless MaxCombo caps it: with 5 gates it
                // is 4, or MaxCombo if that is smaller.
                Assert.Equal(Math.Min(gates.Count - 1, gs.MaxCombo), gs.CurrentCombo);
                Assert.Null(mm.ActiveMission);
                // A finished mission leaves the manager's list as well as the active slot.
                Assert.DoesNotContain(mission, mm.Missions);
                // Away from every other start, so no mission starts while the bonuses pay out.
                Place(Body(s), new Vector3(mm.Missions.Max(m => m.StartPoint.X) + 1000, 3000, 0));
                // The score rises only as the bonuses are paid out over later frames, hence the
                // wait of up to 300 frames.
                h.TickUntil(() => gs.Score > 0, 300);
                // The best checkpoint score is recorded when the time bonus pays out.
                h.TickUntil(() => GameStatisticsManager.CurrentGameData.BestCheckPointScore > 0, 900);
            }
        }

        [Theory]
        [InlineData(false, true)]
        [InlineData(true, false)]
        public void OnlyArcadeShowsTheTimeAMissionAddsToTheMainClock(bool trial, bool banner)
        {
            // trial true starts a ThreeMin session and false an Arcade one, as SessionTests
            // checks, so the added-time banner is expected only in Arcade.
            using (GameHarness h = new GameHarness(trial))
            {
                MainGameScreen s = h.StartSession();
                // Reached through private fields: the session's UiManager, then its transition
                // helper, whose fading textures carry the HUD text.
                UITransitionHelper hud = GameHarness.Field<UITransitionHelper>(GameHarness.Field<UiManager>(s, "m_uiManager"), "m_transitionHelper");
                // Activation alone, without waiting out the countdown, is enough for the banner to
                // appear two frames later.
                Activate(h, s, Manager(s).Missions[0]);
                h.Tick(2);
                // A fading text starting with + is the added-time banner; texts can be null, so
                // the check guards against that.
                Assert.Equal(banner, hud.TexturesToFade.Any(t => t.Text != null && t.Text.StartsWith("+")));
            }
        }

        [Fact]
        public void FlyingFastAlongAnAccuracyRouteBuildsABonusThatIsPaidOnLeavingIt()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                MissionManager mm = Manager(s);
                Body body = Body(s);
                AccuracyMission mission = mm.Missions.OfType<AccuracyMission>().First();
                StartMission(h, s, mission);

                // Halfway between the first two race points, flying along that leg at speed 100
                // for 10 frames.
                Vector3 a = mission.RacePoints[0], b = mission.RacePoints[1];
                body.MoveTo((a + b) / 2, Matrix.Identity);
                body.Velocity = Vector3.Normalize(b - a) * 100;
                h.Tick(10);
                // 3000 units straight up leaves the zone, and leaving is what puts the accumulated
                // bonus into play.
                Place(body, a + new Vector3(0, 3000, 0));
                h.Tick(2);
                Assert.Contains(Bonus.BonusType.RaceMissionInZone, Bonuses(h).BonusesInPlay.Values);
                Assert.True(Bonus.BonusAmounts[Bonus.BonusType.RaceMissionInZone] > 0);

                // Reaching EndPoint completes the route.
                Place(body, mission.EndPoint);
                h.Tick(2);
                Assert.Equal(1, GameStatisticsManager.CurrentGameData.AccuracyMissionsCompleted);
            }
        }

        [Fact]
        public void AnOrbMissionEndsWhenTheRequiredOrbsAreCollectedInAnyOrder()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                GameState gs = State(s);
                MissionManager mm = Manager(s);
                OrbMission mission = mm.Missions.OfType<OrbMission>().First();
                // Read before activation; the loop stops as soon as this many orbs have finished
                // the mission.
                int required = mission.m_numberRequiredToCollect;
                Activate(h, s, mission);

                // Reverse order shows that order does not matter; the list is copied before the
                // mission works on its own, and the loop breaks once Finished because not every
                // point is needed.
                foreach (Vector3 orb in mission.m_collectionPoints.AsEnumerable().Reverse().ToList())
                {
                    if (mission.Finished)
                        break;
                    Place(Body(s), orb);
                    h.Tick(2);
                }
                Assert.Equal(1, GameStatisticsManager.CurrentGameData.OrbMissionCompleted);
                // The combo ends one below the orbs required: 3 required gives 2.
                Assert.Equal(required - 1, gs.CurrentCombo);
                Assert.Null(mm.ActiveMission);
            }
        }

        [Fact]
        public void WhenTheMissionClockRunsOutTheMissionFailsAndTheComboIsLost()
        {
            using (GameHarness h = new GameHarness())
            {
                MainGameScreen s = h.StartSession();
                GameState gs = State(s);
                MissionManager mm = Manager(s);
                CheckpointMission mission = mm.Missions.OfType<CheckpointMission>().First();
                StartMission(h, s, mission);
                // Reaching the first gate gives combo 1, so losing it later is visible.
                Place(Body(s), mission.RemainingWayPoints[0]);
                h.Tick(2);
                Assert.Equal(1, gs.CurrentCombo);

                // Forcing 50 ms onto the mission clock makes it run out within a few 16.67 ms
                // frames.
                gs.MissionClock = TimeSpan.FromMilliseconds(50);
                h.TickUntil(() => mm.ActiveMission == null, 10);
                // The failure count and the reset combo are checked one frame after the active
                // slot clears.
                h.Tick();
                Assert.Equal(1, GameStatisticsManager.CurrentGameData.CheckPointMissionsFailed);
                Assert.Equal(0, gs.CurrentCombo);
                Assert.DoesNotContain(mission, mm.Missions);
            }
        }

        [Fact]
        public void AMissionStartsOnlyAfterAHoverOfOverASecondWithin150UnitsOfItsStart()
        {
            // One gate, 500 along X; only activation is under test here.
            CheckpointMission mission = Checkpoint(At(500));

            // 151 is just outside the 150-unit radius, so 100 frames there do nothing; 149 is
            // inside, but 40 frames is under a second.
            Step(At(151), 100);
            Step(At(149), 40);
            // One frame at 400 leaves the radius between hovers.
            Step(At(400), 1);
            Step(Start, 40);
            // At the start but moving at speed 50. These 20 frames cannot all count toward the
            // hover: counted with the still frames around them, 40 + 20 + 22 = 82 frames would be
            // well over a second and the mission would already be active.
            Step(Start, 20, 50);
            Step(Start, 22);
            Assert.Null(m_manager.ActiveMission);
            Assert.False(m_state.FirstMissionActivated);

            // One more still frame tips it over, and activation also sets FirstMissionActivated.
            Step(Start, 1);
            Assert.Same(mission, m_manager.ActiveMission);
            Assert.True(m_state.FirstMissionActivated);
        }

        [Fact]
        public void GatesCountOnlyInOrderAndOnlyAfterTheCountdown()
        {
            Vector3 g1 = At(500), g2 = At(1000), g3 = At(1500);
            CheckpointMission mission = Checkpoint(g1, g2, g3);
            List<CheckPointMissionCheckPointReached> reached = Collect<CheckPointMissionCheckPointReached>(m_events);
            // 63 frames at the start (about 1.05 s) activate the mission; the 10 frames on g1 fall
            // inside the countdown, so no gate is taken.
            Step(Start, 63);
            Step(g1, 10);
            Assert.Equal(3, mission.RemainingWayPoints.Count);

            // 60 more frames at the start let the countdown finish before any gate is tried.
            Step(Start, 60);
            // Reaching g2 before g1 is out of order and sends no event.
            Step(g2, 1);
            Assert.Empty(reached);
            Step(g1, 1);
            Step(g2, 1);
            // g1 and then g2 each raise one CheckPointMissionCheckPointReached.
            Assert.Equal(2, reached.Count);
            // g3, the last gate, finishes the mission.
            Step(g3, 1);
            Assert.True(mission.Finished);
        }

        [Fact]
        public void OrbsCountOnceEachInAnyOrderUntilTheRequiredNumber()
        {
            Vector3 o1 = At(500), o2 = At(1000), o3 = At(1500);
            // Start comes first, then four orbs with 3 required, so the orb at -500 is never
            // needed.
            OrbMission mission = new OrbMission(m_manager, m_events, new List<Vector3> { Start, o1, o2, o3, At(-500) }, 3);
            m_manager.AddMission(mission);
            List<OrbCollected> collected = Collect<OrbCollected>(m_events);
            Step(Start, 63);

            // Three frames on o3 still count it once.
            Step(o3, 3);
            Step(o1, 1);
            Assert.Equal(2, collected.Count);
            Assert.False(mission.Finished);
            // The third orb finishes the mission without a further OrbCollected, so the count
            // stays at 2.
            Step(o2, 1);
            Assert.True(mission.Finished);
            Assert.Equal(2, collected.Count);
            Assert.Equal(1, GameStatisticsManager.CurrentGameData.OrbMissionCompleted);
        }

        [Fact]
        public void TheAccuracyBonusRunsWhileFastInTheZoneAndEndsOnSlowingOrLeaving()
        {
            Vector3 p1 = At(500), p2 = At(1000);
            // A route along X through Start, p1 and p2; the zone checked below follows the first
            // leg.
            AccuracyMission mission = new AccuracyMission(m_manager, new List<Vector3> { Start, p1, p2 }, m_events);
            m_manager.AddMission(mission);
            List<AccumulatingBonusStart> starts = Collect<AccumulatingBonusStart>(m_events);
            List<AccumulatingBonusEnd> ends = Collect<AccumulatingBonusEnd>(m_events);
            List<AccuracyMissionLeftZone> left = Collect<AccuracyMissionLeftZone>(m_events);
            // 130 frames activate the mission and wait out its countdown; the events from that are
            // cleared so that only the runs below are counted.
            Step(Start, 130);
            starts.Clear();
            ends.Clear();

            // Midway along the first leg, 40 above the line at speed 100: inside the zone and fast
            // enough to start the bonus.
            Step(At(250, 40), 1, 100);
            Assert.NotEmpty(starts);
            Assert.Empty(ends);
            // The same spot at speed 30 is too slow, so the bonus ends.
            Step(At(250, 40), 1, 30);
            Assert.Single(ends);
            // 60 above the line is outside the zone even at speed 100, giving one left-zone event
            // and a second end; the zone edge lies between 40 and 60 off the line.
            Step(At(250, 60), 1, 100);
            Assert.Single(left);
            Assert.Equal(2, ends.Count);
        }

        [Fact]
        public void AMissionFailsOnceWhenItsClockEndsAndIsDropped()
        {
            CheckpointMission mission = Checkpoint(At(500), At(1000));
            List<MissionFailed> failed = Collect<MissionFailed>(m_events);
            // 130 frames activate the mission and finish its countdown, leaving about 5 s on the
            // mission clock.
            Step(Start, 130);
            Assert.InRange(m_state.MissionClock.TotalSeconds, 4.9, 5);

            // 40 ms is under three frames, so the 5 frames below run past the end; Single shows
            // the failure is sent once, not every frame after.
            m_state.MissionClock = TimeSpan.FromMilliseconds(40);
            Step(Start, 5);
            Assert.Single(failed);
            Assert.DoesNotContain(mission, m_manager.Missions);
        }

        /// <summary>
        /// Offsets along X and up along Y from Start; Z stays at Start's.
        /// </summary>
        private static Vector3 At(float x, float y = 0)
        {
            return Start + new Vector3(x, y, 0);
        }

        private CheckpointMission Checkpoint(params Vector3[] gates)
        {
            // The first point is the mission's start point, and the rest are its gates in order.
            List<Vector3> points = new List<Vector3> { Start };
            points.AddRange(gates);
            CheckpointMission mission = new CheckpointMission(m_state, m_manager, points, m_events);
            // Added to the manager so that Step's updates can activate it.
            m_manager.AddMission(mission);
            return mission;
        }

        /// <summary>Frames as the session runs them: events, game state, then missions.</summary>
        private void Step(Vector3 position, int frames, float speed = 0)
        {
            // Set once and held for every frame of the call; the speed is along X only.
            m_body.MoveTo(position, Matrix.Identity);
            m_body.Velocity = new Vector3(speed, 0, 0);
            for (int i = 0; i < frames; i++)
            {
                // Events sent in the previous frame are delivered before state and missions
                // update.
                m_events.Update(Frame.ElapsedGameTime);
                m_state.Update(Frame);
                m_manager.Update(Frame);
            }
            // A final delivery, so events sent during the last frame reach the collected lists
            // before the test asserts.
            m_events.Update(Frame.ElapsedGameTime);
        }

        /// <summary>
        /// Subscribes a list to each delivered T; the subscription lasts for the rest of the test,
        /// so lists are cleared where earlier events must be ignored.
        /// </summary>
        internal static List<T> Collect<T>(EventManager events)
        {
            List<T> received = new List<T>();
            events.Subscribe<T>(received.Add);
            return received;
        }
    }
}
