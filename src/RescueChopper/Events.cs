/*
 * Declares the message types passed through the game's event system. Most derive from the empty
 * GameEvent class and carry their data as settable properties, though CheckPointScoreAdd,
 * RaceScoreAdd and ChopperTeleport use public fields. Many carry no data, so the type itself is
 * the message. UIFade, UIUnFade, NewScore and every class from PauseEvent to the end do not derive
 * from GameEvent, so a variable typed as GameEvent cannot hold them.
 */
using JigLibX.Physics;
using RescueChopper.Missions;
using Microsoft.Xna.Framework;
using CyreDex.Audio;

namespace RescueChopper
{
    /// <summary>
    /// Empty base class with no members; it only groups the event types that derive from it.
    /// </summary>
    public class GameEvent
    {

    }

    public class UIFade
    {
    }

    public class UIUnFade
    {

    }

    public class ChopperCrashedEvent : GameEvent
    {
        public Vector3 CrashPosition { get; set; }
        public Vector3 CrashVelocity { get; set; }
    }

    public class GameOverEvent : GameEvent
    {

    }

    public class GameQuitEvent : GameEvent
    {

    }

    public class ResetSoundEvent : GameEvent
    { }

    public class WinchActiveEvent : GameEvent
    {

    }

    public class WinchNoLongerActiveEvent : GameEvent
    {
        
    }

    /// <summary>
    /// The startup, in-flight and landed events each carry the chopper's audio emitter and its
    /// physics body.
    /// </summary>
    public class ChopperStartupEvent : GameEvent
    {
        public IAudioEmitter ChopperEmitter { get; set; }
        public Body ChopperBody { get; set; }
    }

    public class ChopperInFlightEvent : GameEvent
    {
        public IAudioEmitter ChopperEmitter { get; set; }
        public Body ChopperBody { get; set; }
    }

    public class ChopperLandedEvent : GameEvent
    {
        public IAudioEmitter ChopperEmitter { get; set; }
        public Body ChopperBody { get; set; }
        public bool StartGameLanded { get; set; }
    }

    public class MenuSelectChangeEvent : GameEvent
    {

    }

    public class MenuSelectionActivateEvent : GameEvent
    {

    }

    public class ChopperOutOfFuelEvent : GameEvent
    {

    }

    /// <summary>
    /// Carries the mission kind and two time values, one for the main clock and one for the
    /// mission's own clock.
    /// </summary>
    public class MissionStarted : GameEvent
    {
        public MissionType MissionType { get; set; }
        public int TimeToAddToMainClock { get; set; }
        public int MissionClockTime { get; set; }
    }

    public class MissionEnded : GameEvent
    { }

    public class MissionFailed : GameEvent
    { }

    public class CheckPointMissionCheckPointReached : GameEvent
    {
        public Vector3 Position { get; set; }
        public int TimeToAdd { get; set; }
    }

    public class OrbCollected : GameEvent
    {
        public Vector3 Position { get; set; }
    }

    public class OrbMissionSuccessful : GameEvent
    {
        
    }

    public class CheckPointMissionSuccessful : GameEvent
    {
        public Vector3 Position { get; set; }
    }

    /// <summary>
    /// Score is a public field rather than a property, unlike most payloads here.
    /// </summary>
    public class CheckPointScoreAdd : GameEvent
    {
        public int Score;
    }

    public class RaceScoreAdd : GameEvent
    {
        public int Score;
    }

    public class RaceMissionSuccessful : GameEvent
    {
        public Vector3 Position { get; set; }
    }

    public class StopGameTimer : GameEvent
    { }

    public class StartGameTimer : GameEvent
    { }

    public class CountdownTick : GameEvent
    { }

    public class CountdownFinish : GameEvent
    { }

    public class PlayScoreBlip : GameEvent
    { }

    public class IncrementScoreEvent : GameEvent
    {
        public int ScoreToAdd { get; set; }
    }

    public class FireworkEvent : GameEvent
    {
        public Vector3 Position { get; set; }
    }

    public class SetNextPaletteEvent : GameEvent
    {

    }

    public class SetPaletteEvent : GameEvent
    {
        public string PaletteName { get; set; }
        public float LerpSpeed { get; set; }
    }

    /// <summary>
    /// ComboIncrement and ComboDecrement derive from GameEvent, while IncrementCombo and
    /// DecrementCombo further down do not. They are separate, unrelated types.
    /// </summary>
    public class ComboIncrement : GameEvent
    {

    }

    public class ComboDecrement : GameEvent
    {

    }

    public class BloomToggle : GameEvent
    {

    }

    public class BladeGrindStart : GameEvent
    {

    }

    public class BladeGrindStop : GameEvent
    {

    }

    /// <summary>
    /// Sparks are described by the endpoints of the impact line and the surface normal at the
    /// impact.
    /// </summary>
    public class BladeSparks : GameEvent
    {
        public Vector3 ImpactLineStart { get; set; }
        public Vector3 ImpactLineEnd { get; set; }
        public Vector3 ImpactNormal { get; set; }
        
    }

    public class PlayerSignedOut : GameEvent
    {

    }

    /// <summary>
    /// Does not derive from GameEvent; GameMode records which game mode the high score belongs to.
    /// </summary>
    public class NewScore
    {
        public int HighScore { get; set; }
        public GameState.GameMode GameMode { get; set; }
    }

    public class PauseEvent
    {
    }
    public class UnPauseEvent
    {
    }
    public class UnPauseForQuitEvent { }

    public class SpeedBoostStart
    {

    }

    public class SpeedBoostEnd
    {

    }

    public class DiveStart
    {

    }

    public class DiveEnd
    {

    }

    public class AirBrake
    {

    }

    public class AccumulatingBonusStart
    {
        public Bonus.BonusType BonusType { get; set; }
    }

    public class AccumulatingBonusEnd
    {
        public Bonus.BonusType BonusType { get; set; }
    }

    public class IncrementCombo
    {

    }

    public class DecrementCombo
    {

    }

    public class ZeroCombo
    {

    }

    public class MusicStart
    {
    }

    /// <summary>
    /// The target position is held in the lowercase public field position rather than a property.
    /// </summary>
    public class ChopperTeleport
    {

        public Vector3 position;
    }

    public class AccuracyMissionLeftZone
    {

    }
}
