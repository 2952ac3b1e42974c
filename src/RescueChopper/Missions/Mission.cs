/*
 * Base for missions: handles the one-second start delay and the countdown beeps, then leaves the
 * mission-specific checks to subclasses. SetAsActive stops the game timer and marks the mission
 * active. UpdateMission counts the delay down on each call and starts the game timer again once it
 * expires.
 */
using System;
using Microsoft.Xna.Framework;
using CyreDex;
using CyreDex.Events;
using JigLibX.Physics;
using CyreDex.Helper;

namespace RescueChopper.Missions
{

    public abstract class Mission
    {
        public const int ReadyGoTimeSpan = 1;
        public MissionType MissionType { get; protected set; }
        public bool Active { get; private set; }
        public Vector3 StartPoint;
        public Vector3 EndPoint;
        public TimeSpan StartDelay { get; protected set; }
        public TimeSpan MissionStartAccumulator { get; set; }
        public bool Finished { get; set; }
        protected MissionManager m_missionManager;
        /// <summary>
        /// Becomes true once StartDelay drops below zero; subclasses can test it to ignore the
        /// chopper during the countdown.
        /// </summary>
        public bool StartDelayFinished;
        protected EventManager m_eventManager;
        private XNATimer m_beepTimer;
        public bool ChopperInStartZone;

        public Mission(MissionManager missionManager, EventManager eventManager)
        {
            
            m_missionManager = missionManager;
            m_eventManager = eventManager;
            StartDelay = new TimeSpan(0, 0, ReadyGoTimeSpan);

            // beepCount is captured by the timer delegate, so each mission has its own counter.
            // The first callback sends a tick; the second sends the finish signal and disables the
            // timer.
            int beepCount = 0;
            m_beepTimer = new XNATimer(ReadyGoTimeSpan * 1000, delegate
                                                                   {
                                                                       if (beepCount == 0)
                                                                       {
                                                                           m_eventManager.Send<CountdownTick>(new CountdownTick());
                                                                       }
                                                                       else if (beepCount == 1)
                                                                       {
                                                                           m_eventManager.Send<CountdownFinish>(new CountdownFinish());
                                                                           m_beepTimer.Enabled = false;
                                                                       }

                                                                       beepCount++;
                                                                   });
        }

        public virtual void UpdateMission(GameTime gameTime, Body chopperBody)
        {
            // Once the delay is over nothing more happens here, so the beep timer is no longer
            // updated either.
            if (StartDelayFinished)
            {
                return;
            }

            m_beepTimer.Update(gameTime);

            StartDelay -= new TimeSpan(0, 0, 0, 0, gameTime.ElapsedGameTime.Milliseconds);
            // The test is strictly below zero, so a delay that lands exactly on zero waits one
            // more call.
            if (StartDelay < TimeSpan.Zero)
            {
                StartDelayFinished = true;
                m_eventManager.Send<StartGameTimer>(new StartGameTimer());
            }
        }

        /// <summary>
        /// Subclasses send MissionStarted before calling this.
        /// </summary>
        public virtual void SetAsActive()
        {
            m_eventManager.Send<StopGameTimer>(new StopGameTimer());
            Active = true;
        }
    }
}
