// Stand-in for XNA 3.1 (Microsoft.Xna.Framework): game components, their collection and the service container.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework
{
    /// <summary>
    /// Something the game initialises once, before use.
    /// </summary>
    public interface IGameComponent
    {
        void Initialize();
    }

    /// <summary>
    /// A part of the game that the game updates every frame while Enabled, by UpdateOrder.
    /// </summary>
    public class GameComponent : IGameComponent, IDisposable
    {
        private readonly Game m_game;

        public GameComponent(Game game)
        {
            m_game = game;
            Enabled = true;
        }

        public Game Game
        {
            get { return m_game; }
        }

        public bool Enabled { get; set; }

        public int UpdateOrder { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void Update(GameTime gameTime)
        {
        }

        public void Dispose()
        {
            Dispose(true);
        }

        protected virtual void Dispose(bool disposing)
        {
        }
    }

    /// <summary>
    /// A component the game also draws every frame while Visible, by DrawOrder; Initialize loads its content.
    /// </summary>
    public class DrawableGameComponent : GameComponent
    {
        private bool m_loaded;

        public DrawableGameComponent(Game game)
            : base(game)
        {
            Visible = true;
        }

        public GraphicsDevice GraphicsDevice
        {
            get { return Game.GraphicsDevice; }
        }

        public bool Visible { get; set; }

        public int DrawOrder { get; set; }

        public override void Initialize()
        {
            base.Initialize();
            m_loaded = true;
            LoadContent();
        }

        public virtual void Draw(GameTime gameTime)
        {
        }

        protected virtual void LoadContent()
        {
        }

        protected virtual void UnloadContent()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && m_loaded)
            {
                m_loaded = false;
                UnloadContent();
            }
            base.Dispose(disposing);
        }
    }

    /// <summary>
    /// The game's components. Adding one after the game has initialised initialises it at once; the game reads
    /// a locked snapshot each frame, so components may be added or removed from any thread.
    /// </summary>
    public sealed class GameComponentCollection : Collection<IGameComponent>
    {
        private readonly Game m_game;
        private readonly object m_sync = new object();

        internal GameComponentCollection(Game game)
        {
            m_game = game;
        }

        protected override void InsertItem(int index, IGameComponent item)
        {
            lock (m_sync)
            {
                base.InsertItem(index, item);
            }
            m_game.OnComponentAdded(item);
        }

        protected override void RemoveItem(int index)
        {
            lock (m_sync)
            {
                base.RemoveItem(index);
            }
        }

        internal List<T> Snapshot<T>()
        {
            lock (m_sync)
            {
                return this.OfType<T>().ToList();
            }
        }

        internal bool Holds(IGameComponent component)
        {
            lock (m_sync)
            {
                return Contains(component);
            }
        }
    }

    /// <summary>
    /// Services registered by type; a type can be registered once.
    /// </summary>
    public class GameServiceContainer
    {
        private readonly Dictionary<Type, object> m_services = new Dictionary<Type, object>();

        public void AddService(Type type, object provider)
        {
            m_services.Add(type, provider);
        }
    }
}
