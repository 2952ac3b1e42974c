/*
 * Shows score bonuses as text pop-ups that rise into a column of slots near the top right, pays
 * each one out when it leaves the top slot, and flashes combo changes. AddBonus and AddCustomBonus
 * build a pop-up, set its movements and queue it with its amount. Update moves queued pop-ups into
 * BonusesInPlay and retires each one that has risen above the first slot, sending its amount times
 * the current combo as an IncrementScoreEvent and shifting the rest up a slot. currentSlot is the
 * shared cursor for the next free slot: adding moves it down and retiring moves it back. The
 * constructor's subscriptions reset mission score tracking and show combo messages.
 */
using System;
using System.Collections.Generic;
using CyreDex.Helper;
using Microsoft.Xna.Framework.Graphics;
using CyreDex.Rendering;
using CyreDex.Extension;
using Microsoft.Xna.Framework;
using BonusType = RescueChopper.Bonus.BonusType;
using CyreDex.Events;
using RescueChopper.Missions;
using RescueChopper.GameStateAndEvents;

namespace RescueChopper.Rendering
{
    /// <summary>
    /// the class that shows the bonuses coming up at the top right of th screen
    /// </summary>
    public class BonusHelper
    {


        UITransitionHelper m_transitionHelper;
        TextManager m_textManager;

        /// <summary>
        /// Holds pop-ups created since the last Update; Update moves them into BonusesInPlay and
        /// clears this.
        /// </summary>
        public Dictionary<TextureTransitionInstances, BonusType> BonusesToAdd { get; set; }
        public Dictionary<TextureTransitionInstances, BonusType> BonusesInPlay { get; set; }
        /// <summary>
        /// Pop-ups to retire are collected during the scan and removed afterwards, because a
        /// dictionary cannot be changed while its keys are being enumerated.
        /// </summary>
        public List<TextureTransitionInstances> BonusesToRemove { get; set; } 
        // The amount each pop-up shows, which is what it pays.
        Dictionary<TextureTransitionInstances, int> bonusAmounts = new Dictionary<TextureTransitionInstances, int>();

        
        /// <summary>
        /// The vertical spacing between stacked pop-ups, set to 25 in the constructor.
        /// </summary>
        float slotSize;
        Vector2 firstSlot;
        
        Vector2 currentSlot;
        Vector2 appearancePoint;


        EventManager m_eventManager;

        Texture2D m_comboBackground;
        /// <summary>
        /// The pop-up for which the combo background was last shown; setting it back to null lets
        /// the next pop-up that reaches the first slot show the background again.
        /// </summary>
        TextureTransitionInstances instanceInFirstSlot;
        GameState m_gameState;

        Vector2 comboUpDownPoint;


        Vector2 comboPoint;

        /// <summary>
        /// Passed to CreateString for each bonus pop-up as its time before fading and its fade
        /// length.
        /// </summary>
        int beforeFadeTime = 4000;
        int fadeDuration = 2000;

        /// <summary>
        /// The sum of paid scores of mission bonus types since the last MissionStarted event; it is
        /// compared with the stored best when the time bonus is paid.
        /// </summary>
        int missionScoreTrack = 0;
        MissionType currentMissionType;

        public BonusHelper(UITransitionHelper transitionHelper, TextManager textManager, EventManager eventManager, Texture2D comboBackground, GameState gameState)
        {
            m_transitionHelper = transitionHelper;
            m_textManager = textManager;

            BonusesToAdd = new Dictionary<TextureTransitionInstances, BonusType>();
            BonusesInPlay = new Dictionary<TextureTransitionInstances, BonusType>();
            BonusesToRemove = new List<TextureTransitionInstances>();
            slotSize = 25;
            // The first slot sits 300 pixels in from the right edge at Y 115, and pop-ups appear
            // 400 below it, at Y 515.
            firstSlot = new Vector2(RescueChopperMain.ScreenWidth - 300, 115);
            appearancePoint = firstSlot + new Vector2(0, 400);
            
            currentSlot = firstSlot;


            m_eventManager = eventManager;
            m_comboBackground = comboBackground;
            m_gameState = gameState;

            comboUpDownPoint = new Vector2(RescueChopperMain.ScreenWidth / 2, 100);

            comboPoint = new Vector2(RescueChopperMain.ScreenWidth / 2, 100);

           


            // Resets the running mission score, so each mission's best-score check counts only its
            // own bonuses.
            m_eventManager.Subscribe<MissionStarted>((m) => { 
                currentMissionType = m.MissionType;
                missionScoreTrack = 0;
            });

            m_eventManager.Subscribe<ComboDecrement>((c) =>
                {
                    Vector2 size = m_textManager.MeasureString("COMBO DOWN!", "nasaliza28");
                    // Zeroing the height makes size / 2 centre the text horizontally only.
                    size.Y = 0;
                    // A shadow copy, offset by one pixel and with alpha 100, sits under the
                    // coloured text; both copies then get the same 100-pixel movement, down here
                    // and up for COMBO UP!.
                    TextureTransitionInstances shadow = m_transitionHelper.CreateAndAddString(m_textManager.FontMapper["nasaliza28"], "COMBO DOWN!", comboUpDownPoint + Vector2.One - size / 2, 0, 500, 0.0f, Color.Black.ColorWithCustomAlpha(100));
                    shadow.Movements.Add(new TransitionMovement(0, 100, new Vector2(0, 100)));

                    TextureTransitionInstances original = m_transitionHelper.CreateAndAddString(m_textManager.FontMapper["nasaliza28"], "COMBO DOWN!", comboUpDownPoint - size / 2, 0, 500, 0.0f, new Color(RenderParameterStore.KulerHighlight.X, RenderParameterStore.KulerHighlight.Y, RenderParameterStore.KulerHighlight.Z, 1.0f));
                    original.Movements.Add(new TransitionMovement(0, 100, new Vector2(0, 100)));
                });

            m_eventManager.Subscribe<ComboIncrement>((c) =>
                {
                    Vector2 size = m_textManager.MeasureString("COMBO UP!", "nasaliza28");
                    size.Y = 0;
                    TextureTransitionInstances shadow = m_transitionHelper.CreateAndAddString(m_textManager.FontMapper["nasaliza28"], "COMBO UP!", comboUpDownPoint + Vector2.One - size / 2, 0, 500, 0.0f, Color.Black.ColorWithCustomAlpha(100));
                    shadow.Movements.Add(new TransitionMovement(0, 100, new Vector2(0, -100)));

                    TextureTransitionInstances original = m_transitionHelper.CreateAndAddString(m_textManager.FontMapper["nasaliza28"], "COMBO UP!", comboUpDownPoint - size / 2, 0, 500, 0.0f, new Color(RenderParameterStore.KulerHighlight.X, RenderParameterStore.KulerHighlight.Y, RenderParameterStore.KulerHighlight.Z, 1.0f));
                    original.Movements.Add(new TransitionMovement(0, 100, new Vector2(0, -100)));
                });
        }

        public void AddBonus(BonusType type)
        {

            // The message is the bonus name, a colon and the current shared amount for that type.
            string message = Bonus.BonusMessages[type] + ":" + Bonus.BonusAmounts[type];

            Vector2 size = m_textManager.MeasureString(message, "nasaliza16");

            

            // The pop-up is centred horizontally on the appearance point by subtracting half the
            // measured width.
            TextureTransitionInstances instance = m_transitionHelper.CreateString(m_textManager.FontMapper["nasaliza16"], message, appearancePoint - new Vector2(size.X / 2, 0), beforeFadeTime, fadeDuration, 0.0f, RenderParameterStore.ScoreColor);
            CalculateMovements(instance);

           
            BonusesToAdd.Add(instance, type);
            bonusAmounts.Add(instance, Bonus.BonusAmounts[type]);
        }


        /// <summary>
        /// use this method to add bonusses with custom amounts, also sets the amount used for this bonus type
        /// </summary>
        /// <param name="type"></param>
        /// <param name="amount"></param>
        public void AddCustomBonus(BonusType type, int amount)
        {

            string message = Bonus.BonusMessages[type] + ":" + amount;

            Vector2 size = m_textManager.MeasureString(message, "nasaliza16");



            TextureTransitionInstances instance = m_transitionHelper.CreateString(m_textManager.FontMapper["nasaliza16"], message, appearancePoint - new Vector2(size.X / 2, 0), beforeFadeTime, fadeDuration, 0.0f, RenderParameterStore.ScoreColor);
            CalculateMovements(instance);

            // Overwrites the shared amount for this type, so later AddBonus calls for the same
            // type show and pay this amount; pop-ups already queued keep their own.
            Bonus.BonusAmounts[type] = amount;
            BonusesToAdd.Add(instance, type);
            bonusAmounts.Add(instance, amount);
        }


        void CalculateMovements(TextureTransitionInstances bonusNotification)
        {

            // This is the offset from the pop-up's start Y to the current slot. Example: the first
            // pop-up starts at Y 515 and the slot is at Y 115, giving (0, -400); the next one
            // targets Y 140 and gets (0, -375).
            Vector2 totalMovement = new Vector2(0, -(bonusNotification.Position.Y - currentSlot.Y));
            bonusNotification.Movements.Add(new TransitionMovement(0, 400, totalMovement));

            // A second upward movement, ten times the first offset, is added with 2000 as its
            // first argument. Update retires a pop-up once it is above the first slot.
            bonusNotification.Movements.Add(new TransitionMovement(2000, 400, totalMovement * 10));

            
            // Reserves this slot, so the next pop-up aims one slotSize lower on screen.
            currentSlot.Y += slotSize;
        }


        public void Update(GameTime gameTime)
        {

            foreach (TextureTransitionInstances popUp in BonusesToAdd.Keys)
            {
                // The pop-up joins the transition helper's fade list only now, at the same time as
                // it moves into play.
                m_transitionHelper.TexturesToFade.Add(popUp);
                BonusesInPlay.Add(popUp, BonusesToAdd[popUp]);
            }
            BonusesToAdd.Clear();

            foreach (TextureTransitionInstances popUp in BonusesInPlay.Keys)
            {
                // Shows the combo background when a pop-up's Y exactly equals the first slot's Y
                // and none is recorded.
                if (popUp.Position.Y == firstSlot.Y && instanceInFirstSlot == null)
                {
                    instanceInFirstSlot = popUp;
                    m_transitionHelper.CreateAndAddTexture(m_comboBackground, firstSlot - new Vector2(m_comboBackground.Width / 2, -5), 500, 500, 0.0f, new Color(RenderParameterStore.KulerMain.X, RenderParameterStore.KulerMain.Y, RenderParameterStore.KulerMain.Z, 1.0f) );
                }

                // A Y smaller than the first slot's means the pop-up has moved above it, and this
                // is where it is paid out.
                if (popUp.Position.Y < firstSlot.Y)
                {
                   

                    instanceInFirstSlot = null;


                    BonusesToRemove.Add(popUp);
                    // Frees one slot, so the next new pop-up targets one slot higher, matching the
                    // upward shift given to the others below.
                    currentSlot.Y -= slotSize;

                    //calculate the score update
                    int scoreToAdd = bonusAmounts[popUp] * m_gameState.CurrentCombo;
                    // another way to increment base score

                    m_eventManager.Send<IncrementScoreEvent>(new IncrementScoreEvent { ScoreToAdd = scoreToAdd });

                    // Checkpoint, race and orb bonuses add to missionScoreTrack.
                    // MissionTimeRemaining also adds, then stores the total as the best for the
                    // current mission type if it beats the stored best. Example: checkpoint
                    // payouts of 300 and 200 followed by a 100 time bonus give 600, stored if
                    // above BestCheckPointScore.
                    BonusType type = BonusesInPlay[popUp];


                    if (type == BonusType.CheckpointReached || type == BonusType.CheckpointMissionSucceeded)
                    {
                        missionScoreTrack += scoreToAdd;
                    }

                    if (type == BonusType.RaceMissionInZone || type == BonusType.RaceMissionSucceeded)
                    {
                        missionScoreTrack += scoreToAdd;
                    }

                    if (type == BonusType.OrbCollected || type == BonusType.OrbMissionSucceeded)
                    {
                        missionScoreTrack += scoreToAdd;
                    }

                    if (type == BonusType.MissionTimeRemaining)
                    {
                        missionScoreTrack += scoreToAdd;
                        if (currentMissionType == MissionType.Checkpoint && missionScoreTrack > GameStatisticsManager.CurrentGameData.BestCheckPointScore)
                        {
                            GameStatisticsManager.CurrentGameData.BestCheckPointScore = missionScoreTrack;
                        }

                        if (currentMissionType == MissionType.Race && missionScoreTrack > GameStatisticsManager.CurrentGameData.BestAccuracyPointScore)
                        {
                            GameStatisticsManager.CurrentGameData.BestAccuracyPointScore = missionScoreTrack;
                        }

                        if (currentMissionType == MissionType.Orb && missionScoreTrack > GameStatisticsManager.CurrentGameData.BestOrbPointScore)
                        {
                            GameStatisticsManager.CurrentGameData.BestOrbPointScore = missionScoreTrack;
                        }

                    }
                    
                    // Every other pop-up gets a movement one slotSize upward, closing the gap left
                    // by the retired one.
                    foreach (TextureTransitionInstances instance in BonusesInPlay.Keys)
                    {
                        if(instance != popUp)
                            instance.Movements.Add(new TransitionMovement(0, 50, new Vector2(0,-slotSize)));

                    }


                    
                    


                }


            }

            // Deferred removal, which also drops the stored amount so bonusAmounts only tracks
            // pop-ups in play.
            foreach (TextureTransitionInstances popUp in BonusesToRemove)
            {
                BonusesInPlay.Remove(popUp);
                bonusAmounts.Remove(popUp);
            }

            BonusesToRemove.Clear();
        }

        /// <summary>
        /// Sums amount times the current combo over pop-ups in play. Nothing is sent or removed,
        /// and pop-ups added since the last Update are not counted.
        /// </summary>
        public int CalculateOutstandingBonusesForGameEnd()
        {
            int scoreTotal = 0;


            foreach (TextureTransitionInstances popUp in BonusesInPlay.Keys)
            {
                scoreTotal += bonusAmounts[popUp] * m_gameState.CurrentCombo;
            }

            return(scoreTotal);
        }

    }
}
