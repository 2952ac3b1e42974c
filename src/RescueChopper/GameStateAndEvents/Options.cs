/*
 * Holds user settings marked Serializable: music and effects volumes that default to 0.8, a list
 * of palettes that the constructor creates empty, and the palette last chosen.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using RescueChopper.Rendering;

namespace RescueChopper.GameStateAndEvents
{
    [Serializable]
    public class Options
    {
        
        public float Music = .8f;
        public float Sfx = .8f;

        public List<Palette> Palettes { get; set; }

        public Palette LastSelected { get; set; }

        public Options()
        {
            Palettes = new List<Palette>();
        }
        
    }
}
