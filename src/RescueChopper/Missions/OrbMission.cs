/*
 * Collection mission: the chopper must come within 50 units of a given number of orb points, in
 * any order. Points collected during a scan are removed after it. The collection that brings the
 * required count to zero completes the mission instead of announcing an orb.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using CyreDex.Events;
using JigLibX.Physics;
using CyreDex.Helper;
using RescueChopper.GameStateAndEvents;

namespace RescueChopper.Missions
{
    public class OrbMission : Mission
    {
        private float m_collectionDistance = 50;
        public List<Vector3> m_collectionPoints;
        public int m_numberRequiredToCollect;
        private List<Vector3> m_positionsCollected;


        /// <summary>
        /// The first point is the start point and is removed from points; the rest, kept as the
        /// same list, are the orbs.
        /// </summary>
        public OrbMission(MissionManager missionManager, EventManager eventManager, List<Vector3> points,
                          int requiredPoints) : base(missionManager, eventManager)
        {
            m_numberRequiredToCollect = requiredPoints;
            MissionType = MissionType.Orb;
            m_positionsCollected = new List<Vector3>();
            StartPoint = points[0];
            points.RemoveAt(0);
            m_collectionPoints = points;
        }

        public override void UpdateMission(GameTime gameTime, Body chopperBody)
        {
            base.UpdateMission(gameTime, chopperBody);
            if(Finished)
            {
                return;
            }
            // Collected points are only recorded during the loop and removed afterwards, because
            // changing a List while enumerating it throws.
            foreach (var collectionPoint in m_collectionPoints)
            {
                if (NickMathHelper.AlmostEquals(chopperBody.Position, collectionPoint, m_collectionDistance))
                {
                    m_numberRequiredToCollect--;
                    // With 3 required, the first two orbs each send OrbCollected, and the third
                    // sends success without an OrbCollected.
                    if (m_numberRequiredToCollect == 0)
                    {
                        GameStatisticsManager.CurrentGameData.OrbMissionCompleted++;
                        m_eventManager.Send<OrbMissionSuccessful>(new OrbMissionSuccessful());
                        Finished = true;
                        m_eventManager.Send<MissionEnded>(new MissionEnded());
                        m_missionManager.MissionComplete(this);
                        return;
                    }
                    m_positionsCollected.Add(collectionPoint);
                    m_eventManager.Send<OrbCollected>(new OrbCollected() { Position = collectionPoint });

                }
            }

            foreach (var collectedPosition in m_positionsCollected)
            {
                m_collectionPoints.Remove(collectedPosition);
            }

            m_positionsCollected.Clear();

        }

        /// <summary>
        /// For example, 3 required orbs give a mission clock of 18 and add 12 to the main clock.
        /// </summary>
        public override void SetAsActive()
        {
            m_eventManager.Send<MissionStarted>(new MissionStarted
                                                    {
                                                        MissionType = MissionType.Orb,
                                                        MissionClockTime = (m_numberRequiredToCollect*6),
                                                        TimeToAddToMainClock = m_numberRequiredToCollect*4
                                                    });
            base.SetAsActive();
        }
    }
}
