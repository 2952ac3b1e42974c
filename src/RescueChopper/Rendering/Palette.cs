 /*
  * Holds a name and three colours for one palette. Every constructor allocates exactly three
  * colour slots. Colours are set either from byte components or from a hex string, and the
  * three-hex constructor fills all slots in order. The parameterless constructor gives the name
  * "custom".
  */
 using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;

namespace RescueChopper.Rendering
{
    [Serializable]
    public class Palette
    {
        public string Name { get; set; }

        /// <summary>
        /// Valid slots are 0 to 2. A SetColor call with any other index throws an
        /// IndexOutOfRangeException.
        /// </summary>
        public Color[] Kulers { get; set; }

        public Palette()
        {
            this.Name = "custom";

            Kulers = new Color[3];
        }

        public Palette(string name)
        {
            this.Name = name;

            Kulers = new Color[3];
        }

        public Palette(string name,string hex0, string hex1, string hex2)
        {
            this.Name = name;

            Kulers = new Color[3];

            SetColor(0, hex0);
            SetColor(1, hex1);
            SetColor(2, hex2);

        }

        public void SetColor(int colorIndex,byte r,byte g,byte b)
        {
            Kulers[colorIndex] = new Color(r, g, b);
        }

        /// <summary>
        /// Reads the first six characters as RR, GG and BB pairs. For example, "a3384b" gives 163,
        /// 56 and 75. Characters after the sixth are ignored. A string shorter than six characters
        /// makes Substring throw, and a non-hex pair makes Parse throw.
        /// </summary>
        public void SetColor(int colorIndex, string hex)
        {
            string rString = hex.Substring(0, 2);
            string gString = hex.Substring(2, 2);
            string bString = hex.Substring(4, 2);

            int rInt = int.Parse(rString, System.Globalization.NumberStyles.HexNumber);
            int gInt = int.Parse(gString, System.Globalization.NumberStyles.HexNumber);
            int bInt = int.Parse(bString, System.Globalization.NumberStyles.HexNumber);

            Kulers[colorIndex] = new Color((byte)rInt, (byte)gInt, (byte)bInt);
        }
    }
}
