/*
 * Runs a waypoint race: after Mission's start countdown, the chopper must pass within 50 units of
 * each remaining waypoint in order. Each waypoint except the last sends a checkpoint event and is
 * dropped from the front of the list. Reaching the last one records the completion, sends success
 * and MissionEnded, and hands the mission back to the manager.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CyreDex.Events;
using JigLibX.Physics;
using CyreDex.Helper;
using RescueChopper.GameStateAndEvents;

namespace RescueChopper.Missions
{
    public class CheckpointMission : Mission
    {
        public const float WayPointCollectionDistance = 50f;
        private GameState m_gameState;
        /// <summary>
        /// Holds the same list object passed to the constructor, so removing waypoints here also
        /// changes the caller's list.
        /// </summary>
        public List<Vector3> RemainingWayPoints;
        public Vector3 ToNextWaypoint { get; private set; }

        /// <summary>
        /// racePoints needs at least two points: the first becomes the start point and is removed,
        /// and the last remaining one becomes EndPoint.
        /// </summary>
        public CheckpointMission(GameState gameState, MissionManager missionManager, List<Vector3> racePoints,
                                 EventManager eventManager)
            : base(missionManager, eventManager)
        {
            RemainingWayPoints = racePoints;
            m_eventManager = eventManager;
            StartPoint = racePoints[0];
            racePoints.RemoveAt(0);
            m_gameState = gameState;
            MissionType = MissionType.Checkpoint;
            EndPoint = racePoints[racePoints.Count - 1];
        }

        public override void UpdateMission(GameTime gameTime, Body chopperBody)
        {
            base.UpdateMission(gameTime, chopperBody);
            // Refreshed before the countdown check, so the next target is available during the
            // countdown too.
            if (RemainingWayPoints.Count > 0)
            {
                ToNextWaypoint = RemainingWayPoints[0];
            }

            if (!StartDelayFinished)
            {
                return;
            }
            
            // Only the front waypoint is tested, so waypoints have to be passed in list order.
            if (NickMathHelper.AlmostEquals(chopperBody.Position, RemainingWayPoints[0], WayPointCollectionDistance))
            {
                if (RemainingWayPoints.Count > 1)
                {
                    m_eventManager.Send<CheckPointMissionCheckPointReached>(new CheckPointMissionCheckPointReached
                                                                                {
                                                                                    Position = RemainingWayPoints[0], TimeToAdd = 5
                                                                                });
                    RemainingWayPoints.RemoveAt(0);
                 
                }
                else
                {
                    GameStatisticsManager.CurrentGameData.CheckPointMissionsCompleted++;
                    m_eventManager.Send<CheckPointMissionSuccessful>(new CheckPointMissionSuccessful
                                                                         {
                                                                             Position = RemainingWayPoints[0]
                                                                         });
                    Finished = true;
                    RemainingWayPoints.RemoveAt(0);
                    m_eventManager.Send<MissionEnded>(new MissionEnded());
                    // Clears the manager's active mission, so this mission, now holding an empty
                    // list, is no longer updated.
                    m_missionManager.MissionComplete(this);
                }
            }
        }

        /// <summary>
        /// With 5 waypoints left, the mission clock gets (int)(5*2.5) = 12 and the main clock gets
        /// 10.
        /// </summary>
        public override void SetAsActive()
        {
            m_eventManager.Send<MissionStarted>(new MissionStarted
                                                    {
                                                        MissionType = MissionType.Checkpoint,
                                                        MissionClockTime = (int) (RemainingWayPoints.Count*2.5f),
                                                        TimeToAddToMainClock = RemainingWayPoints.Count*2
                                                    });
            base.SetAsActive();
        }
    }
}
