// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): the game class and its fixed-step loop.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// The game: components, services, content and the graphics device, stepped at a fixed 60 Hz. Run shows the
    /// back buffer in a window until Exit or the window closes; Tick runs one frame, with or without a window.
    /// </summary>
    public class Game : IDisposable
    {
        private static readonly TimeSpan Step = TimeSpan.FromTicks(166667);

        private readonly GameComponentCollection m_components;
        private readonly GameServiceContainer m_services = new GameServiceContainer();
        private readonly List<IGameComponent> m_uninitialized = new List<IGameComponent>();
        private readonly GameTime m_time = new GameTime(TimeSpan.Zero, TimeSpan.Zero);
        private bool m_componentsReady;
        private bool m_started;
        private bool m_exiting;
        private bool m_disposed;
        private GameForm m_form;

        public Game()
        {
            m_components = new GameComponentCollection(this);
            Content = new ContentManager(this);
            IsFixedTimeStep = true;
        }

        public ContentManager Content { get; set; }

        public GameComponentCollection Components
        {
            get { return m_components; }
        }

        public GameServiceContainer Services
        {
            get { return m_services; }
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return GraphicsManager == null ? null : GraphicsManager.Device; }
        }

        /// <summary>Always true: the stand-in's window never loses the game's attention.</summary>
        public bool IsActive
        {
            get { return true; }
        }

        public bool IsFixedTimeStep { get; set; }

        public bool IsMouseVisible { get; set; }

        /// <summary>Set by the GraphicsDeviceManager made for this game.</summary>
        internal GraphicsDeviceManager GraphicsManager { get; set; }

        public void Run()
        {
            ExceptionDispatchInfo error = null;
            using (GameForm form = new GameForm(GraphicsDevice))
            using (Timer timer = new Timer())
            {
                m_form = form;
                timer.Interval = 16;
                Stopwatch clock = Stopwatch.StartNew();
                TimeSpan due = TimeSpan.Zero;
                timer.Tick += delegate
                {
                    if (m_exiting)
                    {
                        return;
                    }
                    try
                    {
                        // Catches up with real time by updating several fixed steps before one draw, at most
                        // five, so a slow frame slows the game down rather than stalling it.
                        due += clock.Elapsed;
                        clock.Restart();
                        for (int steps = 1; m_started && steps < 5 && due >= Step + Step && !m_exiting; steps++)
                        {
                            due -= Step;
                            StepUpdate();
                        }
                        due = due > Step ? due - Step : TimeSpan.Zero;
                        Tick();
                    }
                    catch (Exception e)
                    {
                        // Kept and rethrown after the window closes, so the failure ends Run.
                        error = ExceptionDispatchInfo.Capture(e);
                        Exit();
                    }
                    if (!m_exiting)
                    {
                        form.Invalidate();
                    }
                };
                form.FormClosed += delegate { timer.Stop(); };
                timer.Start();
                if (!m_exiting)
                {
                    Application.Run(form);
                }
                m_form = null;
            }
            if (error != null)
            {
                error.Throw();
            }
        }

        public void Exit()
        {
            m_exiting = true;
            if (m_form != null)
            {
                m_form.Close();
            }
        }

        /// <summary>
        /// One frame: the first call initialises the game; every call advances the game time by the fixed step,
        /// then updates and draws.
        /// </summary>
        internal void Tick()
        {
            if (!m_started)
            {
                m_started = true;
                Initialize();
            }
            StepUpdate();
            Draw(m_time);
        }

        private void StepUpdate()
        {
            m_time.ElapsedGameTime = Step;
            m_time.TotalGameTime += Step;
            Update(m_time);
        }

        protected virtual void Initialize()
        {
            m_componentsReady = true;
            while (m_uninitialized.Count > 0)
            {
                IGameComponent component = m_uninitialized[0];
                m_uninitialized.RemoveAt(0);
                component.Initialize();
            }
            LoadContent();
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected virtual void Update(GameTime gameTime)
        {
            foreach (GameComponent component in m_components.Snapshot<GameComponent>().OrderBy(c => c.UpdateOrder))
            {
                if (component.Enabled && m_components.Holds(component))
                {
                    component.Update(gameTime);
                }
            }
        }

        protected virtual void Draw(GameTime gameTime)
        {
            foreach (DrawableGameComponent component in m_components.Snapshot<DrawableGameComponent>().OrderBy(c => c.DrawOrder))
            {
                if (component.Visible && m_components.Holds(component))
                {
                    component.Draw(gameTime);
                }
            }
        }

        internal void OnComponentAdded(IGameComponent component)
        {
            if (m_componentsReady)
            {
                component.Initialize();
            }
            else
            {
                m_uninitialized.Add(component);
            }
        }

        public void Dispose()
        {
            if (m_disposed)
            {
                return;
            }
            m_disposed = true;
            if (m_started)
            {
                UnloadContent();
            }
            foreach (IDisposable component in m_components.Snapshot<IDisposable>())
            {
                component.Dispose();
            }
        }
    }
}
