/*
 * Runs a race mission along a list of points. After the start delay, each update checks whether
 * the chopper is within 50 units of any segment between consecutive points, turns that zone state
 * and the chopper's speed into combo and bonus events, and finishes when the chopper is near the
 * last point. A repeating timer sends combo increments while the chopper is in the zone and
 * decrements when it is out. The first point is the start and the last is the end, so the list
 * needs at least one point.
 */
using System.Collections.Generic;
using JigLibX.Physics;
using Microsoft.Xna.Framework;
using CyreDex.Events;
using CyreDex.Helper;
using RescueChopper.GameStateAndEvents;

namespace RescueChopper.Missions
{
    public class AccuracyMission : Mission
    {
        public List<Vector3> RacePoints;
        public bool InZone = false;

        /// <summary>
        /// Holds the zone state from the previous update; comparing it with InZone detects entering
        /// and leaving the zone.
        /// </summary>
        bool inZoneLastTurn = false;

        XNATimer comboTimer;

        public AccuracyMission(MissionManager missionManager, List<Vector3> racePoints, EventManager eventManager)
            : base(missionManager, eventManager)
        {
            RacePoints = racePoints;
            m_eventManager = eventManager;

            StartPoint = racePoints[0];

            // The callback reads InZone when it fires, so it uses the latest update's state rather
            // than the state when the timer was set.
            comboTimer = new XNATimer(3000,()=> 
            {
                if (InZone)
                    m_eventManager.Send<IncrementCombo>(new IncrementCombo());
                else
                m_eventManager.Send<DecrementCombo>(new DecrementCombo());
            });

            MissionType = MissionType.Race;
            
            //just take the last item....
            EndPoint = racePoints[racePoints.Count - 1];
        }
        bool tooSlow = false;
        float permittedDistanceFromRaceLine = 50;
        public override void UpdateMission(GameTime gameTime, Body chopperBody)
        {
            base.UpdateMission(gameTime, chopperBody);

            float chopperSpeed = chopperBody.Velocity.Length();

            if (!StartDelayFinished)
            {
                return;
            }

            if(comboTimer.Enabled)
                comboTimer.Update(gameTime);

            //Keep this very loose for now and just check pos against each Race Point.
            for (int i = 0; i < RacePoints.Count; i++)
            {
                // Segment i runs from point i to point i+1, so n points give n-1 segments. The
                // first segment within 50 units sets InZone and ends the search, and a run with no
                // match leaves it false. With a single point no segment is checked, and InZone
                // keeps its earlier value.
                if (i < RacePoints.Count - 1) // cant do it at the last item.
                {
                    float lineDistance = NickMathHelper.DistanceToLine(chopperBody.Position, RacePoints[i], RacePoints[i + 1]);

                    if (lineDistance > permittedDistanceFromRaceLine)
                    {
                        InZone = false;

                        
                    }
                    else
                    {
                        InZone = true;
                        break;
                    }
                }
            }

            float desiredChopperSpeed = 70f;

            // Entering the zone above speed 70 resets the combo interval to 3000 ms. Leaving the
            // zone sets it to 1000 ms but does not change Enabled, so decrements come every second
            // while the chopper is outside.
            if(!inZoneLastTurn &&   InZone && chopperSpeed > desiredChopperSpeed)
            {
                comboTimer.Interval = 3000;
                m_eventManager.Send<AccumulatingBonusStart>(new AccumulatingBonusStart { BonusType = Bonus.BonusType.RaceMissionInZone });
            }

            if(inZoneLastTurn && !InZone)
            {
                comboTimer.Interval = 1000;
                m_eventManager.Send<AccuracyMissionLeftZone>(new AccuracyMissionLeftZone());
                m_eventManager.Send<AccumulatingBonusEnd>(new AccumulatingBonusEnd { BonusType = Bonus.BonusType.RaceMissionInZone });
            }

            // These two checks run on every update, so while the chopper is in the zone a bonus
            // start or end event is sent each frame depending on speed, and the timer stops
            // whenever speed drops below 70.
            if (chopperSpeed < desiredChopperSpeed && InZone)
            {
                comboTimer.Enabled = false;
                m_eventManager.Send<AccumulatingBonusEnd>(new AccumulatingBonusEnd { BonusType = Bonus.BonusType.RaceMissionInZone });
            }

            if (chopperSpeed >= desiredChopperSpeed && InZone)
            {
                comboTimer.Enabled = true;
                m_eventManager.Send<AccumulatingBonusStart>(new AccumulatingBonusStart { BonusType = Bonus.BonusType.RaceMissionInZone });
            }

            inZoneLastTurn = InZone;

            //lets say they have to go to the last race point to complete...
            if (NickMathHelper.AlmostEquals(chopperBody.Position, RacePoints[RacePoints.Count - 1], permittedDistanceFromRaceLine * 2))
            {
                // The mission completes when the chopper is near the last point, checked with a
                // tolerance of 100, which is twice the zone distance.
                m_eventManager.Send<RaceMissionSuccessful>(new RaceMissionSuccessful { Position = RacePoints[RacePoints.Count - 1] });

                Finished = true;

                GameStatisticsManager.CurrentGameData.AccuracyMissionsCompleted++;

                // The in-zone bonus is closed before MissionEnded, so it does not stay open after
                // the mission finishes.
                if(InZone)
                {
                    m_eventManager.Send<AccumulatingBonusEnd>(new AccumulatingBonusEnd { BonusType = Bonus.BonusType.RaceMissionInZone });
                }

                m_eventManager.Send<MissionEnded>(new MissionEnded());

                m_missionManager.MissionComplete(this);
            }
        }

        /// <summary>
        /// For example, 5 race points give 10 seconds, both as the mission clock and as time added
        /// to the main clock.
        /// </summary>
        public override void SetAsActive()
        {
            //Add 2 seconds for each race point. Race Mission is all about speed.

            m_eventManager.Send<MissionStarted>(new MissionStarted { MissionType = MissionType.Race, MissionClockTime = (int)(RacePoints.Count * 2f), TimeToAddToMainClock = RacePoints.Count * 2 });

            base.SetAsActive();
        }
    }
}
