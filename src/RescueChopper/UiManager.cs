/*
 * Draws the in-game HUD over the 3D scene each frame and turns game events into on-screen
 * feedback. The constructor loads the textures and works out fixed layout points from the screen
 * size. It subscribes handlers that feed the BonusHelper and the UITransitionHelper, then
 * registers the component with the game. Draw fades everything through a shared masterAlpha while
 * paused and renders the boost meter, a rotating stencil-masked minimap with mission icons, the
 * clocks, score, READY banner, combo counter and running bonus counters. AccumulatingBonusList is
 * shared: event handlers open, pay out and close its entries, and Draw raises each open entry by
 * one per frame.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using CyreDex.Helper;
using Microsoft.Xna.Framework.Content;
using CyreDex.Rendering;
using CyreDex.Extension;
using CyreDex.Events;
using RescueChopper.Missions;
using RescueChopper.Physics;
using RescueChopper.Rendering;

namespace RescueChopper
{
/// <summary>
/// HUD component; it adds itself to Game.Components at the end of its constructor, so callers must
/// not add it again.
/// </summary>
public class UiManager : DrawableGameComponent
    {
        /// <summary>
        /// Drawn separately from the sprite batch at the start of Draw, fed with the chopper's
        /// boost level as a fraction.
        /// </summary>
        private BoostMeterComponent boostMeter;
        private EventManager m_eventManager;
        private ContentManager m_content;
        private SpriteBatch m_spriteBatch;
        private GraphicsDevice m_device;
        private TextManager m_textManager;
        private Texture2D m_miniMap;
        private Texture2D m_circleMask;
        private Texture2D m_compassDial;
        /// <summary>
        /// Not read or written by any shown code.
        /// </summary>
        private float m_fuelRotationAngle;
        /// <summary>
        /// Top-left at which the unrotated minimap texture would be centred on m_miniMapMidPoint;
        /// it only seeds the rectangle in SetCentreOfMiniMapAroundChopper, whose X and Y are then
        /// overwritten.
        /// </summary>
        private Vector2 m_miniMapPosition;
        /// <summary>
        /// Top-left of the circle mask, so the mask's bottom-left corner sits on the 10%/90% screen
        /// anchor.
        /// </summary>
        private Vector2 m_compassPosition;
        private GameState m_gameLogic;
        private GamePhysicsManager m_physicsManager;
        /// <summary>
        /// Screen point the minimap is centred and rotated around; the chopper's own map pixel is
        /// always placed here.
        /// </summary>
        private Vector2 m_miniMapMidPoint;
        private Texture2D m_miniMapBlip;
        private Texture2D m_checkPointMission;
        private Texture2D m_accuracyMission;
        private Texture2D m_orbMission;
        /// <summary>
        /// Shared HUD opacity, 255 when visible; Draw moves it by 5 per frame, and because 255 is
        /// 51 times 5 it lands exactly on 0 and 255 without wrapping the byte.
        /// </summary>
        private byte masterAlpha = 255;

        float CurrentBonusYPos = 20;

        private Texture2D m_comma;
        private Vector2 m_midPoint;

        private Texture2D R;
        private Texture2D E;
        private Texture2D A;
        private Texture2D D;
        private Texture2D Y;
        private Texture2D Go;
        private Texture2D readyStripe;
        private ReadyGoHelper readyGoHelper;
        private UITransitionHelper m_transitionHelper;
        private BonusHelper m_bonusHelper;
        /// <summary>
        /// Camera matrices used to project world points onto the screen; until
        /// SetViewAndProjectionMatrices is called they hold default values.
        /// </summary>
        private Matrix m_view;
        private Matrix m_projection;
        private MissionManager m_missionManager;
        private Texture2D comboCounterTex;
        private SpriteFont comboFont;
        /// <summary>
        /// Open bonus counters keyed by bonus type; each value is the number of Draw frames since
        /// the entry was opened or last paid out.
        /// </summary>
        private Dictionary<Bonus.BonusType, int> AccumulatingBonusList { get; set; }

        /// <summary>
        /// Top-left of the minutes digits of the main clock; its X also sets the right-hand margin
        /// of the score.
        /// </summary>
        public Vector2 timeAnchor = new Vector2(125f, 78f);

        /// <summary>
        /// Trial-mode hints, shown one at a time by PlayNextTutorialMessage and consumed as they
        /// are shown.
        /// </summary>
        Queue<string> firstTimePlayerMessages;
        XNATimer tutorialTimer;

        public UiManager(Game game, EventManager eventManager, ContentManager content, GraphicsDevice device, TextManager textManager, GameState gameLogic, GamePhysicsManager physicsManager, MissionManager missionManager)
            : base(game)
        {
            // A higher DrawOrder makes this component draw after lower-ordered drawable
            // components, keeping the HUD on top.
            this.DrawOrder = 100;
            m_eventManager = eventManager;
            m_missionManager = missionManager;
            m_gameLogic = gameLogic;
            m_textManager = textManager;
            m_device = device;
            m_content = content;
            m_physicsManager = physicsManager;

            m_spriteBatch = new SpriteBatch(m_device);
            // Transitions are laid out against the viewport captured here, so later viewport
            // changes are not seen by this helper.
            m_transitionHelper = new UITransitionHelper(device.Viewport, m_spriteBatch);

            m_miniMap = m_content.Load<Texture2D>(@"Textures\Map\minimap large");
            m_circleMask = m_content.Load<Texture2D>(@"Textures\Map\circle mask2");
            m_compassDial = m_content.Load<Texture2D>(@"Textures\Map\compass dial2");

            m_miniMapBlip = m_content.Load<Texture2D>(@"Textures\Map\mapicon small checkpoint");
            m_checkPointMission = m_content.Load<Texture2D>(@"Textures\Map\clock icon");
            m_accuracyMission = m_content.Load<Texture2D>(@"Textures\Map\bullseye icon");
            m_orbMission = m_content.Load<Texture2D>(@"Textures\Map\orbIcon");

            AccumulatingBonusList = new Dictionary<Bonus.BonusType, int>();

            // The combo background is only handed to the BonusHelper further down, so it is kept
            // in a local.
            var comboBg = m_content.Load<Texture2D>(@"Textures\ui\combo Background");
            comboCounterTex = content.Load<Texture2D>(@"Textures/ui/combo/combo plain");
            comboFont = content.Load<SpriteFont>(@"Fonts/nasa64num");

            R = content.Load<Texture2D>(@"Textures//ui//r");
            E = content.Load<Texture2D>(@"Textures//ui//e");
            A = content.Load<Texture2D>(@"Textures//ui//a");
            D = content.Load<Texture2D>(@"Textures//ui//d");
            Y = content.Load<Texture2D>(@"Textures//ui//y");
            Go = content.Load<Texture2D>(@"Textures//ui//go");
            readyStripe = content.Load<Texture2D>(@"Textures//ui//readystripe");
            m_comma = m_content.Load<Texture2D>(@"Fonts\timeComma");

            // Integer maths on the screen size: a 1280x720 screen gives an anchor of (128, 648),
            // 10% in from the left and 10% up from the bottom.
            Vector2 miniMapAnchor = new Vector2(10 * RescueChopperMain.ScreenWidth / 100, 90 * RescueChopperMain.ScreenHeight / 100);

            // Moving right by half the mask width and up by half its height puts the centre of the
            // circle here, so the mask's bottom-left corner lies on the anchor.
            m_miniMapMidPoint = miniMapAnchor + new Vector2(m_circleMask.Width / 2, -(m_circleMask.Height / 2));

            m_compassPosition = new Vector2(m_miniMapMidPoint.X - (m_circleMask.Width / 2), m_miniMapMidPoint.Y - (m_circleMask.Height / 2));
            m_miniMapPosition = new Vector2(m_miniMapMidPoint.X - (m_miniMap.Width / 2), m_miniMapMidPoint.Y - (m_miniMap.Height / 2));
            // The helper takes height before width for the banner, unlike the letter arguments.
            readyGoHelper = new ReadyGoHelper(R.Width, R.Height, readyStripe.Height, readyStripe.Width);

            // Handlers read m_bonusHelper when they run, not when subscribed, so it may be
            // assigned later in this constructor as long as no event fires before then.
            m_eventManager.Subscribe<CountdownFinish>(c =>
                {
                    // The GO texture is placed at the screen centre, using the top-left computed
                    // by GetOriginForCenteredTexture.
                    m_transitionHelper.CreateAndAddTexture(Go, GetOriginForCenteredTexture(Go), 100, 200, 2f, RenderParameterStore.GoLetterColor);
                });

            m_eventManager.Subscribe<CheckPointMissionCheckPointReached>(c =>
                {
                    m_bonusHelper.AddBonus(Bonus.BonusType.CheckpointReached);
                });

            m_eventManager.Subscribe<OrbCollected>(c =>
            {
                m_bonusHelper.AddBonus(Bonus.BonusType.OrbCollected);
            });

            m_eventManager.Subscribe<CheckPointMissionSuccessful>(c =>
                {
                    m_bonusHelper.AddBonus(Bonus.BonusType.CheckpointMissionSucceeded);
                });

            m_eventManager.Subscribe<OrbMissionSuccessful>(c =>
            {
                m_bonusHelper.AddBonus(Bonus.BonusType.OrbMissionSucceeded);
            });

            m_eventManager.Subscribe<RaceMissionSuccessful>(c =>
                {
                    m_bonusHelper.AddBonus(Bonus.BonusType.RaceMissionSucceeded);
                });

            m_eventManager.Subscribe<MissionStarted>(c =>
                {
                    // Time is only added to the main clock in Arcade mode, so the "+N" message
                    // is shown only there.
                    if (m_gameLogic.Mode != GameState.GameMode.Arcade) return;
                    // The "+N" text starts 50 right and 200 below the clock anchor and is then
                    // moved 200 up toward the clock.
                    var transInstance = m_transitionHelper.CreateAndAddString(m_textManager.FontMapper["nasaliza48"],
                                                         "+" + c.TimeToAddToMainClock,
                                                         timeAnchor + new Vector2(50, 200),
                                                         0, 500, 0f,
                                                         RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha));
                    transInstance.Movements.Add(new TransitionMovement(0, 500, new Vector2(0, -200)));
                });

            m_eventManager.Subscribe<MissionEnded>(c =>
                {
                    // The offset from the chopper's world position is applied before projection,
                    // so the "+N" text starts near the chopper on screen whatever the camera does.
                    Vector3 posChopper = m_physicsManager.CopterPhysicsBody.Position - new Vector3(3, 8, 0);

                    Vector3 screenspacePos = NickMathHelper.ScreenProject(posChopper, m_device.Viewport, m_view, m_projection, Matrix.Identity);

                    // Whole seconds left on the mission clock are truncated: 12.7 s shows "+12",
                    // and the same 12 is paid as a bonus of 12000 below.
                    var transInstance = m_transitionHelper.CreateAndAddString(m_textManager.FontMapper["nasaliza48"],
                                                         "+" + (int)m_gameLogic.MissionClock.TotalSeconds,
                                                         new Vector2(screenspacePos.X, screenspacePos.Y),
                                                         0, 500, 0f,
                                                         RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha));
                    // Slides the text 500 pixels to the right.
                    transInstance.Movements.Add(new TransitionMovement(0, 300, new Vector2(500, 0)));
                    m_bonusHelper.AddCustomBonus(Bonus.BonusType.MissionTimeRemaining, (int)m_gameLogic.MissionClock.TotalSeconds * 1000);
                });

            m_eventManager.Subscribe<MissionFailed>(c =>
            {
                // Measured so the text can be centred horizontally; it starts at y=1000, below a
                // 720-high screen.
                Vector2 failedTextSize = m_textManager.FontMapper["nasaliza48"].MeasureString("Mission Failed");

                Vector2 point = new Vector2(m_device.Viewport.Width / 2 - failedTextSize.X / 2, 1000);

                var transInstance = m_transitionHelper.CreateAndAddString(m_textManager.FontMapper["nasaliza48"],
                                                         "Mission Failed",
                                                         point,
                                                         1000, 1500, 0f,
                                                         RenderParameterStore.TimerColor);
                // Two upward movements of 700 pixels each carry the text onto the screen and then
                // off it again.
                transInstance.Movements.Add(new TransitionMovement(0, 200, new Vector2(0, -700)));
                transInstance.Movements.Add(new TransitionMovement(1000, 200, new Vector2(0, -700)));
            });

            // A duplicate start leaves an existing counter running instead of resetting it to 0.
            m_eventManager.Subscribe<AccumulatingBonusStart>(c =>
            {
                if (!AccumulatingBonusList.ContainsKey(c.BonusType))
                    AccumulatingBonusList.Add(c.BonusType, 0);
            });

            // Pays out the raw frame count for that type and closes the entry; an end without a
            // start is ignored.
            m_eventManager.Subscribe<AccumulatingBonusEnd>(c =>
                {
                    if (!AccumulatingBonusList.ContainsKey(c.BonusType)) return;
                    m_bonusHelper.AddCustomBonus(c.BonusType, AccumulatingBonusList[c.BonusType]);
                    AccumulatingBonusList.Remove(c.BonusType);
                });

            // While the in-zone race bonus is open, each combo change pays out the frames counted
            // so far times the current combo (120 frames at combo 3 pays 360) and restarts the
            // count at 0.
            m_eventManager.Subscribe<ComboIncrement>(c =>
                {
                    if (AccumulatingBonusList.ContainsKey(Bonus.BonusType.RaceMissionInZone))
                    {

                        m_bonusHelper.AddCustomBonus(Bonus.BonusType.RaceMissionInZone,
                                       AccumulatingBonusList[Bonus.BonusType.RaceMissionInZone] * m_gameLogic.CurrentCombo);


                        // Removing and re-adding the key resets the counter to 0 while keeping the
                        // entry open, so Draw keeps counting.
                        AccumulatingBonusList.Remove(Bonus.BonusType.RaceMissionInZone);
                        AccumulatingBonusList.Add(Bonus.BonusType.RaceMissionInZone, 0);
                    }
                });

            // Same payout and reset as the ComboIncrement handler, so the frames counted so far
            // are paid at the combo value read here.
            m_eventManager.Subscribe<ComboDecrement>(c =>
            {
                if (AccumulatingBonusList.ContainsKey(Bonus.BonusType.RaceMissionInZone))
                {

                    m_bonusHelper.AddCustomBonus(Bonus.BonusType.RaceMissionInZone,
                                   AccumulatingBonusList[Bonus.BonusType.RaceMissionInZone] * m_gameLogic.CurrentCombo);


                    AccumulatingBonusList.Remove(Bonus.BonusType.RaceMissionInZone);
                    AccumulatingBonusList.Add(Bonus.BonusType.RaceMissionInZone, 0);
                }
            });

            m_midPoint = new Vector2(RescueChopperMain.ScreenWidth / 2, RescueChopperMain.ScreenHeight / 2);
            // Created after the subscriptions above; the game state receives the same instance so
            // both sides add bonuses through one helper.
            m_bonusHelper = new BonusHelper(m_transitionHelper, m_textManager, m_eventManager, comboBg, m_gameLogic);
            m_gameLogic.InjectBonusHelper(m_bonusHelper);
            boostMeter = new BoostMeterComponent(new Vector2(1100, 500), m_device, m_content);
            boostMeter.LoadContent();

            // Drops every open counter without paying it out.
            m_eventManager.Subscribe<GameOverEvent>(c =>
                {
                    AccumulatingBonusList.Clear();
                });

            // Fires PlayNextTutorialMessage every 5000 ms while enabled; it is ticked only by Draw
            // through tutorialTimer.Update.
            tutorialTimer = new XNATimer(5000, PlayNextTutorialMessage);

            // Only trial mode starts the timer here, but Draw enables it on every unpaused frame,
            // so the trial check inside PlayNextTutorialMessage is what keeps full-game players
            // from seeing hints.
            if (Guide.IsTrialMode)
            {
                tutorialTimer.Enabled = true;
            }
            else
            {
                tutorialTimer.Enabled = false;
            }

            firstTimePlayerMessages = new Queue<string>();
            firstTimePlayerMessages.Enqueue("Welcome to Rotor");
            firstTimePlayerMessages.Enqueue("Time won't start until you take a challenge");
            firstTimePlayerMessages.Enqueue("Use the help menu for a full control list");
            firstTimePlayerMessages.Enqueue("Good luck and enjoy the game!");

            this.Game.Components.Add(this);
        }

        /// <summary>
        /// Shows the next queued hint, centred horizontally at y=800 and moved up by 500 as it
        /// appears and again as it leaves.
        /// </summary>
        private void PlayNextTutorialMessage()
        {
            if (!Guide.IsTrialMode) return;

            // Once the queue is empty the handler is unsubscribed, so Draw re-enabling the timer
            // afterwards no longer shows anything.
            if (firstTimePlayerMessages.Count == 0)
            {
                tutorialTimer.Enabled = false;
                tutorialTimer.XNATimerEventHandler -= PlayNextTutorialMessage;
                return;

            }

            var msg = firstTimePlayerMessages.Dequeue();
            Vector2 messageSize = m_textManager.MeasureString(msg, "nasaliza28");

            TransitionMovement lerpstart = new TransitionMovement(0, 500, new Vector2(0, -500));
            TransitionMovement lerpDisapear = new TransitionMovement(4000, 500, new Vector2(0, -500));

            var transInstance = m_transitionHelper.CreateAndAddString(m_textManager.FontMapper["nasaliza28"],
                                                                      msg,
                                                                      new Vector2(GraphicsDevice.Viewport.Width / 2 - messageSize.X / 2, 800),
                                                                      4000, 500, 0f,
                                                                      RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha));
            transInstance.Movements.Add(lerpstart);
            transInstance.Movements.Add(lerpDisapear);
        }

        /// <summary>
        /// Top-left that centres a texture on the screen, using integer division: a 200x100 texture
        /// on 1280x720 gives (540, 310).
        /// </summary>
        private Vector2 GetOriginForCenteredTexture(Texture2D tex)
        {
            return new Vector2(RescueChopperMain.ScreenWidth / 2 - tex.Width / 2, RescueChopperMain.ScreenHeight / 2 - tex.Height / 2);
        }

        /// <summary>
        /// Must be called with the current camera before Draw and the MissionEnded handler project
        /// world points onto the screen.
        /// </summary>
        public void SetViewAndProjectionMatrices(Matrix view, Matrix projection)
        {
            m_view = view;
            m_projection = projection;
        }

        /// <summary>
        /// Draw also advances the tutorial timer, the bonus helper and the transition helper, so
        /// their timing stops whenever this component is not drawn.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            // While paused the HUD fades out and hints stop; when unpaused it fades back in and
            // the timer restarts.
            if (m_gameLogic.Paused)
            {
                if (masterAlpha > 0)
                    masterAlpha -= 5;
                tutorialTimer.Enabled = false;
            }

            if (!m_gameLogic.Paused)
            {
                if (masterAlpha < 255)
                    masterAlpha += 5;
                tutorialTimer.Enabled = true;
            }

            // Scales the boost level into the meter's range: a level of 250 gives 0.5 and 500
            // gives 1.
            boostMeter.SetBoostMeter(m_gameLogic.ChopperBoostLevel / 500f);
            boostMeter.Draw(gameTime,masterAlpha);

            tutorialTimer.Update(gameTime);
            m_bonusHelper.Update(gameTime);

            m_spriteBatch.Begin(SpriteBlendMode.AlphaBlend);

            var circleMaskRect = new Rectangle((int)m_compassPosition.X, (int)m_compassPosition.Y, m_circleMask.Width, m_circleMask.Height);
            // Rectangle that places the whole map texture so the chopper's map pixel falls on
            // m_miniMapMidPoint; world X and Z are truncated to ints first.
            var miniMapRect = SetCentreOfMiniMapAroundChopper((int)m_physicsManager.CopterPhysicsBody.Position.X, (int)m_physicsManager.CopterPhysicsBody.Position.Z);

            var orientation = m_physicsManager.CopterPhysicsBody.Orientation;
            var forwardVec = orientation.Forward;
            // Flattening the forward vector to the ground plane makes the heading ignore pitch.
            forwardVec.Y = 0;
            forwardVec.Normalize();
            // Heading on the ground plane, shifted by a quarter turn; for example a forward of (1,
            // 0, 0) gives atan2(0, 1) = 0 and then -π/2.
            float headingAngle = (float)Math.Atan2(forwardVec.Z, forwardVec.X);
            headingAngle = headingAngle - MathHelper.PiOver2;

            int chopperMapX, chopperMapY;
            FetchMiniMapCoords((int)m_physicsManager.CopterPhysicsBody.Position.X, (int)m_physicsManager.CopterPhysicsBody.Position.Z, out chopperMapX, out chopperMapY);

            // Adding the chopper's map pixel back makes this rectangle's top-left equal
            // m_miniMapMidPoint; with that pixel as the draw origin, the map is drawn with the
            // chopper over the midpoint and rotates about it.
            var miniMapDrawRect = new Rectangle(miniMapRect.X + chopperMapX, miniMapRect.Y + chopperMapY, miniMapRect.Width, miniMapRect.Height);

            // The first batch is ended so the stencil states below can be set between batches.
            m_spriteBatch.End();
            var device = m_spriteBatch.GraphicsDevice;
            // lets just start with turning the stencil on
            device.RenderState.StencilEnable = true;

            // then set all places to 0
            device.Clear(ClearOptions.Stencil, Color.Black, 0, 0);

            // now start drawing to the texture
            m_spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);

            //turn off the color
            device.RenderState.ColorWriteChannels = ColorWriteChannels.None;
            // and set all place where the mask is drawn to be 1
            device.RenderState.StencilFunction = CompareFunction.Always;
            // Immediate sort mode draws each sprite as it is submitted, so render states changed
            // after Begin take effect for the draws that follow.
            device.RenderState.StencilPass = StencilOperation.Replace;
            device.RenderState.ReferenceStencil = 1;
            // now we actually draw the mask
            m_spriteBatch.Draw(m_circleMask, circleMaskRect, Color.White.ColorWithCustomAlpha(masterAlpha));

            m_spriteBatch.End();

            // now we want to turn on the color channels
            //Draw our sprite only where the stencil buffer is what we set it to (1)
            m_spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Immediate, SaveStateMode.SaveState);
            // Colour writes come back and the stencil test now passes only inside the circle drawn
            // above, clipping the map and its icons to that circle.
            device.RenderState.ColorWriteChannels = ColorWriteChannels.Red | ColorWriteChannels.Green | ColorWriteChannels.Blue | ColorWriteChannels.Alpha;
            device.RenderState.StencilFunction = CompareFunction.Equal;
            device.RenderState.ReferenceStencil = 1;
            // now we draw our stuff

            m_spriteBatch.Draw(m_miniMap, miniMapDrawRect, null, Color.White.ColorWithCustomAlpha(masterAlpha), -headingAngle, new Vector2(chopperMapX, chopperMapY), SpriteEffects.None, 0);
            // Icons go through the same stencil test, so those outside the circle are clipped
            // along with the map.
            RenderMiniMapItems(miniMapRect, headingAngle, chopperMapX, chopperMapY);

            m_spriteBatch.End();
            // Stencil is turned off before the compass rim and the rest of the HUD, which must not
            // be clipped to the circle.
            device.RenderState.StencilEnable = false;
            m_spriteBatch.Begin();
            // The dial is drawn about its own centre, placed on the circle centre, and rotated by
            // the same angle as the map so its markings turn with the heading.
            m_spriteBatch.Draw(m_compassDial, new Rectangle(circleMaskRect.X + m_circleMask.Width / 2, circleMaskRect.Y + m_circleMask.Width / 2, circleMaskRect.Width, circleMaskRect.Height), null, RenderParameterStore.MiniMapRim.ColorWithCustomAlpha(masterAlpha), -headingAngle, new Vector2(m_circleMask.Width / 2, m_circleMask.Height / 2), SpriteEffects.None, 0);

            // Math.Abs keeps the digits positive if TimeLeft goes negative; 1:05.456 is drawn as
            // "1", a comma image, "05" and "45".
            int minutesLeftOnTimer = Math.Abs(m_gameLogic.TimeLeft.Minutes);
            m_textManager.Add2DText(minutesLeftOnTimer.ToString(), timeAnchor, RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha), "nasa120numbers");
            // Each later part of the clock is offset by the measured width of the parts before it.
            float sizeOfMinutes = m_textManager.MeasureString(minutesLeftOnTimer.ToString(), "nasa120numbers").X;
            // The comma is centred on the right edge of the minutes and raised 10 pixels.
            m_spriteBatch.Draw(m_comma, timeAnchor + new Vector2(sizeOfMinutes - m_comma.Width / 2, -10), RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha));

            string secondsText = Math.Abs(m_gameLogic.TimeLeft.Seconds).ToString();
            // Seconds are padded to two digits, so 5 becomes "05".
            if (Math.Abs(m_gameLogic.TimeLeft.Seconds) < 10)
                secondsText = "0" + secondsText;

            m_textManager.Add2DText(secondsText, timeAnchor + new Vector2(sizeOfMinutes, 0), RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha), "nasa120numbers");
            float sizeOfSeconds = m_textManager.MeasureString(secondsText, "nasa120numbers").X;

            int millisecondsLeft = Math.Abs(m_gameLogic.TimeLeft.Milliseconds);
            string msTimeOnClock = millisecondsLeft.ToString("000");
            // The last digit is dropped, so 456 ms shows as "45" and 45 ms as "04".
            msTimeOnClock = msTimeOnClock.Remove(msTimeOnClock.Length - 1, 1);
            m_textManager.Add2DText(msTimeOnClock.ToString(), timeAnchor + new Vector2(sizeOfMinutes + sizeOfSeconds, 0), RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha), "nasa48numbers");


            // Mission clock drawn near the chopper on screen, projected from a point 5 units to
            // the chopper's right and 5 below it.
            if (m_gameLogic.InMission)
            {
                //draw the countdown clock
                var timerPosition = m_physicsManager.CopterPhysicsBody.Position - m_physicsManager.CopterPhysicsBody.Orientation.Left * 5 -
                                m_physicsManager.CopterPhysicsBody.Orientation.Up * 5;
                var screenPos = NickMathHelper.ScreenProject(timerPosition, m_device.Viewport, m_view, m_projection, Matrix.Identity);
                m_textManager.Add2DText(((int)m_gameLogic.MissionClock.TotalSeconds).ToString(), new Vector2(screenPos.X, screenPos.Y), RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha), "nasa48numbers");
                if (m_missionManager.ActiveMission is OrbMission)
                {
                    OrbMission orbMission = m_missionManager.ActiveMission as OrbMission;

                    timerPosition = m_physicsManager.CopterPhysicsBody.Position - m_physicsManager.CopterPhysicsBody.Orientation.Left * 5 -
                            m_physicsManager.CopterPhysicsBody.Orientation.Up * 10;

                    // The orb count is placed 42 pixels above the projected mission clock.
                    m_textManager.Add2DText("orbs " + orbMission.m_numberRequiredToCollect, new Vector2(screenPos.X, screenPos.Y - 42), RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha), "nasa28tex");
                }
            }

            // The score is zero-padded to 10 digits, so 1234 becomes "0000001234"; with more than
            // 10 digits the loop adds no padding.
            int digitCount = NickMathHelper.GetIntegerDigitCount(m_gameLogic.Score);
            StringBuilder sb = new StringBuilder();
            int paddingCount = 10 - digitCount;
            for (int i = 0; i < paddingCount; i++)
            {
                sb.Append("0");
            }

            sb.Append(m_gameLogic.Score.ToString());
            float scoreWidth = m_textManager.MeasureString(sb.ToString(), "nasa48numbers").X;
            // Right-aligned so its right edge sits timeAnchor.X pixels from the right of the
            // screen.
            m_textManager.Add2DText(sb.ToString(), new Vector2(RescueChopperMain.ScreenWidth - timeAnchor.X, timeAnchor.Y) - new Vector2(scoreWidth, 0), RenderParameterStore.ScoreColor.ColorWithCustomAlpha(masterAlpha), "nasa48numbers");

            // The READY banner shows for an active mission only until its start delay has
            // finished.
            if (m_missionManager.ActiveMission != null)
            {
                Mission activeMission = m_missionManager.ActiveMission;
                if (!activeMission.StartDelayFinished)
                {
                    Color bannerColor = RenderParameterStore.ColourOne.ColorWithCustomAlpha(masterAlpha);
                    Color letterColor = RenderParameterStore.ColourThree.ColorWithCustomAlpha(masterAlpha);
                    float spacingClosed = 150.0f;
                    int delayDuration = 1000;
                    int delayLeft = (int)activeMission.StartDelay.TotalMilliseconds;
                    // StartDelay counts down from 1000 ms, so lerpValue goes from 0 when the start
                    // delay begins to 1 when it runs out. So the banner fades from clear to
                    // opaque, and the letter spacing closes from 200 to 50: at 500 ms the spacing
                    // is 125 and alpha is 127.
                    int delayPassed = delayDuration - delayLeft;
                    float lerpValue = (float)delayPassed / delayDuration;

                    float lerpAlpha = 255f * lerpValue;
                    bannerColor.A = (byte)lerpAlpha;
                    letterColor.A = (byte)lerpAlpha;

                    // Letter positions depend on CurrentSpacing, so they are recalculated after
                    // every change to it.
                    readyGoHelper.CurrentSpacing = ReadyGoHelper.StartSpacing - lerpValue*spacingClosed;

                    readyGoHelper.CalculateLetterPositions();

                    m_spriteBatch.Draw(readyStripe, readyGoHelper.BannerPoint, bannerColor);
                    m_spriteBatch.Draw(R, readyGoHelper.Rstart, letterColor);
                    m_spriteBatch.Draw(E, readyGoHelper.Estart, letterColor);
                    m_spriteBatch.Draw(A, readyGoHelper.Astart, letterColor);
                    m_spriteBatch.Draw(D, readyGoHelper.Dstart, letterColor);
                    m_spriteBatch.Draw(Y, readyGoHelper.Ystart, letterColor);
                }
            }

            // Drawn inside the same batch as the clock images, before it ends.
            DrawComboCounter(m_spriteBatch, m_gameLogic.CurrentCombo);
            m_spriteBatch.End();

            if (AccumulatingBonusList.Count > 0)
            {
                // Keys are copied to a list because writing a value through the indexer while
                // enumerating the dictionary's own Keys would throw.
                foreach (var bonus in new List<Bonus.BonusType>(AccumulatingBonusList.Keys))
                {
                    // Each open counter rises by one per drawn frame, so its value counts frames,
                    // not time.
                    AccumulatingBonusList[bonus]++;
                    string drawStr = Bonus.BonusMessages[bonus] + ":" +
                                     AccumulatingBonusList[bonus];

                    // Measured against a fixed ": 10" instead of the live value, so the text does
                    // not shift as the count grows.
                    Vector2 bonusTextSize = m_textManager.MeasureString(Bonus.BonusMessages[bonus] + ": 10", "nasaliza28");
                    // Every open counter is centred 50 pixels above the screen centre, at half of
                    // the current HUD opacity.
                    Vector2 bonusTextPosition = m_midPoint - new Vector2(0, 50) - bonusTextSize / 2;
                    m_textManager.Add2DText(drawStr, bonusTextPosition, RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha / 2), "nasaliza28");
                }
            }

            // Runs after the sprite batch has ended and before the text manager draws, once per
            // frame.
            m_transitionHelper.Update(gameTime);
            // Called last, after every Add2DText call in this method.
            m_textManager.Draw();
        }

        /// <summary>
        /// The combo number is drawn at half scale, turned -15 degrees about the bottom centre of
        /// its measured text; nothing is drawn at combo 0.
        /// </summary>
        private void DrawComboCounter(SpriteBatch spriteBatch, int combo)
        {
            Vector2 counterPosition = new Vector2(680, 50);

            float theta = MathHelper.ToRadians(-15);

            if (combo == 0) return;
            Vector2 size = comboFont.MeasureString(combo.ToString());
            Vector2 rotationPoint = new Vector2(size.X / 2f, size.Y);
            spriteBatch.Draw(comboCounterTex, counterPosition + new Vector2(28, 15), null,
                             RenderParameterStore.MenuText.ColorWithCustomAlpha(masterAlpha), 0, Vector2.Zero,
                             0.75f, SpriteEffects.None, 0.5f);
            spriteBatch.DrawString(comboFont, combo.ToString(), counterPosition + new Vector2(72, 72), RenderParameterStore.MenuText.ColorWithCustomAlpha(masterAlpha),
                                   theta, rotationPoint, 0.5f, SpriteEffects.None, 1);
        }

        /// <summary>
        /// Icons for missions that can be started are drawn at their start points, 32x32 and
        /// centred there; the active mission then adds its own blips.
        /// </summary>
        private void RenderMiniMapItems(Rectangle miniMapRec, float headingAngle, int chopperMapX, int chopperMapY)
        {
            int screenPosX;
            int screenPosY;

            foreach (Mission mission in m_missionManager.ReturnListOfPotentialMissions())
            {
                CalculateMiniMapPositionForRendering(ref miniMapRec, headingAngle, chopperMapX, chopperMapY, mission.StartPoint, out screenPosX, out screenPosY);
                Rectangle missionIconRectangle = new Rectangle(screenPosX - 16, screenPosY - 16, 32, 32);
                // The type checks are separate ifs, so a mission of any other type gets no icon.
                if (mission.MissionType == MissionType.Checkpoint)
                {
                    m_spriteBatch.Draw(m_checkPointMission, missionIconRectangle, RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha));
                }
                if (mission.MissionType == MissionType.Race)
                {
                    m_spriteBatch.Draw(m_accuracyMission, missionIconRectangle, RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha));
                }
                if (mission.MissionType == MissionType.Orb)
                {
                    m_spriteBatch.Draw(m_orbMission, missionIconRectangle, RenderParameterStore.TimerColor.ColorWithCustomAlpha(masterAlpha));
                }
            }

            if (m_missionManager.ActiveMission is CheckpointMission)
            {
                int counter = 0;
                foreach (Vector3 checkpoint in ((CheckpointMission)m_missionManager.ActiveMission).RemainingWayPoints)
                {
                    int newScreenX;
                    int newScreenY;

                    CalculateMiniMapPositionForRendering(ref miniMapRec, headingAngle, chopperMapX, chopperMapY,
                                                         checkpoint, out newScreenX, out newScreenY);

                    Vector2 blipPosition = new Vector2(newScreenX - m_miniMapBlip.Width / 2, newScreenY - m_miniMapBlip.Height / 2);

                    // The first remaining waypoint is coloured differently from the rest, marking
                    // the next one to reach.
                    Color blipColor;
                    if (counter == 0)
                        blipColor = RenderParameterStore.ColourThree;
                    else
                        blipColor = RenderParameterStore.ColourOne;

                    m_spriteBatch.Draw(m_miniMapBlip, blipPosition, blipColor.ColorWithCustomAlpha(masterAlpha));
                    counter++;
                }
            }

            // Every orb collection point is drawn in the same colour.
            if (m_missionManager.ActiveMission is OrbMission)
            {
                foreach (Vector3 collectionPoint in ((OrbMission)m_missionManager.ActiveMission).m_collectionPoints)
                {
                    int newScreenX;
                    int newScreenY;

                    CalculateMiniMapPositionForRendering(ref miniMapRec, headingAngle, chopperMapX, chopperMapY,
                                                         collectionPoint, out newScreenX, out newScreenY);

                    Vector2 blipPosition = new Vector2(newScreenX - m_miniMapBlip.Width / 2, newScreenY - m_miniMapBlip.Height / 2);

                    m_spriteBatch.Draw(m_miniMapBlip, blipPosition, RenderParameterStore.ColourThree.ColorWithCustomAlpha(masterAlpha));
                }
            }
        }

        /// <summary>
        /// Maps a world point to the rotated minimap on screen: converts to map pixels, subtracts
        /// the chopper's pixel, rotates by -miniMapRotation as the map sprite is rotated, then adds
        /// the chopper's pixel back. The rectangle is taken by ref but only read.
        /// </summary>
        private void CalculateMiniMapPositionForRendering(ref Rectangle miniMapRec, float miniMapRotation, int currentCenterOfMapX, int currentCenterOfMapY, Vector3 worldPosition, out int rotatedX, out int rotatedY)
        {
            int pointMiniMapX, pointMiniMapY;
            FetchMiniMapCoords((int)worldPosition.X, (int)worldPosition.Z, out pointMiniMapX, out pointMiniMapY);

            int screenPosX = miniMapRec.X + pointMiniMapX;
            int screenPosY = miniMapRec.Y + pointMiniMapY;

            // These equal m_miniMapMidPoint, since the rectangle was placed so the chopper's pixel
            // lands there.
            int screenCentreX = miniMapRec.X + currentCenterOfMapX;
            int screenCentreY = miniMapRec.Y + currentCenterOfMapY;

            screenPosX -= screenCentreX;
            screenPosY -= screenCentreY;

            // Standard 2D rotation in screen space; with -miniMapRotation equal to π/2, an offset
            // of (10, 0) becomes (0, 10), and int truncation drops the tiny float error from
            // cos(π/2).
            rotatedX = (int)(screenPosX * (float)Math.Cos(-miniMapRotation) - screenPosY * (float)Math.Sin(-miniMapRotation));
            rotatedY = (int)(screenPosX * (float)Math.Sin(-miniMapRotation) + screenPosY * (float)Math.Cos(-miniMapRotation));

            rotatedX = rotatedX + screenCentreX;
            rotatedY = rotatedY + screenCentreY;
        }

        /// <summary>
        /// Positions the map texture so that the chopper's map pixel sits exactly on
        /// m_miniMapMidPoint.
        /// </summary>
        private Rectangle SetCentreOfMiniMapAroundChopper(int chopperX, int chopperZ)
        {
            var miniMapRect = new Rectangle((int)m_miniMapPosition.X, (int)m_miniMapPosition.Y, m_miniMap.Width, m_miniMap.Height);
            int miniMapX, miniMapY;
            FetchMiniMapCoords(chopperX, chopperZ, out miniMapX, out miniMapY);
            miniMapRect.X = (int)m_miniMapMidPoint.X - miniMapX;
            miniMapRect.Y = (int)m_miniMapMidPoint.Y - miniMapY;
            return miniMapRect;
        }

        /// <summary>
        /// Converts world X and Z into minimap texture pixels, treating the terrain as 13357 units
        /// wide and centred on the world origin. World X is negated, so larger X moves left on the
        /// map, and larger Z moves up. World (0, 0) becomes 6678 units in on both axes after
        /// truncation, times pixelsPerUnit, which is about half the map width.
        /// </summary>
        private void FetchMiniMapCoords(int realWorldX, int realWorldZ, out int miniMapX, out int miniMapY)
        {
            float terrainSize = 13357;
            // Pixels per world unit, taken from the map's width and used for both axes.
            float pixelsPerUnit = m_miniMap.Width / terrainSize;

            realWorldX = (int)(-realWorldX + (terrainSize / 2.0f));
            realWorldZ = (int)((terrainSize / 2.0f) - realWorldZ);

            miniMapX = (int)(realWorldX * pixelsPerUnit);
            miniMapY = (int)(realWorldZ * pixelsPerUnit);
        }

        private Vector2 GetDesiredStringPoint(Vector2 desiredMidPoint, string label, string font)
        {
            Vector2 textSize = m_textManager.MeasureString(label, "arial");
            return desiredMidPoint - textSize / 2;
        }

        /// <summary>
        /// Detaches the HUD: it leaves the game's component list and is disposed, and its physics
        /// manager reference is cleared.
        /// </summary>
        internal void Remove()
        {
            m_physicsManager = null;
            this.Game.Components.Remove(this);
            this.Dispose();
        }

        /// <summary>
        /// Lays out the five READY letters around the screen centre: A is centred, E and D sit one
        /// CurrentSpacing to either side, and R and Y sit two spacings out.
        /// </summary>
        private class ReadyGoHelper
        {
            private Vector2 midPoint;
            private int letterWidth;
            private int letterHeight;
            /// <summary>
            /// The spacing used before Draw starts narrowing it; Draw subtracts up to 150 from it.
            /// </summary>
            public const float StartSpacing = 200.0f;


            public byte Alpha { get; set; }
            public Vector2 Rstart { get; set; }
            public Vector2 Estart { get; set; }
            public Vector2 Astart { get; set; }
            public Vector2 Dstart { get; set; }
            public Vector2 Ystart { get; set; }
            public Vector2 BannerPoint { get; private set; }

            public float CurrentSpacing { get; set; }

            public ReadyGoHelper(int letterWidth, int letterHeight, int bannerHeight, int bannerWidth)
            {
                SetUpInitialValues(letterWidth, letterHeight, bannerHeight, bannerWidth);
            }

            /// <summary>
            /// The banner is centred on the screen once here; only the letter positions change
            /// afterwards.
            /// </summary>
            private void SetUpInitialValues(int letterWidth, int letterHeight, int bannerHeight, int bannerWidth)
            {
                Alpha = 0;
                CurrentSpacing = StartSpacing;
                this.letterWidth = letterWidth;
                this.letterHeight = letterHeight;
                BannerPoint = new Vector2(RescueChopperMain.ScreenWidth / 2 - bannerWidth / 2, RescueChopperMain.ScreenHeight / 2 - bannerHeight / 2);
                midPoint = new Vector2(RescueChopperMain.ScreenWidth / 2, RescueChopperMain.ScreenHeight / 2);
                CalculateLetterPositions();
            }

            /// <summary>
            /// With a spacing of 200 and letters 100 wide on a 1280-wide screen, R starts at x =
            /// 640 - 400 - 50 = 190 and Y at 640 + 400 - 50 = 990.
            /// </summary>
            public void CalculateLetterPositions()
            {
                Rstart = new Vector2(midPoint.X - 2 * CurrentSpacing - letterWidth / 2, midPoint.Y - letterHeight / 2f);
                Estart = new Vector2(midPoint.X - CurrentSpacing - letterWidth / 2, midPoint.Y - letterHeight / 2f);
                Astart = new Vector2(midPoint.X - 0.5f * letterWidth, midPoint.Y - letterHeight / 2f);
                // Subtracting a negated spacing puts D and Y to the right of the centre, mirroring
                // E and R.
                Dstart = new Vector2(midPoint.X - (-CurrentSpacing) - letterWidth / 2, midPoint.Y - letterHeight / 2f);
                Ystart = new Vector2(midPoint.X - (-2 * CurrentSpacing) - letterWidth / 2, midPoint.Y - letterHeight / 2f);
            }
        }
    }
}
