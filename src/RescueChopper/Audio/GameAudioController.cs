/*
 * Turns game events into XACT sound playback and keeps the 3D listener and category volumes
 * current. The constructor loads the engine and banks and looks up the Dive, Music and Sfx
 * categories. SetUpEventSubscriptions then binds each event type to a cue, storing in fields the
 * cues that later need stopping or checking. Update runs per frame: it moves the listener and
 * drives a gradual dive fade plus the music and sfx volumes from the current options.
 * SetRealtimeChopperSounds feeds engine power and winch state into the chopper and winch cues.
 */
using System;
using CyreDex.Audio;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework;
using CyreDex.Events;
using RescueChopper.GameStateAndEvents;

namespace RescueChopper.Audio
{
    public class GameAudioController
    {
        private EventManager m_eventManager;
        public AudioManager m_audioManager;
        // chopper sounds
        private Cue m_chopperCue;
        /// <summary>
        /// Reused for every firework, so each firework overwrites the previous one's position
        /// before its cue plays.
        /// </summary>
        private DummyEmitter m_dummyEmitter;
        /// <summary>
        /// Last chopper emitter received from a startup, in-flight or landed event; the crash
        /// handler plays its bump with this emitter.
        /// </summary>
        private IAudioEmitter m_chopperEmitter;
        private Cue m_winchCue;
        private Cue m_chopperStartupCue;
        private Cue m_chopperStopSound;
        /// <summary>
        /// The boost cue is kept so that SpeedBoostEnd and PauseEvent can stop it.
        /// </summary>
        private Cue m_speedSound;
        /// <summary>
        /// The dive cue is started once and left playing; its loudness is controlled through
        /// diveCategory rather than by stopping the cue.
        /// </summary>
        private Cue m_diveSound;
        private Cue sawSound;
        private AudioCategory diveCategory;
        private AudioCategory musicCategory;
        private AudioCategory sfxCategory;

        private Cue mainMusicCue;

        /// <summary>
        /// Current Dive category volume, ramped in Update between zero and roughly the Sfx option
        /// level.
        /// </summary>
        private float diveSoundLevel;

        /// <summary>
        /// Set by PauseEvent and cleared by UnPauseEvent and UnPauseForQuitEvent; while set, music
        /// is halved and the dive level falls faster.
        /// </summary>
        private bool gamePaused;

        public GameAudioController(EventManager eventManager)
        {
            var audioEngine = new AudioEngine(@"Content//Audio//rescueChopper.xgs");
            var waveBank = new WaveBank(audioEngine, @"Content//Audio//Wave Bank.xwb");
            var soundBank = new SoundBank(audioEngine, @"Content//Audio//Sound Bank.xsb");
            m_audioManager = new AudioManager(audioEngine, waveBank, soundBank);
            m_dummyEmitter = new DummyEmitter();
            m_eventManager = eventManager;
            // Categories are fetched once here and reused every frame; no event produces sound
            // until SetUpEventSubscriptions has been called separately.
            diveCategory = audioEngine.GetCategory("Dive");
            musicCategory = audioEngine.GetCategory("Music");
            sfxCategory = audioEngine.GetCategory("Sfx");

        }

        /// <summary>
        /// Most handlers fire a one-shot cue and discard it. The saw, boost, dive and music
        /// handlers store their cue, so a later event can stop it or avoid starting a second copy.
        /// </summary>
        public void SetUpEventSubscriptions()
        {

            m_eventManager.Subscribe<PlayScoreBlip>(c => m_audioManager.PlaySound("blip"));
            m_eventManager.Subscribe<ChopperStartupEvent>(StartChopperSound);
            m_eventManager.Subscribe<ChopperInFlightEvent>(StartInFlightSound);
            m_eventManager.Subscribe<ChopperLandedEvent>(ChopperIdlingSound);
            m_eventManager.Subscribe<GameOverEvent>(GameOverEventHandler);
            m_eventManager.Subscribe<GameQuitEvent>(GameQuitEventHandler);
            m_eventManager.Subscribe<ResetSoundEvent>(EndChopperSound);
            m_eventManager.Subscribe<ChopperCrashedEvent>(ChopperCrashSound);
            m_eventManager.Subscribe<MenuSelectChangeEvent>((c) => m_audioManager.PlaySound("menuselectmove"));
            m_eventManager.Subscribe<MenuSelectionActivateEvent>((c) => m_audioManager.PlaySound("select"));
        
            m_eventManager.Subscribe<CheckPointMissionCheckPointReached>((c) => m_audioManager.PlaySound("checkpointreached"));
            m_eventManager.Subscribe<CheckPointMissionSuccessful>((c) => m_audioManager.PlaySound("success"));
            m_eventManager.Subscribe<OrbMissionSuccessful>((c) => m_audioManager.PlaySound("success"));
            m_eventManager.Subscribe<RaceMissionSuccessful>((c) => m_audioManager.PlaySound("success"));
            m_eventManager.Subscribe<MissionFailed>((c) => m_audioManager.PlaySound("failure"));
            m_eventManager.Subscribe<OrbCollected>(c => m_audioManager.PlaySound("checkpointreached"));
            // Pausing also cuts a running boost cue; a second PauseEvent subscription further down
            // sets gamePaused.
            m_eventManager.Subscribe<PauseEvent>((c) =>
                                                     {
                                                         m_audioManager.PlaySound("pause");
                                                         if (m_speedSound != null && m_speedSound.IsPlaying)
                                                         {
                                                             m_speedSound.Stop(AudioStopOptions.Immediate);
                                                         }
                                                     });
            m_eventManager.Subscribe<UnPauseEvent>((c) => m_audioManager.PlaySound("pause"));


            m_eventManager.Subscribe<CountdownTick>((c) => m_audioManager.PlaySound("beep1"));
            m_eventManager.Subscribe<CountdownFinish>((c) => m_audioManager.PlaySound("beep2"));

            // Each BladeGrindStart overwrites sawSound, so BladeGrindStop stops only the most
            // recent grind cue.
            m_eventManager.Subscribe<BladeGrindStart>((c) => sawSound =  m_audioManager.PlaySound("sawgrind"));
            m_eventManager.Subscribe<BladeGrindStop>((c) => 
                {
                    if (sawSound != null && sawSound.IsPlaying)
                    {
                        sawSound.Stop(AudioStopOptions.Immediate);
                    }
                });

            m_eventManager.Subscribe<SpeedBoostStart>((c) => m_speedSound = m_audioManager.PlaySound("boost"));
            m_eventManager.Subscribe<SpeedBoostEnd>((c) =>
                                                        {
                                                            if (m_speedSound != null && m_speedSound.IsPlaying)
                                                            {
                                                                m_speedSound.Stop(AudioStopOptions.Immediate);
                                                            }
                                                        }
                                                    );
            // Starts the dive cue only if none is playing, so repeated DiveStart events don't
            // stack copies. Whether it is heard then follows the diving flag through the fade in
            // Update.
            m_eventManager.Subscribe<DiveStart>((c) =>
                                                    {
                                                        if (m_diveSound == null || !m_diveSound.IsPlaying)
                                                        {
                                                            m_diveSound = m_audioManager.PlaySound("dive");
                                                        }
                                                        diving = true;
                                                        
                                                    });
            // Leaves the cue running; Update fades the Dive category to zero instead.
            m_eventManager.Subscribe<DiveEnd>((c) => diving = false);
            m_eventManager.Subscribe<AirBrake>((c) => m_audioManager.PlaySound("airblast"));
            // Plays the firework as a 3D cue at the event position through the shared dummy
            // emitter, oriented with the listener's forward and up vectors reversed.
            m_eventManager.Subscribe<FireworkEvent>((c) =>
                                                        {
                                                            m_dummyEmitter.Position = c.Position;
                                                            m_dummyEmitter.Forward = -m_audioManager.Listener.Forward;
                                                            m_dummyEmitter.Up = -m_audioManager.Listener.Up;
                                                            m_audioManager.Play3DCue("firework", m_dummyEmitter);
                                                        });
            m_eventManager.Subscribe<PauseEvent>((c) => gamePaused = true);
            m_eventManager.Subscribe<UnPauseEvent>((c) => gamePaused = false);
            m_eventManager.Subscribe<UnPauseForQuitEvent>((c) => gamePaused = false);

            m_eventManager.Subscribe<ComboDecrement>(c => m_audioManager.PlaySound("failureMinor"));
            m_eventManager.Subscribe<IncrementCombo>(c => m_audioManager.PlaySound("successMinor"));
            // Same guard as the dive cue: the music cue is only replaced once it has stopped.
            m_eventManager.Subscribe<MusicStart>(c =>
                                                     {
                                                         if (mainMusicCue == null || !mainMusicCue.IsPlaying)
                                                         {
                                                             mainMusicCue = m_audioManager.PlaySound("Too many assumptions");
                                                         }
                                                     });
            m_eventManager.Subscribe<ChopperTeleport>(c => m_audioManager.PlaySound("pop"));
        }

        /// <summary>
        /// Read by Update on each call to decide whether the dive volume rises or falls.
        /// </summary>
        private bool diving;

        /// <summary>
        /// Copies the caller's vectors into the listener that every 3D cue is positioned against,
        /// then ramps volumes by fixed steps per call. Fade speed therefore depends on how often
        /// this runs, not on elapsed time.
        /// </summary>
        public void Update(GameTime gameTime, Vector3 listenerPosition, Vector3 listenerUp, Vector3 listenerForward, Vector3 listenerVelocity)
        {
            m_audioManager.Update(gameTime);
            m_audioManager.Listener.Position = listenerPosition;
            m_audioManager.Listener.Up = listenerUp;
            m_audioManager.Listener.Forward = listenerForward;
            m_audioManager.Listener.Velocity = listenerVelocity;

            // While paused, the dive level drops .01 per call; if diving is still true, the rise
            // below offsets part of that, for a net fall of .007 per call.
            if (gamePaused)
            {
                if (diveSoundLevel > 0f)
                {
                    diveSoundLevel -= .01f;
                }
            }

            // Rises .003 per call until it reaches the Sfx option, possibly overshooting by less
            // than .003. With Sfx at 1, a fade-in from silence takes about 334 calls.
            if (diving)
            {
                if (diveSoundLevel  < OptionsManager.CurrentOptions.Sfx)
                {
                    diveSoundLevel += .003f;
                }
            }
            // Falls .05 per call and is clamped at zero, so from a level of 1 the dive sound is
            // gone after 20 calls.
            if (!diving)
            {
                if (diveSoundLevel > 0)
                {
                    diveSoundLevel -= .05f;
                }
                if (diveSoundLevel  < 0)
                {
                    diveSoundLevel = 0;
                }
            }
            // The volume is pushed every frame, zero included, so the category falls silent once
            // the fade ends.
            if (diveSoundLevel >= 0f)
            {
                diveCategory.SetVolume(diveSoundLevel);
            }
            // An Sfx option of zero silences the Dive category even if a leftover level is still
            // above zero.
            if (OptionsManager.CurrentOptions.Sfx == 0f)
            {
                diveCategory.SetVolume(0f);
            }

            //set music levels


            if (gamePaused)
            {
                // Music is halved while paused. The sfx category volume is only refreshed when not
                // paused, so it keeps its last value during a pause.
                musicCategory.SetVolume(OptionsManager.CurrentOptions.Music/2f);
            }
            else
            {
                musicCategory.SetVolume(OptionsManager.CurrentOptions.Music);
                sfxCategory.SetVolume(OptionsManager.CurrentOptions.Sfx);
            }


        }


        /// <summary>
        /// m_chopperCue must already be assigned, since it is used without a null check;
        /// enginePower goes straight into the cue's EngineRPM variable.
        /// </summary>
        public void SetRealtimeChopperSounds(float enginePower, bool winchActive)
        {
            if (m_chopperCue.IsPlaying)
            {
                m_chopperCue.SetVariable("EngineRPM", enginePower);
            }


            // While the winch is active, a winch cue that has finished is started again on the
            // next call, which keeps the sound going; releasing the winch stops it at once.
            if (winchActive)
            {
                if (m_winchCue == null)
                {
                    m_winchCue = m_audioManager.PlaySound("winch");
                }
                else if (!m_winchCue.IsPlaying)
                {
                    m_winchCue = m_audioManager.PlaySound("winch");
                }
            }
            else
            {
                if (m_winchCue != null)
                {
                    m_winchCue.Stop(AudioStopOptions.Immediate);
                }
            }
        }

        // chopper sound stuff
        private void StartChopperSound(ChopperStartupEvent chopperStart)
        {
            // Stops the current chopper cue before playing the startup cue; the flight cue comes
            // later from ChopperInFlightEvent.
            m_chopperCue.Stop(AudioStopOptions.Immediate);
            m_chopperStartupCue = m_audioManager.Play3DCue("helicopter startup", chopperStart.ChopperEmitter);
            m_chopperEmitter = chopperStart.ChopperEmitter;
        }

        private void StartInFlightSound(ChopperInFlightEvent chopperInFlight)
        {
            // Returns early so repeated in-flight events don't start overlapping flight cues.
            if (m_chopperCue != null && m_chopperCue.IsPlaying)
            {
                return;
            }
            m_chopperCue = m_audioManager.Play3DCue("copter2", chopperInFlight.ChopperEmitter);
            m_chopperEmitter = chopperInFlight.ChopperEmitter;
        }

        private void GameOverEventHandler(GameOverEvent gameOverEvent)
        {
            GameOver();
        }

        /// <summary>
        /// Shared by game over and game quit: stops the chopper, saw, dive and boost cues, and
        /// leaves music and one-shot cues playing.
        /// </summary>
        private void GameOver()
        {
            if (m_chopperCue != null && m_chopperCue.IsPlaying)
            {
                m_chopperCue.Stop(AudioStopOptions.Immediate);
            }
            if (sawSound != null && sawSound.IsPlaying)
            {
                sawSound.Stop(AudioStopOptions.Immediate);
            }

            if (m_diveSound != null && m_diveSound.IsPlaying)
            {
                m_diveSound.Stop(AudioStopOptions.Immediate);
            }

            if (m_speedSound != null && m_speedSound.IsPlaying)
            {
                m_speedSound.Stop(AudioStopOptions.Immediate);
            }
        }

        private void GameQuitEventHandler(GameQuitEvent gameQuitEvent)
        {
            GameOver();
        }

        /// <summary>
        /// A sound reset stops only the chopper and saw cues.
        /// </summary>
        private void EndChopperSound(ResetSoundEvent resetSoundEvent)
        {
            if (m_chopperCue != null && m_chopperCue.IsPlaying)
            {
                m_chopperCue.Stop(AudioStopOptions.Immediate);
            }
            if (sawSound != null && sawSound.IsPlaying)
            {
                sawSound.Stop(AudioStopOptions.Immediate);
            }
        }

        private void ChopperIdlingSound(ChopperLandedEvent chopperLanded)
        {
            if (m_chopperCue != null && m_chopperCue.IsPlaying)
            {
                m_chopperCue.Stop(AudioStopOptions.Immediate);
            }
            m_chopperEmitter = chopperLanded.ChopperEmitter;

            // Both branches start the same quiet idle cue; a landing other than the starting one
            // also plays the shutdown cue over it.
            if (chopperLanded.StartGameLanded)
            {
                m_chopperCue = m_audioManager.Play3DCue("helicopter idle quiet", chopperLanded.ChopperEmitter);
            }
            else
            {
                m_chopperCue = m_audioManager.Play3DCue("helicopter idle quiet", chopperLanded.ChopperEmitter);
                m_chopperStopSound = m_audioManager.Play3DCue("helicopter shutdown", chopperLanded.ChopperEmitter);
            }

        }

        private void ChopperCrashSound(ChopperCrashedEvent chopperCrashEvent)
        {
            // Plays with the emitter from the most recent chopper event rather than one carried by
            // the crash event.
            m_audioManager.Play3DCue("bump", m_chopperEmitter);
        }

        /// <summary>
        /// Minimal settable emitter for sounds with no game object behind them; Velocity is never
        /// assigned here, so it stays at zero.
        /// </summary>
        class DummyEmitter : IAudioEmitter
        {
            public Vector3 Position
            {
                get;
                set;
            }

            public Vector3 Forward
            {
                get;
                set;
            }

            public Vector3 Up
            {
                get;
                set;
            }

            public Vector3 Velocity
            {
                get;
                set;
            }
        }
    }

}
