// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Storage): the storage device, a folder under the user's home.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    /// <summary>
    /// Always-connected device whose containers are folders under RootFolder.
    /// </summary>
    public class StorageDevice
    {
        /// <summary>Folder holding the containers; a test may point it elsewhere.</summary>
        internal static string RootFolder =
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), ".rescuechopper");

        internal StorageDevice()
        {
        }

        public bool IsConnected
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the container for the title, creating its folder RootFolder/titleName.
        /// </summary>
        public StorageContainer OpenContainer(string titleName)
        {
            string path = Path.Combine(RootFolder, titleName);
            Directory.CreateDirectory(path);
            return new StorageContainer(path);
        }
    }
}
