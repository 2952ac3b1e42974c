/*
 * Holds the running state of a play session, namely ammo, boost, score, combo and two countdown
 * clocks, and keeps it current in two ways. Event subscriptions made in the constructor change
 * fields whenever other code sends events, and Update, called once per frame, moves pending score
 * into Score, refills boost and counts the clocks down. When the main clock goes negative, Update
 * writes the final score and time to the statistics manager and sends GameOverEvent and NewScore.
 * InjectBonusHelper must be called before that point, and SetGameMode sets the starting time for
 * the timed modes.
 */
using System;
using Microsoft.Xna.Framework;
using CyreDex.Events;
using CyreDex.Helper;
using RescueChopper.Missions;
using RescueChopper.Rendering;

namespace RescueChopper
{
    public class GameState
    {
        #region Constants

        /// <summary>
        /// MaxCombo is an instance field, not a const; IncrementCombo caps CurrentCombo at its
        /// value.
        /// </summary>
        public int MaxCombo = 10;
        public const int MaxMachineGunAmmo = 3000;
        public const int MaxMultiplier = 10;
        public const int MaxRocketAmmo = 100;
        public const int MaxFuel = 2000;
        public const int MaxBombAmmo = 50;
        public const int MaxChopperBoostLevel = 500;
        /// <summary>
        /// Pending score moves into Score at most this many points per Update, so large awards
        /// count up over several frames.
        /// </summary>
        private int scoreIncrementAmount = 200;
        private int ComboDecrementTime = 5000;

        /// <summary>
        /// Score awarded through IncrementScoreEvent but not yet added to Score; the game-over
        /// total includes it.
        /// </summary>
        private int scoreToAdd;

        #endregion

        #region Fields

        private readonly EventManager m_eventManager;

        private bool m_pauseGameTimer;
        private XNATimer m_comboTimer;

        /// <summary>
        /// Score counted since boost was last refilled; Update compares it with BoostIncrementSize.
        /// </summary>
        private int BoostIncrement = 0;
        private int BoostIncrementSize = 100;
        private BonusHelper m_bonusHelper;

        /// <summary>
        /// Sum of all the time the main clock has been given, which is the initial 90 seconds plus
        /// every Arcade mission bonus; it is reported as TimeSurvivedInArcadeMode and does not
        /// include the three- or ten-minute values from SetGameMode.
        /// </summary>
        private TimeSpan totalTimeInGame;

        public bool FirstMissionActivated = false;
        private MissionType currentMissionType;

        #endregion

        public GameMode Mode { get; private set; }        
        public int ChopperBoostLevel { get; set; }
        
        public int PlayerGunAmmo { get; private set; }

        public int PlayerRocketAmmo { get; private set; }

        public int PlayerBombAmmo { get; private set; }

        public int EnemyKills { get; set; }

        public int Score { get; set; }

        public TimeSpan TimeLeft { get; set; }

        public TimeSpan MissionClock { get; set; }

        public bool InMission { get; set; }
        
        public int CurrentCombo { get; set; }

        public bool Paused { get; set; }
        
        public GameState(EventManager eventManager)
        {
            CurrentCombo = 0;

            // The timer callback lowers the combo by one, except during a Race mission, where the
            // combo is held; IncrementCombo resets this timer.
            m_comboTimer = new XNATimer(ComboDecrementTime, () =>
                                                                {
                                                                    if(InMission && currentMissionType == MissionType.Race)
                                                                    {
                                                                         return;
                                                                    }
                                                                    DecrementCombo();
                                                                });

            // 90 seconds, from the (days, hours, minutes, seconds, milliseconds) constructor.
            TimeLeft = new TimeSpan(0, 0, 0, 90, 0);
            totalTimeInGame = TimeLeft;

            m_eventManager = eventManager;

            // ResetGameState restores only ammo, kills, score and boost; TimeLeft, the combo and
            // the pending score keep their values.
            ResetGameState();

            m_eventManager.Subscribe<IncrementScoreEvent>((c) => { scoreToAdd += c.ScoreToAdd; });
            m_eventManager.Subscribe<CheckPointMissionCheckPointReached>((c) => IncrementCombo());
            m_eventManager.Subscribe<OrbCollected>((c) => IncrementCombo());

            m_eventManager.Subscribe<MissionStarted>((c) =>
                                                         {
                                                             InMission = true;
                                                             currentMissionType = c.MissionType;
                                                             // MissionClockTime is in seconds; a positive value
                                                             // starts the mission countdown that Update checks.
                                                             MissionClock = new TimeSpan(0, 0, c.MissionClockTime);

                                                             // Only Arcade mode extends the main clock when a
                                                             // mission starts; the timed modes keep their fixed
                                                             // length.
                                                             if (Mode == GameMode.Arcade)
                                                             {
                                                                 TimeLeft += new TimeSpan(0, 0, c.TimeToAddToMainClock);
                                                                 totalTimeInGame += new TimeSpan(0, 0, c.TimeToAddToMainClock);
                                                             }
                                                         });

            m_eventManager.Subscribe<MissionEnded>((c) =>
                                                       {
                                                           InMission = false;
                                                       });

            m_eventManager.Subscribe<StopGameTimer>((c) => { m_pauseGameTimer = true; });
            m_eventManager.Subscribe<StartGameTimer>((c) => { m_pauseGameTimer = false; });

            m_eventManager.Subscribe<PauseEvent>((c) => { Paused = true; });
            m_eventManager.Subscribe<UnPauseEvent>((c) => { Paused = false; });
            m_eventManager.Subscribe<UnPauseForQuitEvent>((c) => { Paused = false; });

            m_eventManager.Subscribe<IncrementCombo>((c) => IncrementCombo());
            m_eventManager.Subscribe<DecrementCombo>((c) => DecrementCombo());

            // Mission failure clears the combo directly, without sending ComboDecrement.
            m_eventManager.Subscribe<MissionFailed>((c) => CurrentCombo = 0);
        }

        private void ZeroCombo()
        {
            CurrentCombo = 1;
            m_eventManager.Send(new ComboDecrement());
        }
        private void DecrementCombo()
        {
            // The combo floors at zero, and decrementing at zero sends no event.
            if(CurrentCombo > 0) 
            {
                CurrentCombo--;
                m_eventManager.Send(new ComboDecrement());
            }
        }

        public void InjectBonusHelper(BonusHelper bonusHelper)
        {
            m_bonusHelper = bonusHelper;
        }

        private void IncrementCombo()
        {
            // At MaxCombo the value stays put, but the timer is still reset and ComboIncrement is
            // still sent.
            if (CurrentCombo < MaxCombo)
            {
                CurrentCombo += 1;
            } 
            m_comboTimer.Reset();
            m_eventManager.Send(new ComboIncrement());
        }

        public enum DayNightState
        {
            Day,
            Night
        }

        public DayNightState DayNightStatus { get; set; }

        public void ResetGameState()
        {
            PlayerGunAmmo = MaxMachineGunAmmo;
            PlayerRocketAmmo = MaxRocketAmmo;
            PlayerBombAmmo = MaxBombAmmo;
            EnemyKills = 0;
            Score = 0;
            ChopperBoostLevel = MaxChopperBoostLevel;
        }

        public void Update(GameTime gameTime)
        {
            // The combo timer advances even while StopGameTimer has frozen the clocks.
            m_comboTimer.Update(gameTime);

            if (!m_pauseGameTimer)
            {
                // The main clock counts only once FirstMissionActivated is set; before that,
                // TimeLeft stays fixed.
                if (FirstMissionActivated)
                {
                    // ElapsedGameTime.Milliseconds is the millisecond component (0–999) of the
                    // frame time; at 60 fps about 16 ms is subtracted each frame.
                    TimeLeft -= new TimeSpan(0, 0, 0, 0, gameTime.ElapsedGameTime.Milliseconds);
                }
                if(MissionClock > TimeSpan.Zero)
                {
                    MissionClock -= new TimeSpan(0, 0, 0, 0, gameTime.ElapsedGameTime.Milliseconds);
                    // MissionFailed is sent only if the clock ran out while a mission was active,
                    // and the outer check stops further counting once MissionClock reaches zero;
                    // the MissionFailed handler in this class also zeroes the combo.
                    if(MissionClock <= TimeSpan.Zero && InMission)
                    {
                        m_eventManager.Send(new MissionFailed());
                        InMission = false;
                    }
                }
            }

            // No separate game-over flag exists, so this block runs on every Update in which
            // TimeLeft is negative; it dereferences m_bonusHelper, so InjectBonusHelper must have
            // been called first.
            if (TimeLeft < TimeSpan.Zero)
            {
                // The final score is Score plus the pending scoreToAdd plus outstanding bonuses,
                // and the same sum goes into the NewScore event.
                GameStateAndEvents.GameStatisticsManager.CurrentGameData.Score = (Score + scoreToAdd) + m_bonusHelper.CalculateOutstandingBonusesForGameEnd();
                GameStateAndEvents.GameStatisticsManager.CurrentGameData.TimeSurvivedInArcadeMode = totalTimeInGame;
                m_eventManager.Send(new GameOverEvent());
                m_eventManager.Send(new NewScore() { HighScore = (Score + scoreToAdd) + m_bonusHelper.CalculateOutstandingBonusesForGameEnd(), GameMode = Mode });

            } 

            // Example: a scoreToAdd of 450 reaches Score as 200, 200 and then 50 over three
            // Updates, while exactly 200 takes the else branch in one step; each step also counts
            // toward BoostIncrement.
            if (scoreToAdd > scoreIncrementAmount)
            {
                scoreToAdd -= scoreIncrementAmount;
                Score += scoreIncrementAmount;
                BoostIncrement += scoreIncrementAmount;
            }
            else if (scoreToAdd > 0)
            {
                Score += scoreToAdd;
                BoostIncrement += scoreToAdd;
                scoreToAdd = 0;
            }

            // Every step of score earned refills the boost by that step, up to its maximum.
            if(BoostIncrement > BoostIncrementSize && ChopperBoostLevel < MaxChopperBoostLevel)
            {
                // Example: a boost of 450 with a BoostIncrement of 150 becomes min(500, 550) =
                // 500, and BoostIncrement resets to 0, dropping the extra 50. While boost is at
                // maximum, BoostIncrement keeps growing and triggers a refill as soon as boost
                // drops.
                BoostIncrement = 0;
                ChopperBoostLevel = Math.Min(MaxChopperBoostLevel, ChopperBoostLevel + BoostIncrementSize);
            }
        }

        internal void SetGameMode(GameMode mode)
        {
            Mode = mode;

            // ThreeMin and TenMin replace TimeLeft with a fixed length; Arcade keeps the current
            // value, which is 90 seconds from the constructor plus any bonuses.
            if (mode == GameMode.ThreeMin)
            {
                TimeLeft = new TimeSpan(0, 3, 0);
            }

            if (mode == GameMode.TenMin)
            {
                TimeLeft = new TimeSpan(0, 10, 0);
            }   
        }

        public enum GameMode
        {
            Arcade = 0,
            ThreeMin = 1,
            TenMin = 2
        }
    }
}
