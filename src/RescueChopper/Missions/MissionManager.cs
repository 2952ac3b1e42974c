/*
 * Keeps the list of missions, decides which one the chopper starts, and updates only that one. A
 * mission activates once the chopper has hovered within 150 units of its start point, below speed
 * 40, for over a second. While a mission is active, no other mission is checked. Completed and
 * failed missions are queued and dropped from the list at the start of the next Update; the
 * failure handler also records statistics by mission type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CyreDex.Events;
using JigLibX.Physics;
using CyreDex.Helper;
using RescueChopper.GameStateAndEvents;

namespace RescueChopper.Missions
{
    public class MissionManager
    {
        public const float MissionVisibilityRange = 10000;
        public const float MissionActivationRange = 150;
        public const int MissionTimeHoverRequirement = 1000; //in milliseconds
        public List<Mission> Missions { get; set; }
        public Mission ActiveMission { get; private set; }
        private Body m_chopperBody;
        private List<Mission> m_missionsToRemove;
        private EventManager m_eventManager;
        private GameState m_gameState;

        public MissionManager(Body chopperBody, EventManager eventManager, GameState gameState)
        {
            m_chopperBody = chopperBody;
            m_eventManager = eventManager;
            Missions = new List<Mission>();
            m_missionsToRemove = new List<Mission>();
            m_gameState = gameState;

            // On failure, the active mission is queued for removal and cleared, so Update goes
            // back to scanning the remaining missions. Accuracy missions also get their in-zone
            // bonus ended.
            m_eventManager.Subscribe<MissionFailed>((c) =>
            {
                if (ActiveMission is CheckpointMission)
                {
                    GameStatisticsManager.CurrentGameData.CheckPointMissionsFailed++;
                }
                if (ActiveMission is AccuracyMission)
                {
                    GameStatisticsManager.CurrentGameData.AccuracyMissionsFailed++;
                    m_eventManager.Send<AccumulatingBonusEnd>(new AccumulatingBonusEnd()
                    {
                        BonusType = Bonus.BonusType.RaceMissionInZone
                    });
                }
                if (ActiveMission is OrbMission)
                {
                    GameStatisticsManager.CurrentGameData.OrbMissionFailed++;
                }


                m_missionsToRemove.Add(ActiveMission);
                ActiveMission = null;
            });
        }

        public void AddMission(Mission mission)
        {
            Missions.Add(mission);
        }

       /// <summary>
       /// Returns an empty list while a mission runs; otherwise returns every mission whose start
       /// point is within 10000 units of the chopper.
       /// </summary>
       public List<Mission> ReturnListOfPotentialMissions()
       {
           if(ActiveMission != null)
           {
               return new List<Mission>();
           }

           return Missions.FindAll(x => NickMathHelper.AlmostEquals(x.StartPoint,m_chopperBody.Position, MissionVisibilityRange));
       }


        public void Update(GameTime gameTime)
        {
            // Queued removals are applied here, at the start of the next Update, rather than
            // inside the handlers that queue them.
            foreach (var mission in m_missionsToRemove)
            {
                Missions.Remove(mission);
            }

            m_missionsToRemove.Clear();

            if (ActiveMission != null)
            {
                ActiveMission.UpdateMission(gameTime, m_chopperBody);
                return;
            }

            foreach (var mission in Missions)
            {
                if (NickMathHelper.AlmostEquals(m_chopperBody.Position, mission.StartPoint, MissionActivationRange))
                {
                    mission.ChopperInStartZone = true;
                    // Moving at speed 40 or more inside the zone pauses the hover count without
                    // resetting it; leaving the zone resets it. At about 16 ms per frame, the
                    // one-second requirement takes about 63 frames.
                    if (m_chopperBody.Velocity.Length() < 40)
                    {
                        mission.MissionStartAccumulator += new TimeSpan(0, 0, 0, 0, gameTime.ElapsedGameTime.Milliseconds);
                        if (mission.MissionStartAccumulator.TotalMilliseconds > MissionTimeHoverRequirement)
                        {
                            SetActiveMission(mission);
                            // Returns at once, so at most one mission activates per Update.
                            return;
                        }
                    }
                }
                else
                {
                    mission.ChopperInStartZone = false;
                    mission.MissionStartAccumulator = TimeSpan.Zero;
                }   
            }
        }

        private void SetActiveMission(Mission mission)
        {
            m_gameState.FirstMissionActivated = true;
            ActiveMission = mission;
            ActiveMission.SetAsActive();
        }

        public void MissionComplete(Mission mission)
        {
            ActiveMission = null;
            m_missionsToRemove.Add(mission);
        }
    }
}
