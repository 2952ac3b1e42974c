/*
 * Drives a helicopter physics body as a controller inside the physics step. Each UpdateController
 * sets global gravity, advances a landed → starting → in-flight state machine, and applies lift,
 * tilt, drag and stabilising forces while in flight. It then probes around the rotor for blade
 * contact, sending grind start and stop events only when that contact changes. The collision
 * callback registered in the constructor sets InContact and an impact impulse. HandleNormalFlight
 * consumes these, and they are cleared at the end of each update. Dive lowers gravity sharply, and
 * HandleNormalFlight restores it step by step.
 */
using System;
using Microsoft.Xna.Framework;
using JigLibX.Geometry;
using CyreDex.Events;
using RescueChopper.Physics;
using CyreDex.Helper;
using CyreDex.Extension;

namespace RescueChopper
{
    public class ChopperController : JigLibX.Physics.Controller
    {
        private JigLibX.Physics.Body            m_body;
        private CyreDex.Events.EventManager m_eventManager;
        private GamePhysicsManager              m_physicsManager;
        /// <summary>
        /// Impulse computed in CopterCollision and applied by HandleNormalFlight on steps where
        /// InContact is set.
        /// </summary>
        private Vector3 m_impactVector;
        /// <summary>
        /// Toggled by DiveStart and DiveEnd events. While true, AddTiltAndStabilise weakens the
        /// self-levelling torque.
        /// </summary>
        private bool isDiving = false;

        public float LiftForceOffset { get; set; }
        public float CurrentEnginePower { get; set; }
        public float EngineMax { get; set; }
        public float ForwardBackTilt { get; set; }
        public float LeftRightTilt { get; set; }
        public Vector3 TailRotor { get; set; }
        public float TiltForceMagnitude { get; set; }
        public float DragForce { get; set; }
        public float AngularMomentumReductionMultiplier { get; set; }

        public float RotorSpeed { get; set; }
        public CopterState ChopperState { get; private set; }
        public bool AirBrake { get; set; }
        public bool EngineBoost { get; set; }
        public float Gravity { get; set; }

        public bool InContact { get; set; }
        /// <summary>
        /// Blade-contact result from the previous step, used so grind events and the BladeGrinds
        /// count fire once per contact episode rather than every frame.
        /// </summary>
        private bool OldInContactState { get; set; }

        /// <summary>
        /// Number of consecutive frames the chopper has been in a state of collision.
        /// </summary>
        int inContactFrames;

        /// <summary>
        /// Initial landed event is flagged StartGameLanded, unlike the landed events that SetState
        /// sends later.
        /// </summary>
        private float oldGravity;

        public ChopperController(GamePhysicsManager physicsManager, EventManager eventManager)
        {
            Gravity = -10.0f;

            ChopperState = CopterState.landed;
            
            m_physicsManager = physicsManager;
            m_eventManager = eventManager;

            // Hooks the copter's collision callback. RemoveCollisionEvent must be called to detach
            // it when this controller is discarded.
            m_physicsManager.CopterCollisionSkin.callbackFn += CopterCollision;

            m_eventManager.Send<ChopperLandedEvent>(new ChopperLandedEvent()
            {
                ChopperEmitter = m_physicsManager.GetChopperEmitter(),
                ChopperBody = m_physicsManager.CopterPhysicsBody,
                StartGameLanded = true
            });

            m_body = physicsManager.CopterPhysicsBody;

            // Sets the tuning defaults before EnableController, so the first physics step already
            // uses them.
            ResetForces();

            EnableController();

            m_eventManager.Subscribe<DiveStart>(c => { isDiving = true; });
            m_eventManager.Subscribe<DiveEnd>(c => { isDiving = false; });

            // Speed cap for normal flight. Engine boost raises it to 400, and HandleNormalFlight
            // lowers it back to this value.
            m_body.VelMax = 250.0f;
        }

        public void RemoveCollisionEvent()
        {
            m_physicsManager.CopterCollisionSkin.callbackFn -= CopterCollision;
        }

        public void ResetForces()
        {
            LiftForceOffset = 2.0f;
            TiltForceMagnitude = 1.1f;
            DragForce = 30.0f;
            EngineMax = 100.0f;
            AngularMomentumReductionMultiplier = 2.0f;
        }

        public override void UpdateController(float dt)
        {
            // Gravity is pushed into the global physics system every step, so changes made by Dive
            // and HandleNormalFlight take effect on the next update.
            JigLibX.Physics.PhysicsSystem.CurrentPhysicsSystem.Gravity = new Vector3(0.0f, Gravity, 0.0f);

            switch (ChopperState)
            {
                case CopterState.landed:
                    // Engine power above 0.3 wakes the body and starts the spin-up. Otherwise the
                    // rotor decays by 0.5% per step down to a floor of 0.3.
                    if (CurrentEnginePower > 0.3f)
                    {
                        m_body.SetActive();
                        SetState(CopterState.starting);
                    }
                    if (RotorSpeed > 0.3f)
                    {
                        RotorSpeed = RotorSpeed *= 0.995f;
                    }
                    if (RotorSpeed < 0.3f)
                    {
                        RotorSpeed = 0.3f;
                    }
                    break;
                case CopterState.inflight:
                    HandleNormalFlight();
                    break;
                case CopterState.starting:
                    // Spin-up adds 0.002 per step. From the landed floor of 0.3, it passes 0.5
                    // after about 100 steps and switches to in-flight.
                    RotorSpeed = RotorSpeed += 0.002f;
                    if (RotorSpeed > 0.5f)
                    {
                        SetState(CopterState.inflight);
                    }
                    break;
                case CopterState.crashed:
                    RotorSpeed = 0;
                    break;
            }

            // Edge detection on blade contact: the start event and BladeGrinds increment happen
            // only on the step contact begins, and the stop event only on the step it ends.
            if (BladesInContact())
            {
                if (!OldInContactState)
                {
                    GameStateAndEvents.GameStatisticsManager.CurrentGameData.BladeGrinds++;
                    m_eventManager.Send<BladeGrindStart>(new BladeGrindStart());
                    OldInContactState = true;
                }
            }
            else
            {
                if (OldInContactState)
                {
                    m_eventManager.Send<BladeGrindStop>(new BladeGrindStop());
                    OldInContactState = false;
                }
            }

            // Clears the collision flag each step, so a collision only affects the step that
            // follows its callback.
            InContact = false;
        }

        /// <summary>
        /// Casts four 15-unit segments from a point 5 units above the body, along forward,
        /// backward, left and right. It stops at the first hit, so at most one BladeSparks event is
        /// sent per step. The spark line runs between the hit point rotated +45° and −45° about the
        /// body's up axis through its centre. The check only runs in flight.
        /// </summary>
        private bool BladesInContact()
        {
            if (ChopperState != CopterState.inflight) return false;

            float up = 5.0f;
            float length = 15.0f;
            float hitFraction;
            Vector3 hitPosition, hitNormal, sparkLineStart, sparkLineEnd;

            Segment segment = new Segment(m_body.Position + (m_body.Orientation.Up * up), m_body.Orientation.Forward * length);
            if (m_physicsManager.EnvironmentSkin.SegmentIntersect(out hitFraction, out hitPosition, out hitNormal, segment))
            {
                sparkLineStart = NickMathHelper.RotateAroundPoint(hitPosition, m_body.Position, m_body.Orientation.Up, MathHelper.ToRadians(45));
                sparkLineEnd = NickMathHelper.RotateAroundPoint(hitPosition, m_body.Position, m_body.Orientation.Up,MathHelper.ToRadians(-45));
                m_eventManager.Send<BladeSparks>(new BladeSparks()
                {   
                    ImpactLineStart = sparkLineStart,
                    ImpactLineEnd = sparkLineEnd,
                    ImpactNormal = hitNormal
                });
                return true;
            }

            segment = new Segment(m_body.Position + (m_body.Orientation.Up * up), m_body.Orientation.Backward * length);
            if (m_physicsManager.EnvironmentSkin.SegmentIntersect(out hitFraction, out hitPosition, out hitNormal, segment))
            {
                sparkLineStart = NickMathHelper.RotateAroundPoint(hitPosition, m_body.Position, m_body.Orientation.Up, MathHelper.ToRadians(45));
                sparkLineEnd = NickMathHelper.RotateAroundPoint(hitPosition, m_body.Position, m_body.Orientation.Up, MathHelper.ToRadians(-45));
                m_eventManager.Send<BladeSparks>(new BladeSparks()
                {
                    ImpactLineStart = sparkLineStart,
                    ImpactLineEnd = sparkLineEnd,
                    ImpactNormal = hitNormal
                });
                return true;
            }

            segment = new Segment(m_body.Position + (m_body.Orientation.Up * up), m_body.Orientation.Left * length);
            if (m_physicsManager.EnvironmentSkin.SegmentIntersect(out hitFraction, out hitPosition, out hitNormal, segment))
            {
                sparkLineStart = NickMathHelper.RotateAroundPoint(hitPosition, m_body.Position, m_body.Orientation.Up, MathHelper.ToRadians(45));
                sparkLineEnd = NickMathHelper.RotateAroundPoint(hitPosition, m_body.Position, m_body.Orientation.Up, MathHelper.ToRadians(-45));
                m_eventManager.Send<BladeSparks>(new BladeSparks()
                {
                    ImpactLineStart = sparkLineStart,
                    ImpactLineEnd = sparkLineEnd,
                    ImpactNormal = hitNormal
                });
                return true;
            }

            segment = new Segment(m_body.Position + (m_body.Orientation.Up * up), m_body.Orientation.Right * length);
            if (m_physicsManager.EnvironmentSkin.SegmentIntersect(out hitFraction, out hitPosition, out hitNormal, segment))
            {
                sparkLineStart = NickMathHelper.RotateAroundPoint(hitPosition, m_body.Position, m_body.Orientation.Up, MathHelper.ToRadians(45));
                sparkLineEnd = NickMathHelper.RotateAroundPoint(hitPosition, m_body.Position, m_body.Orientation.Up, MathHelper.ToRadians(-45));
                m_eventManager.Send<BladeSparks>(new BladeSparks()
                {
                    ImpactLineStart = sparkLineStart,
                    ImpactLineEnd = sparkLineEnd,
                    ImpactNormal = hitNormal
                });
                return true;
            }

            return false;
        }

        private void HandleNormalFlight()
        {

            // Soft boundary: beyond 5000 units from the origin, a pull toward the origin grows
            // with the overshoot. For example, at 5100 the force is 100 × 2 = 200.
            if (m_body.Position.Length() > 5000)
            {
                m_body.AddWorldForce(Vector3.Normalize(-m_body.Position) * (m_body.Position.Length() - 5000) * 2);
            }

            RotorSpeed = CurrentEnginePower + 0.4f;
            if (CurrentEnginePower > 0)
            {
                m_body.SetActive();
            }

            // On a collision step, the deflection impulse is applied and all spin is removed. The
            // method then returns early, skipping thrust, drag and gravity recovery for that step.
            if (InContact)
            {
                m_body.ApplyWorldImpulse(m_impactVector);
                GameStateAndEvents.GameStatisticsManager.CurrentGameData.Collisions++;
                m_body.Torque = Vector3.Zero;
                m_body.AngularVelocity = Vector3.Zero;
                inContactFrames++;

                return;
            }

            inContactFrames = 0;
            // Recovers from Dive's −200 gravity in steps of 20, capped at −10. From −200, this
            // takes 10 contact-free steps.
            if (Gravity < -10.0f)
            {
                Gravity = Math.Min(Gravity + 20.0f, -10.0f);
            }
            else
            {
                Gravity = -10f;
            }
            
            // Engine power below 0.3 produces negative lift. For example, power 0.8 with EngineMax
            // 100 gives 50 along the body's up vector.
            float unaffectedLiftLevel = 0.3f;
            
            Vector3 lift = m_body.Orientation.Up * (CurrentEnginePower - unaffectedLiftLevel) * EngineMax;
            // Forward and left are flattened to the horizontal plane so tilt input only pushes
            // sideways. They are not renormalised, so the push weakens as the body pitches or
            // rolls.
            Vector3 forback = m_body.Orientation.Forward;
            forback.Y = 0;
            Vector3 leftright = m_body.Orientation.Left;
            leftright.Y = 0;
            Vector3 forbackForce = forback * EngineMax * ForwardBackTilt;
            Vector3 leftrightForce = leftright * EngineMax * -LeftRightTilt;

            // Boost doubles the horizontal tilt forces and raises the speed cap to 400. Once boost
            // is off, the cap falls by 1 per step, taking 150 steps to return to 250.
            if (EngineBoost)
            {
                m_body.VelMax = 400.0f;
                forbackForce *= 2.0f;
                leftrightForce *= 2.0f;
            }
            else
            {
                if (m_body.VelMax > 250f)
                {
                    m_body.VelMax--;
                }
            }

            AddTiltAndStabilise(1.0f);
            // Tail rotor force is applied at an offset behind the body's centre (4 units with the
            // default LiftForceOffset of 2), so it turns the body as well as pushing it.
            m_body.AddBodyForce(TailRotor, Vector3.Backward * LiftForceOffset * 2);


            // Drag has a fixed magnitude opposite the velocity, five times stronger with the air
            // brake. The zero-velocity check keeps Normalize away from a zero vector.
            if (m_body.Velocity != Vector3.Zero)
            {
                if (!AirBrake)
                {
                    //Air Resistance
                    m_body.AddWorldForce(-Vector3.Normalize(m_body.Velocity) * DragForce); //Air resistance to fight terminal velocity
                }
                else
                {
                    m_body.AddWorldForce(-Vector3.Normalize(m_body.Velocity) * DragForce * 5f); //Air resistance to fight terminal velocity
                }
            }

            // Angular damping works the same way: a fixed-size torque against the current spin,
            // guarded against zero angular velocity.
            if (m_body.AngularVelocity != Vector3.Zero)
            {
                m_body.AddWorldTorque(-Vector3.Normalize(m_body.AngularVelocity) * AngularMomentumReductionMultiplier);
            }

            Vector3 totalForce = lift + forbackForce + leftrightForce;

            m_body.AddWorldForce(totalForce);
        }

        /// <summary>
        /// Adds pilot tilt and self-levelling torques in body space. Tilt inputs are scaled by 5
        /// into pitch (about X) and roll (about Z). The levelling torques grow with how far the
        /// nose (Forward.Y) and side (Right.Y) point off horizontal. For example, Forward.Y = 0.2
        /// with the base gain of 20 gives −4 about X, or −3.6 while diving.
        /// </summary>
        private void AddTiltAndStabilise(float multiplier)
        {
            Vector3 pitchTorque = Vector3.Zero;
            Vector3 rollTorque = Vector3.Zero;
            float tiltMult = 5f * multiplier;

            float stabilise = 20.0f * multiplier;

            if(isDiving) stabilise *= 0.9f;

            pitchTorque = new Vector3(-ForwardBackTilt * tiltMult, 0.0f, 0.0f);
            rollTorque = new Vector3(0.0f, 0.0f, -LeftRightTilt * tiltMult);

            m_body.AddBodyTorque(new Vector3(-m_body.Orientation.Forward.Y * stabilise, 0.0f, 0.0f));
            m_body.AddBodyTorque(new Vector3(0.0f, 0.0f, -m_body.Orientation.Right.Y * stabilise));

            m_body.AddBodyTorque(pitchTorque);
            m_body.AddBodyTorque(rollTorque);
        }

        /// <summary>
        /// Sends an event matching the new in-flight, starting or landed state. Switching to
        /// crashed sends none.
        /// </summary>
        public void SetState(CopterState state)
        {
            ChopperState = state;

            if (ChopperState == CopterState.inflight)
            {
                m_eventManager.Send<ChopperInFlightEvent>(new ChopperInFlightEvent()
                {
                    ChopperEmitter = m_physicsManager.GetChopperEmitter(),
                    ChopperBody = m_physicsManager.CopterPhysicsBody
                });
            }

            if (ChopperState == CopterState.starting)
            {
                m_eventManager.Send<ChopperStartupEvent>(new ChopperStartupEvent()
                {
                    ChopperEmitter = m_physicsManager.GetChopperEmitter(),
                    ChopperBody = m_physicsManager.CopterPhysicsBody
                });
            }

            if (ChopperState == CopterState.landed)
            {
                m_eventManager.Send<ChopperLandedEvent>(new ChopperLandedEvent()
                {
                    ChopperEmitter = m_physicsManager.GetChopperEmitter(),
                    ChopperBody = m_physicsManager.CopterPhysicsBody
                });
            }
        }

        /// <summary>
        /// A body speed above 20 at impact sends a crash event, but the state is not changed here.
        /// When skin0 has collisions, a 200-unit segment through the body, from 100 behind to 100
        /// ahead, is tested against skin1. A hit stores a quarter of the deflected velocity as the
        /// impact impulse, and a miss stores zero. If skin0 has no collisions, the previous impulse
        /// is kept.
        /// </summary>
        private bool CopterCollision(JigLibX.Collision.CollisionSkin skin0, JigLibX.Collision.CollisionSkin skin1)
        {
            if (m_physicsManager.CopterPhysicsBody.Velocity.Length() > 20)
            {
                m_eventManager.Send<ChopperCrashedEvent>(new ChopperCrashedEvent());
            }

            InContact = true;

            if (skin0.Collisions.Count > 0)
            {
                Segment segment = new Segment(m_body.Position + (m_body.Orientation.Backward * 100), m_body.Orientation.Forward * 200);
                float hitFraction;
                Vector3 hitPosition, hitNormal;
                if (skin1.SegmentIntersect(out hitFraction, out hitPosition, out hitNormal, segment))
                {
                    m_impactVector = NickMathHelper.CalculateDeflectionEx(m_body.Velocity, 1.0f, hitNormal) / 4.0f;
                }
                else
                {
                    m_impactVector = Vector3.Zero;
                }
            }
            return true;
        }

        /// <summary>
        /// Makes the chopper drop fast by setting gravity to −200, which HandleNormalFlight
        /// restores on later contact-free steps. It also applies a body-space angular impulse about
        /// X with the same sign as the torque from positive forward tilt.
        /// </summary>
        internal void Dive()
        {
            Gravity = -200;
            Vector3 forceVector = Vector3.Zero;
            float impulse = 0.15f;
            forceVector = new Vector3(-1 * impulse, 0, 0);

            m_body.ApplyBodyAngImpulse(forceVector);
        }
    }
}
