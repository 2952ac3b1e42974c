/*
 * Exercises the helper library and the mission factory directly, with no game running. It covers
 * event queuing and immediate delivery, A* routes on a small graph, and the repeating timer. It
 * also covers the vector helpers and the missions built from the shipped path and orb data,
 * including a walk that reaches a dead end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using CyreDex.AI.AStar;
using CyreDex.AI.AStar.Interfaces;
using CyreDex.AI.Pathfinding;
using CyreDex.Events;
using CyreDex.Helper;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using RescueChopper.Editor;
using RescueChopper.Missions;
using Xunit;

namespace RescueChopper.Tests
{
    /// <summary>
    /// The helper library's rules the game rests on (events, paths, timers, maths) and the mission
    /// factory on the shipped level data.
    /// </summary>
    public class LibraryRuleTests
    {
        /// <summary>
        /// A 100 ms step, so a 300 ms interval spans three updates.
        /// </summary>
        private static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));

        [Fact]
        public void SentEventsWaitForUpdateInOrderWhileImmediateOnesArriveAtOnce()
        {
            EventManager events = new EventManager();
            List<string> log = new List<string>();
            events.Subscribe<string>(s => log.Add(s));
            // This handler sends another event while the queue is being delivered; that event is
            // expected to wait for the following Update.
            events.Subscribe<int>(i => { log.Add("int " + i); events.Send("sent by a handler"); });

            events.Send("first");
            events.Send(2);
            // Only the immediate event has arrived; the two sent ones are still queued and come
            // out in send order, across event types.
            events.SendImmediate("now");
            Assert.Equal(new[] { "now" }, log);

            events.Update(TimeSpan.Zero);
            Assert.Equal(new[] { "now", "first", "int 2" }, log);
            events.Update(TimeSpan.Zero);
            Assert.Equal("sent by a handler", log.Last());

            // After unsubscribing everything, nothing more is logged, so the count stays at the
            // four earlier entries.
            events.UnsubscribeFromAllEvents();
            events.SendImmediate("dropped");
            Assert.Equal(4, log.Count);
        }

        [Fact]
        public void AStarFindsTheShortestRouteAndNothingWhenCutOff()
        {
            NavigationGraph graph = new NavigationGraph();
            NavigationNode a = Node(graph, 0, 0), b = Node(graph, 100, 0), c = Node(graph, 200, 0);
            NavigationNode detour = Node(graph, 100, 500), island = Node(graph, 900, 900);
            // The straight route a-b-c is 200 long. Through the detour, each leg is about 510, so
            // that route is about 1020 and the straight one wins.
            graph.ConnectNodes(a, b);
            graph.ConnectNodes(b, c);
            graph.ConnectNodes(a, detour);
            graph.ConnectNodes(detour, c);
            AStar astar = new AStar(graph);

            Assert.Equal(new INavigationNode[] { a, b, c }, astar.FindPath(a, c));
            // Connections work both ways, and the reverse search returns the same nodes reversed.
            Assert.Equal(new INavigationNode[] { c, b, a }, astar.FindPath(c, a));
            // The island has no edges, so the result is an empty list rather than null.
            Assert.Empty(astar.FindPath(a, island));
        }

        [Fact]
        public void ATimerFiresAtOnceThenEveryIntervalUnlessResetOrDisabled()
        {
            int ticks = 0;
            // The timer fires on the first update, then again on the third. After Reset, it waits
            // three whole frames (300 ms) before the next call.
            XNATimer timer = new XNATimer(300, () => ticks++);
            timer.Update(Frame);
            Assert.Equal(1, ticks);
            Run(timer, 1);
            Assert.Equal(1, ticks);
            Run(timer, 1);
            Assert.Equal(2, ticks);

            Run(timer, 2);
            timer.Reset();
            Run(timer, 2);
            Assert.Equal(2, ticks);
            Run(timer, 1);
            Assert.Equal(3, ticks);

            // While disabled, ten frames pass with no call. Re-enabled with a 100 ms interval,
            // each 100 ms frame fires, adding two.
            timer.Enabled = false;
            Run(timer, 10);
            Assert.Equal(3, ticks);
            timer.Enabled = true;
            timer.Interval = 100;
            Run(timer, 2);
            Assert.Equal(5, ticks);
        }

        [Fact]
        public void TheMathHelpersMeasureDistancesAnglesAndDeflections()
        {
            // The 3-4-5 triangle puts the points exactly 5 apart: a tolerance equal to the
            // distance counts as a match, and 4.9 is too tight.
            Assert.True(NickMathHelper.AlmostEquals(Vector3.Zero, new Vector3(3, 4, 0), 5));
            Assert.False(NickMathHelper.AlmostEquals(Vector3.Zero, new Vector3(3, 4, 0), 4.9f));
            // 0.95 is 0.05 from 1, within 0.08; 0.9 is 0.1 away and is not.
            Assert.True(0.95f.AlmostEquals(1f, 0.08f));
            Assert.False(0.9f.AlmostEquals(1f, 0.08f));

            Assert.Equal(MathHelper.PiOver2, NickMathHelper.GetAngleBetweenVectors(Vector3.Right, Vector3.Up), 4);
            Assert.Equal(MathHelper.Pi, NickMathHelper.GetAngleBetweenVectors(Vector3.Right, Vector3.Left), 4);

            // Reflecting (10, -5, 0) off an upward normal gives (10, 5, 0); scaled by 0.5, that is
            // (5, 2.5, 0).
            Assert.Equal(new Vector3(5, 2.5f, 0), NickMathHelper.CalculateDeflectionEx(new Vector3(10, -5, 0), 0.5f, Vector3.Up));

            Vector3 from = Vector3.Zero, to = new Vector3(100, 0, 0);
            Assert.Equal(30f, NickMathHelper.DistanceToLine(new Vector3(50, 30, 0), from, to), 4);
            // (130, 40, 0) lies past the end at (100, 0, 0). The expected 50 is its distance to
            // that end, the root of 30² + 40², not the 40 to the infinite line, so the distance is
            // measured to the segment.
            Assert.Equal(50f, NickMathHelper.DistanceToLine(new Vector3(130, 40, 0), from, to), 4);
        }

        [Fact]
        public void TheFactoryBuildsLongSpreadOutRoutesAndOrbSetsFromTheLevelData()
        {
            PathLoader loader = new PathLoader();
            loader.LoadPathData();
            loader.LoadOrbData();
            LevelData.LevelData level = new LevelData.LevelData(loader.PathPoints, loader.EdgeList, loader.OrbPoints);
            EventManager events = new EventManager();
            GameState state = new GameState(events);
            MissionManager manager = new MissionManager(new Body(), events, state);

            // The kind comes from the number of missions built so far, so a failed attempt retries
            // the same kind; 200 attempts bound the loop if the factory keeps failing.
            for (int i = 0; i < 200 && manager.Missions.Count < 9; i++)
            {
                int kind = manager.Missions.Count % 3;
                if (kind == 0)
                    MissionFactory.CreateCheckPointMission(state, level, manager, null, events);
                else if (kind == 1)
                    MissionFactory.CreateRaceMission(level, manager, null, events);
                else
                    MissionFactory.CreateOrbMission(state, level, manager, null, events);
            }

            Assert.Equal(9, manager.Missions.Count);
            foreach (CheckpointMission checkpoint in manager.Missions.OfType<CheckpointMission>())
                Assert.True(checkpoint.RemainingWayPoints.Count >= 11);
            foreach (AccuracyMission race in manager.Missions.OfType<AccuracyMission>())
                Assert.True(race.RacePoints.Count >= 12);
            foreach (OrbMission orbs in manager.Missions.OfType<OrbMission>())
            {
                // Each orb mission needs 39 to 99 distinct orbs, of which (count + 1) / 10 must be
                // collected: 39 orbs need 4, and 99 need 10.
                Assert.InRange(orbs.m_collectionPoints.Count, 39, 99);
                Assert.Equal(orbs.m_collectionPoints.Count, orbs.m_collectionPoints.Distinct().Count());
                Assert.Equal((orbs.m_collectionPoints.Count + 1) / 10, orbs.m_numberRequiredToCollect);
            }
            // No two missions may start within 400 units of each other.
            List<Vector3> starts = manager.Missions.Select(m => m.StartPoint).ToList();
            for (int i = 0; i < starts.Count; i++)
                for (int j = i + 1; j < starts.Count; j++)
                    Assert.True(Vector3.Distance(starts[i], starts[j]) >= 400);
        }

        [Fact]
        public void ARandomWalkStopsAtADeadEnd()
        {
            // Two points joined by a single edge leave the walk nowhere to go after the second
            // point.
            List<Vector3> points = new List<Vector3> { new Vector3(2000, 0, 0), new Vector3(2100, 0, 0) };
            List<Edge> edges = new List<Edge> { new Edge { Start = points[0], End = points[1] } };
            LevelData.LevelData level = new LevelData.LevelData(points, edges, new List<Vector3>());
            EventManager events = new EventManager();
            MissionManager manager = new MissionManager(new Body(), events, new GameState(events));

            // Runs on a task with a five-second limit, so an endless walk fails the test instead
            // of hanging it.
            Task<List<Vector3>> walk = Task.Run(() => MissionFactory.GeneratePath(level, manager));
            Assert.True(walk.Wait(5000), "the walk did not end");
            Assert.Equal(2, walk.Result.Count);
        }

        private static NavigationNode Node(NavigationGraph graph, float x, float z)
        {
            NavigationNode node = new NavigationNode(new Vector3(x, 0, z));
            graph.AddNode(node);
            return node;
        }

        private static void Run(XNATimer timer, int frames)
        {
            for (int i = 0; i < frames; i++)
                timer.Update(Frame);
        }
    }
}
