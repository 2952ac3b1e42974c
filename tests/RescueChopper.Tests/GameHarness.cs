using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Storage;
using RescueChopper;
using RescueChopper.Screens;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RescueChopper.Tests
{
    /// <summary>
    /// Starts the game as Program does, but headless, and drives it frame by frame through the XNA
    /// stand-in's test hooks: keys (and so the pad), the trial answer and the storage folder.
    /// </summary>
    internal sealed class GameHarness : IDisposable
    {
        public RescueChopperMain Game { get; private set; }
        public string SaveFolder { get; private set; }

        public GameHarness(bool trial = true)
        {
            SaveFolder = Path.Combine(Path.GetTempPath(), "rescuechopper-tests", Guid.NewGuid().ToString("N"));
            StorageDevice.RootFolder = SaveFolder;
            Guide.IsTrialMode = trial;
            foreach (Keys key in Enum.GetValues(typeof(Keys)))
                Keyboard.SetKey(key, false);
            Game = new RescueChopperMain();
            Tick();
        }

        public ScreenManager Screens
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        public BaseGameScreen Top
        {
            get { return Screens.GetScreens().Last(); }
        }

        public T Find<T>() where T : BaseGameScreen
        {
            return Screens.GetScreens().OfType<T>().LastOrDefault();
        }

        public void Tick(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                Game.Tick();
        }

        /// <summary>Holds a key for one frame, releases it and lets one more frame pass.</summary>
        public void Press(Keys key, int settleFrames = 1)
        {
            Keyboard.SetKey(key, true);
            Tick();
            Keyboard.SetKey(key, false);
            Tick(settleFrames);
        }

        /// <summary>Ticks until the condition holds, failing after the given number of frames.</summary>
        public void TickUntil(Func<bool> condition, int maxFrames = 600)
        {
            for (int i = 0; i < maxFrames && !condition(); i++)
                Tick();
            Assert.True(condition(), "condition not reached in " + maxFrames + " frames");
        }

        /// <summary>Intro, then Enter (the pad's Start), to the title menu.</summary>
        public TitleMenuScreen ToTitle()
        {
            Press(Keys.Enter);
            TickUntil(() => Find<TitleMenuScreen>() != null && Top is TitleMenuScreen && Top.IsActive);
            Tick(130);
            return Find<TitleMenuScreen>();
        }

        /// <summary>Title menu, Start, then Start on the mode select, until the session is on screen.</summary>
        public MainGameScreen StartSession()
        {
            ToTitle();
            Press(Keys.Enter);
            TickUntil(() => Top is GameModeSelectScreen && Top.IsActive);
            Tick(70);
            Press(Keys.Enter);
            TickUntil(() => Find<MainGameScreen>() != null, 1200);
            Tick(2);
            return Find<MainGameScreen>();
        }

        /// <summary>Reads a private field of one of the game's objects.</summary>
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(owner);
        }

        public void Dispose()
        {
            foreach (Keys key in Enum.GetValues(typeof(Keys)))
                Keyboard.SetKey(key, false);
            Game.Dispose();
            Guide.IsTrialMode = true;
            if (Directory.Exists(SaveFolder))
                Directory.Delete(SaveFolder, true);
        }
    }
}
