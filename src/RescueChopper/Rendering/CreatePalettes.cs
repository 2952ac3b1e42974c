/*
 * Builds a fixed, ordered list of named three-colour palettes, tracks which one is selected, and
 * pushes the selected palette's colours into RenderParameterStore. SetPalette applies a palette by
 * name: with instant it writes the kuler and HUD colours straight into the store, and otherwise it
 * only records them as targets in fields. Update, called each frame, then eases the store toward
 * those targets. Menu colours and ColourOne to ColourThree are always written at once. Event
 * subscriptions, the next/previous/remove methods and the startup call all route through
 * SetPalette. SetPalette also records the choice in OptionsManager when options are loaded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using CyreDex;
using Microsoft.Xna.Framework.Storage;
using System.Xml.Serialization;
using System.Xml.Schema;
using RescueChopper.GameStateAndEvents;
using CyreDex.Events;

namespace RescueChopper.Rendering
{
    public class CreatePalettes
    {
        /// <summary>
        /// List order is the cycling order for next and previous. CurrentPalette indexes this list
        /// directly, so the list must stay non-empty and currentPaletteIndex must stay in range.
        /// </summary>
        List<Palette> palettes = new List<Palette>();

        private EventManager eventManager;
        private int currentPaletteIndex = 0;

        private Color colorOne;
        private Color colorTwo;
        private Color colorThree;

        /// <summary>
        /// These are the target values that Update lerps the matching RenderParameterStore entries
        /// toward. They are not the values currently shown.
        /// </summary>
        private Vector4 kulerBase;
        private Vector4 kulerMain;
        private Vector4 kulerHighlight;

        /// <summary>
        /// HUD targets, which are faded the same way as the kuler targets.
        /// </summary>
        private Color timerColor;
        private Color scoreColor;
        private Color miniMapRim;

        private RescueChopperMain main;

        public List<Palette> Palettes { get { return palettes; } }

        public Palette CurrentPalette { get { return palettes[currentPaletteIndex]; } }
        public int CurrentIndex { get { return currentPaletteIndex; } }

        public CreatePalettes(EventManager eventManager,RescueChopperMain mainGame)
        {
            this.eventManager = eventManager;
            this.main = mainGame;

            // The next-palette handler ignores the event data. The set-palette handler passes only
            // the name with instant false, so palette changes made through events fade in through
            // Update.
            eventManager.Subscribe<SetNextPaletteEvent>((x) => SetNextPalette());
            eventManager.Subscribe<SetPaletteEvent>((x) => SetPalette(x.PaletteName,false));

            // In every palette, slot 0 feeds KulerMain and the menu background, slot 1 feeds
            // KulerBase, and slot 2 feeds KulerHighlight and all three HUD colours. This mapping
            // comes from SetPalette.
            Palette blankCanvas = new Palette("blank canvas");
            blankCanvas.SetColor(0, 255, 255, 255);
            blankCanvas.SetColor(1, 215, 215, 215);
            blankCanvas.SetColor(2, 185, 185, 185);
            palettes.Add(blankCanvas);

            Palette aBitOfFaith = new Palette("a bit of faith");
            aBitOfFaith.SetColor(0, 255, 255, 255);
            aBitOfFaith.SetColor(1, 215, 215, 215);
            // The byte and hex SetColor overloads can be mixed within one palette. A hex string
            // must hold at least six hex digits and no leading '#'.
            aBitOfFaith.SetColor(2, "a3384b");
            palettes.Add(aBitOfFaith);

            Palette lightAutumn = new Palette("lightautumn", 
                "f1fc89", 
                "ebc77e", 
                "9e6d57");
            
            palettes.Add(lightAutumn);

            Palette bright = new Palette("bright");
            bright.SetColor(0, 167, 219, 158);
            bright.SetColor(1, 94, 166, 146);
            bright.SetColor(2, 253, 255, 152);
            palettes.Add(bright);

            Palette darkMojo = new Palette("dark mojo",
                        "060719",
                        "9e332e",
                        "ffcd87"
                        );
            
            palettes.Add(darkMojo);

            Palette kimsPalette = new Palette("kims palette");
            kimsPalette.SetColor(0, 84, 206, 255);
            kimsPalette.SetColor(1, 153, 190, 255);
            kimsPalette.SetColor(2, 191, 255, 231);
            palettes.Add(kimsPalette);

            Palette lousPalette = new Palette("lous palette");
            lousPalette.SetColor(0, "ffffff");
            lousPalette.SetColor(1, "ff6ada");
            lousPalette.SetColor(2, "eb1cd6");
            palettes.Add(lousPalette);

            Palette somethingInverted = new Palette("something inverted",
                "acebae",
                "354242",
                "7fdecf"
                );
            palettes.Add(somethingInverted);

            Palette embers = new Palette("embers",
                "3a3a3a",
                "ffdc5b",
                "ffffff");
            palettes.Add(embers);

            Palette bitGroovy = new Palette("bit groovy",
                "ffffff",
                "ffdd5b",
                "af0093");
            palettes.Add(bitGroovy);

            Palette theRecycling = new Palette("the recycling",
                "ffffff",
                "c2f9ca",
                "20eb95");
            palettes.Add(theRecycling);

            Palette danger = new Palette("danger will robinson",
                "ffffff",
                "fe0000",
                "ac82e8");
            palettes.Add(danger);

            Palette forGirls = new Palette("for girls",
                "ff7d77",
                "ff5148",
                "ffffd7");
            palettes.Add(forGirls);

            Palette forBoys = new Palette("for boys",
                "49494a",
                "57fdfe",
                "d7e3fa");
            palettes.Add(forBoys);

            Palette purplePeopleEater = new Palette("purple people eater",
                "8e67df",
                "383838",
                "e8b3f5"
                );
            palettes.Add(purplePeopleEater);

            Palette softColours = new Palette("soft colours",
                "92f8da",
                "fff9e8",
                "02e880");
            palettes.Add(softColours);

            Palette warmGlow = new Palette("warm glow",
                "ffdf50",
                "ffef86",
                "fffdf4");
            palettes.Add(warmGlow);

            Palette coolDenim = new Palette("cool denim",
                "9df0fe",
                "5074e4",
                "ffffff");
            palettes.Add(coolDenim);

            Palette chaplin = new Palette("chaplin",
                "fafafa",
                "cecece",
                "424242");
            palettes.Add(chaplin);

            Palette warmth = new Palette("warmth",
                "FCBE82",
                "FEEDCB",
                "D7582F");
            palettes.Add(warmth);

            Palette afternoonThai = new Palette("afternoon thai",
                "B9E8D9",
                "FFF1C5",
                "FFA25A");
            palettes.Add(afternoonThai);

            Palette grassAndSand = new Palette("grass and sand",
                "6F8787",
                "E5DFAE",
                "AEC2AE");
            palettes.Add(grassAndSand);

            // The startup palette is applied with instant true, so the store takes its colours at
            // once rather than fading from whatever values it held before. This call also writes
            // LastSelected and serializes if options are already loaded.
            SetPalette("grass and sand",true);

        }

        private void SetRandomPalette()
        {
            // The seed is the clock's tick count cast to int. Next's upper bound is exclusive, so
            // any index from 0 to Count-1 can be picked.
            Random rand = new Random((int)DateTime.Now.Ticks);

            int index = rand.Next(0, palettes.Count);

            SetPalette(palettes[index].Name,true);
        }

        private void SetNextPalette()
        {
            // This wraps around. For example, with 22 palettes, index 20 moves to 21, and index 21
            // goes back to 0.
            if (currentPaletteIndex < palettes.Count - 1)
            {
                currentPaletteIndex++;
                SetPalette(palettes[currentPaletteIndex].Name,false);
            }
            else
            {
                currentPaletteIndex = 0;
                SetPalette(palettes[currentPaletteIndex].Name,false);
            }
        }

        public void SetPalette(string name,bool instant)
        {
            // Searches linearly by name, using index to track each palette's position so that
            // currentPaletteIndex can be set on a match. If no name matches, nothing changes. If
            // names repeat, every match is applied in turn and the last one wins.
            int index = 0;

            foreach (Palette palette in palettes)
            {
                if (palette.Name == name)
                {
                    // Persisting happens on every successful selection, including each step of
                    // cycling. It is skipped while CurrentOptions is null, for example before
                    // options exist.
                    if (OptionsManager.CurrentOptions != null)
                    {
                        OptionsManager.CurrentOptions.LastSelected = palette;
                        OptionsManager.Serialize(main.Container);
                    }

                    // The flat colours are set at once whatever the instant flag, so only the
                    // kuler and HUD values ever fade.
                    RenderParameterStore.ColourOne = palette.Kulers[0];
                    RenderParameterStore.ColourTwo = palette.Kulers[1];
                    RenderParameterStore.ColourThree = palette.Kulers[2];

                    // Instant writes both the store values and the targets. Update's lerp then has
                    // nothing left to move. The non-instant branch sets only the targets, leaving
                    // the store to fade over later Update calls.
                    if (instant)
                    {
                        RenderParameterStore.KulerBase = palette.Kulers[1].ToVector4();
                        RenderParameterStore.KulerMain = palette.Kulers[0].ToVector4();
                        RenderParameterStore.KulerHighlight = palette.Kulers[2].ToVector4();

                        //kuler shit
                        kulerBase = palette.Kulers[1].ToVector4();
                        kulerMain = palette.Kulers[0].ToVector4();
                        kulerHighlight = palette.Kulers[2].ToVector4();

                        //hud stuff
                        RenderParameterStore.TimerColor = palette.Kulers[2];
                        RenderParameterStore.ScoreColor = palette.Kulers[2];
                        RenderParameterStore.MiniMapRim = palette.Kulers[2];

                        timerColor = palette.Kulers[2];
                        miniMapRim = palette.Kulers[2];
                        scoreColor = palette.Kulers[2];

                    }
                    else
                    {
                        //kuler shit
                        kulerBase = palette.Kulers[1].ToVector4();
                        kulerMain = palette.Kulers[0].ToVector4();
                        kulerHighlight = palette.Kulers[2].ToVector4();

                        //hud stuff
                        timerColor = palette.Kulers[2];
                        miniMapRim = palette.Kulers[2];
                        scoreColor = palette.Kulers[2];                      
                    }

                    //set the current palette index to this palette
                    currentPaletteIndex = index;

                    //menu stuff

                    RenderParameterStore.MenuBackground = palette.Kulers[0];
                    // Menu colours snap at once. The selected item rotates the roles: background
                    // takes slot 1, foreground takes slot 2 and text takes slot 0.
                    RenderParameterStore.MenuForeground = palette.Kulers[1];
                    RenderParameterStore.MenuText = palette.Kulers[2];
                    RenderParameterStore.MenuSelectedBackground = palette.Kulers[1];
                    RenderParameterStore.MenuSelectedForeground = palette.Kulers[2];
                    RenderParameterStore.MenuSelectedText = palette.Kulers[0];

                }

                // This increments for every element, matched or not, so it always equals the loop
                // position.
                index++;
            }
        }

        /// <summary>
        /// Applies a palette exactly as SetPalette does, including moving currentPaletteIndex, but
        /// never writes LastSelected or serializes options.
        /// </summary>
        public void SetTempPalette(string name, bool instant)
        {
            int index = 0;

            foreach (Palette palette in palettes)
            {
                if (palette.Name == name)
                {
                    RenderParameterStore.ColourOne = palette.Kulers[0];
                    RenderParameterStore.ColourTwo = palette.Kulers[1];
                    RenderParameterStore.ColourThree = palette.Kulers[2];

                    if (instant)
                    {
                        RenderParameterStore.KulerBase = palette.Kulers[1].ToVector4();
                        RenderParameterStore.KulerMain = palette.Kulers[0].ToVector4();
                        RenderParameterStore.KulerHighlight = palette.Kulers[2].ToVector4();

                        //kuler shit
                        kulerBase = palette.Kulers[1].ToVector4();
                        kulerMain = palette.Kulers[0].ToVector4();
                        kulerHighlight = palette.Kulers[2].ToVector4();

                        //hud stuff
                        RenderParameterStore.TimerColor = palette.Kulers[2];
                        RenderParameterStore.ScoreColor = palette.Kulers[2];
                        RenderParameterStore.MiniMapRim = palette.Kulers[2];

                        timerColor = palette.Kulers[2];
                        miniMapRim = palette.Kulers[2];
                        scoreColor = palette.Kulers[2];

                    }
                    else
                    {
                        //kuler shit
                        kulerBase = palette.Kulers[1].ToVector4();
                        kulerMain = palette.Kulers[0].ToVector4();
                        kulerHighlight = palette.Kulers[2].ToVector4();

                        //hud stuff
                        timerColor = palette.Kulers[2];
                        miniMapRim = palette.Kulers[2];
                        scoreColor = palette.Kulers[2];
                    }

                    //set the current palette index to this palette
                    currentPaletteIndex = index;

                    //menu stuff

                    RenderParameterStore.MenuBackground = palette.Kulers[0];
                    RenderParameterStore.MenuForeground = palette.Kulers[1];
                    RenderParameterStore.MenuText = palette.Kulers[2];
                    RenderParameterStore.MenuSelectedBackground = palette.Kulers[1];
                    RenderParameterStore.MenuSelectedForeground = palette.Kulers[2];
                    RenderParameterStore.MenuSelectedText = palette.Kulers[0];

                }

                index++;
            }
        }
            

        internal void NextPalette()
        {
            // This is the same wrap as SetNextPalette, written as increment-then-check. For
            // example, with 5 palettes, index 4 becomes 5, which is reset to 0.
            currentPaletteIndex++;
            if (currentPaletteIndex >= palettes.Count)
            {
                currentPaletteIndex = 0;
            }
            SetPalette(palettes[currentPaletteIndex].Name,false);
        }

        internal void PreviousPalette()
        {
            // Wraps backward: with 5 palettes, index 0 becomes -1 and then 4.
            currentPaletteIndex--;
            if (currentPaletteIndex < 0)
            {
                currentPaletteIndex = palettes.Count - 1;
            }
            SetPalette(palettes[currentPaletteIndex].Name,false);
        }

        internal void RemoveCurrentPalette()
        {
            // At least one palette must stay, because CurrentPalette indexes the list. The palette
            // is removed from the options first, while CurrentPalette still refers to it. After
            // removal, currentPaletteIndex is unchanged and SetNextPalette advances from it in the
            // shortened list, wrapping to 0 past the end.
            if (palettes.Count > 1)
            {
                OptionsManager.RemoveCurrentPalette(this.CurrentPalette,main.Container);
                palettes.Remove(this.CurrentPalette);
                SetNextPalette();
            }
        }

        /// <summary>
        /// Each call moves every store value a fraction lerpSpeed of the remaining distance toward
        /// its target. For example, with lerpSpeed 0.1 and a channel going from 0 to 1, the value
        /// reads 0.1, then 0.19, then 0.271, approaching 1 without overshoot. A value of 1 snaps
        /// and 0 freezes. gameTime is not used, so the speed is per call, not per second.
        /// </summary>
        public void Update(GameTime gameTime,float lerpSpeed)
        {
            RenderParameterStore.KulerBase = Vector4.Lerp(RenderParameterStore.KulerBase,kulerBase,lerpSpeed);
            RenderParameterStore.KulerMain = Vector4.Lerp(RenderParameterStore.KulerMain, kulerMain,lerpSpeed);
            RenderParameterStore.KulerHighlight = Vector4.Lerp(RenderParameterStore.KulerHighlight, kulerHighlight,lerpSpeed);

            RenderParameterStore.TimerColor = Color.Lerp(RenderParameterStore.TimerColor, timerColor,lerpSpeed);
            RenderParameterStore.ScoreColor = Color.Lerp(RenderParameterStore.ScoreColor, scoreColor,lerpSpeed);
            RenderParameterStore.MiniMapRim = Color.Lerp(RenderParameterStore.MiniMapRim, miniMapRim,lerpSpeed);
        }

        /// <summary>
        /// Returns the largest number found in names containing "custom", or 0 if there are none.
        /// Trim strips those six letters from both ends, so "custom12" becomes "12" and then 12. A
        /// name left without a parseable number makes int.Parse throw.
        /// </summary>
        public int FindHighestCustomPalette()
        {

            int highNum = 0;
            foreach (Palette palette in palettes)
            {
                if (palette.Name.Contains("custom"))
                {
                    string numberText = palette.Name.Trim(new char[] { 'c', 'u', 's', 't', 'o', 'm' });

                    int number = int.Parse(numberText);
                    if (number > highNum)
                    {
                        highNum = number;
                    }
                }
            }

            return highNum;
        }

    }
}
