/*
 * Drives the real menus through GameHarness with key presses, which the harness maps onto the pad.
 * It checks the screen on top, menu selections read through reflection, and the options written to
 * the save folder. Storage opens on the first Start, and nothing is saved before that. Static game
 * state that a test touches is put back afterwards, so later tests start from the same state; this
 * covers the signed-in gamer, the options entry, invert Y and trial mode.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using RescueChopper.GameStateAndEvents;
using RescueChopper.Rendering;
using RescueChopper.Screens;
using Xunit;

namespace RescueChopper.Tests
{
    /// <summary>
    /// The menus driven through the pad: intro, title, hi scores, options, palettes, buy, exit and the mode select.
    /// </summary>
    public class MenuTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void StartOnTheIntroOpensStorageOnlyForASignedInGamer(bool signedIn)
        {
            using (GameHarness h = new GameHarness())
            {
                // A signed-in gamer on player one decides whether Start on the intro opens
                // storage; with none, there is no container and none of the three files.
                Gamer.SignedInGamers[PlayerIndex.One] = signedIn ? new SignedInGamer("Pilot") : null;
                try
                {
                    h.Press(Keys.Enter);
                    Assert.NotNull(h.Find<PreTitleScreen>());
                    Assert.Equal(signedIn, h.Game.Container != null);
                    foreach (string file in new[] { "Options.txt", "GameStats.txt", "HighScores.txt" })
                        Assert.Equal(signedIn, File.Exists(SaveFile(h, file)));
                }
                finally
                {
                    // The gamer list is shared static state, cleared even when an assertion fails.
                    Gamer.SignedInGamers[PlayerIndex.One] = null;
                }
            }
        }

        [Fact]
        public void TitleStickMovesOneStepPerPushSpaceRestartsAndStartOpensStorageAndTheModeSelect()
        {
            using (GameHarness h = new GameHarness())
            {
                TitleMenuScreen title = h.ToTitle();
                GameMenuManager menu = Menu(title);
                // Holding Down for five frames moves one step only, so the next Down reaches index
                // 2 and Up brings it back to 1.
                Hold(h, Keys.Down, 5);
                h.Press(Keys.Down);
                h.Press(Keys.Up);
                Assert.Equal(1, menu.CurrentSelectionIndex);
                h.Press(Keys.Up);
                // Up at the top stays at 0 rather than wrapping.
                h.Press(Keys.Up);
                Assert.Equal(0, menu.CurrentSelectionIndex);

                // Counts the handlers for the menu prompt event before Space rebuilds the title as
                // a new screen.
                int prompts = Subscriptions<MenuSelectionActivateEvent>(h);
                h.Press(Keys.Down);
                h.Press(Keys.Space);
                TitleMenuScreen restarted = h.Find<TitleMenuScreen>();
                Assert.NotSame(title, restarted);
                Assert.Equal(0, Menu(restarted).CurrentSelectionIndex);
                // Sixty frames on, the count is expected to match, so the new title leaves no
                // extra handler behind.
                h.Tick(60);
                Assert.Equal(prompts, Subscriptions<MenuSelectionActivateEvent>(h));

                // Storage is still closed here; the first Start opens it and writes Options.txt
                // while showing the mode select.
                Assert.Null(h.Game.Container);
                h.Press(Keys.Enter);
                Assert.IsType<GameModeSelectScreen>(h.Top);
                Assert.True(File.Exists(SaveFile(h, "Options.txt")));
            }
        }

        [Fact]
        public void PaletteKeyAndStickOnPaletteCycleThePaletteAndSaveItOnceStorageIsOpen()
        {
            using (GameHarness h = new GameHarness())
            {
                h.ToTitle();
                // The palette list lives on the screen manager, so its index carries across the
                // title restart below.
                CreatePalettes palettes = h.Screens.CreatedPalettes;
                int start = palettes.CurrentIndex;
                h.Press(Keys.P);
                Assert.Equal(Wrap(palettes, start + 1), palettes.CurrentIndex);
                // P changed the palette, but with storage closed nothing is written.
                Assert.False(File.Exists(SaveFile(h, "Options.txt")));

                // Storage opens at the first Start; B on the mode select comes back to a new title.
                h.Press(Keys.Enter);
                h.Press(Keys.B);
                h.TickUntil(() => h.Top is TitleMenuScreen && h.Top.IsActive);
                h.Press(Keys.Right);
                // On the Start entry, the stick leaves the palette alone.
                Assert.Equal(Wrap(palettes, start + 1), palettes.CurrentIndex);

                // Two Downs reach the Palette entry, where Right, Right, Left is a net step of
                // one.
                h.Press(Keys.Down);
                h.Press(Keys.Down);
                h.Press(Keys.Right);
                h.Press(Keys.Right);
                h.Press(Keys.Left);
                Assert.Equal(Wrap(palettes, start + 2), palettes.CurrentIndex);
                h.Press(Keys.P);
                // The P press just before this, with storage now open, saved start + 3 as the last
                // selected palette and pushed its first colour into ColourOne.
                Assert.Equal(palettes.Palettes[Wrap(palettes, start + 3)].Name, SavedOptions(h).LastSelected.Name);
                Assert.Equal(palettes.CurrentPalette.Kulers[0], RenderParameterStore.ColourOne);
            }
        }

        [Fact]
        public void HiScoreScreensCycleWithTheStickBothWaysAndBLeadsBackToTheTitle()
        {
            using (GameHarness h = new GameHarness())
            {
                h.ToTitle();
                // A saved list shorter than ten still shows ten rows.
                GameStatisticsManager.GameStatistics.ArcadeScores = new ArcadeScoreData[3];
                // Down then Start opens the hi scores at HiScoreScreenB. Right goes B, C,
                // HiScoreScreen, B, and Left runs the same ring backwards.
                h.Press(Keys.Down);
                h.Press(Keys.Enter);
                Assert.IsType<HiScoreScreenB>(h.Top);
                h.Press(Keys.Right);
                Assert.IsType<HiScoreScreenC>(h.Top);
                h.Press(Keys.Right);
                Assert.IsType<HiScoreScreen>(h.Top);
                h.Press(Keys.Right);
                Assert.IsType<HiScoreScreenB>(h.Top);
                h.Press(Keys.Left);
                Assert.IsType<HiScoreScreen>(h.Top);
                h.Press(Keys.Left);
                Assert.IsType<HiScoreScreenC>(h.Top);
                h.Press(Keys.Left);
                Assert.IsType<HiScoreScreenB>(h.Top);
                h.Press(Keys.B);
                Assert.IsType<TitleMenuScreen>(h.Top);
            }
        }

        [Fact]
        public void OptionsStickChangesMusicSfxAndInvertYAndXSavesAndLeaves()
        {
            // The options screen keeps its selected entry in a static field, so it is zeroed
            // before and after, keeping another test's position from leaking in.
            FieldInfo selected = typeof(OptionsScreen).GetField("selectedEntry", BindingFlags.NonPublic | BindingFlags.Static);
            selected.SetValue(null, 0);
            bool invertY = OptionsManager.InvertY;
            try
            {
                using (GameHarness h = new GameHarness())
                {
                    h.ToTitle();
                    // Three Downs from Start land on Options.
                    for (int i = 0; i < 3; i++)
                        h.Press(Keys.Down);
                    h.Press(Keys.Enter);
                    Assert.IsType<OptionsScreen>(h.Top);
                    // The presses go Right on the first entry, Left twice on the second, and Right
                    // on the fourth, which flips invert Y.
                    h.Press(Keys.Right);
                    h.Press(Keys.Down);
                    h.Press(Keys.Left);
                    h.Press(Keys.Left);
                    h.Press(Keys.Down);
                    h.Press(Keys.Down);
                    h.Press(Keys.Right);
                    Assert.NotEqual(invertY, OptionsManager.InvertY);
                    h.Press(Keys.Up);
                    h.Press(Keys.Right);
                    // Before X, the file is expected to hold music at 0.8; after X, it holds 0.9
                    // and sfx 0.7, so X writes the changed values as it returns to the title.
                    Assert.Equal(0.8f, SavedOptions(h).Music, 3);

                    h.Press(Keys.X);
                    Assert.IsType<TitleMenuScreen>(h.Top);
                    Options saved = SavedOptions(h);
                    Assert.Equal(0.9f, saved.Music, 3);
                    Assert.Equal(0.7f, saved.Sfx, 3);
                }
            }
            finally
            {
                // InvertY is static too and is put back to the value read at the start.
                selected.SetValue(null, 0);
                OptionsManager.InvertY = invertY;
            }
        }

        [Fact]
        public void PaletteScreenDPadAndStickChangeThePaletteAndBLeadsBackToTheTitle()
        {
            using (GameHarness h = new GameHarness())
            {
                CreatePalettes palettes = ToPaletteScreen(h);
                int start = palettes.CurrentIndex;
                // Right and H each move one palette forward, and Left moves one back.
                h.Press(Keys.Right);
                h.Press(Keys.H);
                Assert.Equal(Wrap(palettes, start + 2), palettes.CurrentIndex);
                h.Press(Keys.Left);
                Assert.Equal(Wrap(palettes, start + 1), palettes.CurrentIndex);

                // Away from the swatches only the d-pad changes the palette.
                h.Press(Keys.Down);
                // Left no longer changes anything here, while F still steps back to the starting
                // palette, which is then the saved last selection.
                h.Press(Keys.Left);
                Assert.Equal(Wrap(palettes, start + 1), palettes.CurrentIndex);
                h.Press(Keys.F);
                Assert.Equal(start, palettes.CurrentIndex);
                Assert.Equal(palettes.CurrentPalette.Name, SavedOptions(h).LastSelected.Name);

                h.Press(Keys.B);
                Assert.IsType<TitleMenuScreen>(h.Top);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void CreatingAPaletteAddsCustomOneOnAcceptAndRestoresThePreviousOnCancel(bool accept)
        {
            using (GameHarness h = new GameHarness())
            {
                CreatePalettes palettes = ToPaletteScreen(h);
                int before = palettes.CurrentIndex;
                int count = palettes.Palettes.Count;
                // Down then A on the create entry opens the editor with a new palette named
                // custom1 already selected.
                h.Press(Keys.Down);
                h.Press(Keys.A);
                Assert.IsType<CreatePaletteScreen>(h.Top);
                Assert.Equal("custom1", palettes.CurrentPalette.Name);

                // A accepts and B cancels; either way, the palette screen is back on top and the
                // options have been saved.
                h.Press(accept ? Keys.A : Keys.B);
                Assert.IsType<PaletteScreen>(h.Top);
                Options saved = SavedOptions(h);
                if (accept)
                {
                    Assert.Equal(count + 1, palettes.Palettes.Count);
                    Assert.Equal("custom1", saved.LastSelected.Name);
                    // Only created palettes are saved, so the list holds custom1 alone, with the
                    // same colours.
                    Assert.Equal("custom1", saved.Palettes.Single().Name);
                    Assert.Equal(palettes.CurrentPalette.Kulers, saved.Palettes[0].Kulers);
                }
                else
                {
                    Assert.Equal(count, palettes.Palettes.Count);
                    // Cancelling drops custom1, restores the earlier index and leaves no saved
                    // palettes.
                    Assert.Equal(before, palettes.CurrentIndex);
                    Assert.Equal(palettes.CurrentPalette.Name, saved.LastSelected.Name);
                    Assert.Empty(saved.Palettes);
                }
            }
        }

        [Fact]
        public void RemovingAPaletteDropsItFromTheSavedOptionsAndSelectsTheNextOne()
        {
            using (GameHarness h = new GameHarness())
            {
                CreatePalettes palettes = ToPaletteScreen(h);
                h.Press(Keys.Down);
                // The first A opens the editor and the second accepts, so one custom palette is
                // saved.
                h.Press(Keys.A);
                h.Press(Keys.A);
                Assert.Single(SavedOptions(h).Palettes);
                int count = palettes.Palettes.Count;

                // Two more Downs reach the remove entry; A removes custom1, and the selection is
                // expected at index 0.
                h.Press(Keys.Down);
                h.Press(Keys.Down);
                h.Press(Keys.A);
                Assert.Equal(count - 1, palettes.Palettes.Count);
                Assert.DoesNotContain(palettes.Palettes, p => p.Name == "custom1");
                Assert.Equal(0, palettes.CurrentIndex);
                Options saved = SavedOptions(h);
                Assert.Empty(saved.Palettes);
                Assert.Equal(palettes.Palettes[0].Name, saved.LastSelected.Name);
            }
        }

        [Fact]
        public void BuyIsASixthEntryOnlyInTrialAndBuyingMovesTheSelectionBackToStart()
        {
            // The full game lists five entries; trial adds Buy as the sixth.
            using (GameHarness h = new GameHarness(trial: false))
            {
                GameMenuManager menu = Menu(h.ToTitle());
                Assert.Equal(new[] { "Start", "Hi Score", "Palette", "Options", "Exit" }, menu.MenuItems.Select(i => i.ItemName));
            }
            using (GameHarness h = new GameHarness())
            {
                GameMenuManager menu = Menu(h.ToTitle());
                Assert.Equal("Buy", menu.MenuItems[5].ItemName);
                // Six Downs from index 0 stop at 5, so the selection does not wrap at the bottom.
                for (int i = 0; i < 6; i++)
                    h.Press(Keys.Down);
                Assert.Equal(5, menu.CurrentSelectionIndex);
                h.Press(Keys.Enter);
                Assert.IsType<TitleMenuScreen>(h.Top);

                // Once trial mode is off, one frame is enough for the title to move the selection
                // back to Start, index 0.
                Guide.IsTrialMode = false;
                h.Tick();
                Assert.Equal(0, menu.CurrentSelectionIndex);
            }
        }

        [Fact]
        public void ExitOnTheTitleAsksTheGameToExit()
        {
            using (GameHarness h = new GameHarness())
            {
                h.ToTitle();
                // m_exiting is a private flag on Game. Exit is reached with four Downs (index 4),
                // and the flag is set only by pressing Start there.
                FieldInfo exiting = typeof(Game).GetField("m_exiting", BindingFlags.Instance | BindingFlags.NonPublic);
                for (int i = 0; i < 4; i++)
                    h.Press(Keys.Down);
                Assert.False((bool)exiting.GetValue(h.Game));
                h.Press(Keys.Enter);
                Assert.True((bool)exiting.GetValue(h.Game));
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void TrialLocksTheModeSelectOnThreeMinutes(bool trial)
        {
            using (GameHarness h = new GameHarness(trial))
            {
                h.ToTitle();
                h.Press(Keys.Enter);
                GameModeSelectScreen select = Assert.IsType<GameModeSelectScreen>(h.Top);
                // In the full game, three Downs reach TenMin and three Ups come back to Arcade; in
                // trial, both stay on ThreeMin.
                h.Press(Keys.Down);
                h.Press(Keys.Down);
                h.Press(Keys.Down);
                Assert.Equal(trial ? GameState.GameMode.ThreeMin : GameState.GameMode.TenMin, GameHarness.Field<GameState.GameMode>(select, "m_currentGameMode"));
                for (int i = 0; i < 3; i++)
                    h.Press(Keys.Up);
                Assert.Equal(trial ? GameState.GameMode.ThreeMin : GameState.GameMode.Arcade, GameHarness.Field<GameState.GameMode>(select, "m_currentGameMode"));
            }
        }

        /// <summary>Title, Start on "Palette": the palette screen, with storage open.</summary>
        private static CreatePalettes ToPaletteScreen(GameHarness h)
        {
            h.ToTitle();
            h.Press(Keys.Down);
            h.Press(Keys.Down);
            h.Press(Keys.Enter);
            Assert.IsType<PaletteScreen>(h.Top);
            return h.Screens.CreatedPalettes;
        }

        private static GameMenuManager Menu(TitleMenuScreen title)
        {
            // menuActivator is the title screen's private menu, read through reflection.
            return GameHarness.Field<GameMenuManager>(title, "menuActivator");
        }

        /// <summary>How many handlers the game's event manager holds for the event.</summary>
        private static int Subscriptions<T>(GameHarness h)
        {
            // m_subscriptions maps each event type to its list of handlers.
            System.Collections.IDictionary subscriptions = GameHarness.Field<System.Collections.IDictionary>(h.Game.EventManager, "m_subscriptions");
            return ((System.Collections.IList)subscriptions[typeof(T)]).Count;
        }

        private static void Hold(GameHarness h, Keys key, int frames)
        {
            // Unlike Press, the key stays down for several frames before the release and the
            // settle frame.
            Keyboard.SetKey(key, true);
            h.Tick(frames);
            Keyboard.SetKey(key, false);
            h.Tick();
        }

        private static int Wrap(CreatePalettes palettes, int index)
        {
            // The indexes passed in are never negative, so a plain remainder wraps them.
            return index % palettes.Palettes.Count;
        }

        private static string SaveFile(GameHarness h, string name)
        {
            // Rotor is the container folder the game opens under the save folder.
            return Path.Combine(h.SaveFolder, "Rotor", name);
        }

        private static Options SavedOptions(GameHarness h)
        {
            // Reads Options.txt back as XML; File.OpenRead throws if storage was never opened and
            // the file never written.
            using (FileStream stream = File.OpenRead(SaveFile(h, "Options.txt")))
            {
                return (Options)new XmlSerializer(typeof(Options)).Deserialize(stream);
            }
        }
    }
}
