using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Storage;
namespace RescueChopper.GameStateAndEvents
{
    /// <summary>
    /// Holds the one options instance for the game and reads and writes it as XML in Options.txt
    /// inside the given storage container.
    /// </summary>
    public static class OptionsManager
    {
        public static Options CurrentOptions = null;
        static string fileName = "Options.txt";
        // Set when the file was there but could not be opened, so no save overwrites it.
        static bool fileUnreadable;
        public static bool InvertY = true;

        /// <summary>
        /// A null container leaves CurrentOptions as it was. A missing file is created from default
        /// Options. Any read or parse error falls back to default Options, and the file is not
        /// rewritten; one that could not be opened (locked, say) is not saved over later either.
        /// </summary>
        public static void Deserialize(StorageContainer container)
        {
            try
            {

                if (container == null)
                    return;

                CurrentOptions = new Options();
                fileUnreadable = false;
                string filePath = container.Path + "\\" + fileName;

                //if the file doesn't exist yet, then what we do is open it, and then write to it, a new instance of the default game options
                //this will work fine, because we know that no options file exists, the user could not possibly need his (non existent) options file data
                if (File.Exists(filePath) == false)
                {
                    // This writes CurrentOptions, which was just reset to defaults above, so the
                    // new file holds default options.
                    CreateSaveFile(container);
                    CurrentOptions = new Options();
                    return;
                }

                //otherwise, open it, and deserialize it
                using (FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Options));
                    CurrentOptions = serializer.Deserialize(fileStream) as Options;
                }
            }
            catch (Exception e)
            {
                CurrentOptions = new Options();  //we can be sure that new Options(), is the default, we can be sure that it won't crash
                fileUnreadable = e is IOException || e is UnauthorizedAccessException;
            }
        }

        

        /// <summary>
        /// FileMode.CreateNew throws if the file already exists. It is only called after
        /// File.Exists returned false, and Deserialize catches anything it throws.
        /// </summary>
        private static void CreateSaveFile(StorageContainer container)
        {
            if (container==null)
                return;


            using (FileStream fileStream = new FileStream(container.Path + "\\" + fileName, FileMode.CreateNew, FileAccess.Write))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(Options)); //create our xml serializer
                serializer.Serialize(fileStream, CurrentOptions);//write the options data to the file
            }
        }

        /// <summary>
        /// FileMode.Create truncates an existing file, so the whole options object replaces the old
        /// contents. Errors are swallowed and nothing reports a failed save.
        /// </summary>
        public static void Serialize(StorageContainer container)
        {
            try
            {

                if (container == null || fileUnreadable)
                    return;

                using (FileStream fileStream = new FileStream(container.Path + "\\" + fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Options)); //create our xml serializer
                    serializer.Serialize(fileStream, CurrentOptions);//write the options data to the file
                }
            }
            catch (Exception e)
            {
            }
        }

        /// <summary>
        /// Palettes are compared with !=, so any entry equal to CurrentPalette is dropped. The list
        /// is replaced in memory even when container is null, and only saved when it is not.
        /// </summary>
        internal static void RemoveCurrentPalette(Rendering.Palette CurrentPalette, StorageContainer container)
        {
            try
            {
                List<Rendering.Palette> newPalettes = new List<RescueChopper.Rendering.Palette>();

                for (int i = 0; i < CurrentOptions.Palettes.Count; i++)
                {
                    if (CurrentPalette != CurrentOptions.Palettes[i])
                        newPalettes.Add(CurrentOptions.Palettes[i]);
                }

                CurrentOptions.Palettes = newPalettes;

                if (container == null || fileUnreadable)
                    return;

                using (FileStream fileStream = new FileStream(container.Path + "\\" + fileName, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(Options)); //create our xml serializer
                    serializer.Serialize(fileStream, CurrentOptions);//write the options data to the file
                }
            }
            catch (Exception e)
            {
            }
        }
    }
}
