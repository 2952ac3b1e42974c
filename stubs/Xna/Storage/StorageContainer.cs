// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Storage): a storage container, a plain folder.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// A title's save folder (Path); TitleLocation is the folder of the game's exe.
    /// </summary>
    public class StorageContainer : IDisposable
    {
        internal StorageContainer(string path)
        {
            Path = path;
        }

        public static string TitleLocation
        {
            get
            {
                return AppDomain.CurrentDomain.BaseDirectory.TrimEnd(
                    System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar);
            }
        }

        public string Path { get; private set; }

        /// <summary>
        /// Nothing to release: the folder and its files stay.
        /// </summary>
        public void Dispose()
        {
        }
    }
}
