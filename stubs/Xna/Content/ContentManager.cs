// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Content): a content manager that hands out blank placeholders.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    /// <summary>
    /// Loads no files: each asset is a blank placeholder made on first load and cached by name ('/', '\' and
    /// doubled separators alike, case ignored). Texture2D: 64x64 white (the colour picker 300x300, as the palette
    /// creator samples it up to x 299, y 199); SpriteFont: sans-serif of the pixel size
    /// given by the first number in the name, else 14; Model: a Root bone and no meshes; Effect: parameters on demand.
    /// </summary>
    public class ContentManager
    {
        private readonly Game m_game;
        private readonly Dictionary<string, object> m_assets = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        internal ContentManager(Game game)
        {
            m_game = game;
        }

        public string RootDirectory { get; set; }

        public virtual T Load<T>(string assetName)
        {
            string name = Regex.Replace(assetName.Replace('\\', '/'), "/+", "/");
            lock (m_assets)
            {
                object asset;
                if (!m_assets.TryGetValue(name, out asset))
                {
                    asset = Create(typeof(T), name);
                    m_assets.Add(name, asset);
                }
                return (T)asset;
            }
        }

        private object Create(Type type, string name)
        {
            GraphicsDevice device = m_game == null ? null : m_game.GraphicsDevice;
            if (type == typeof(Texture2D))
            {
                int size = name.EndsWith("/colorPicker300", StringComparison.OrdinalIgnoreCase) ? 300 : 64;
                return new Texture2D(device, name, size, size);
            }
            if (type == typeof(SpriteFont))
            {
                Match size = Regex.Match(name, "[0-9]+");
                return new SpriteFont(size.Success ? int.Parse(size.Value) : 14);
            }
            if (type == typeof(Model))
            {
                return new Model();
            }
            if (type == typeof(Effect))
            {
                return new Effect(device);
            }
            throw new NotSupportedException("The content stand-in has no placeholder for " + type.Name + ".");
        }
    }
}
