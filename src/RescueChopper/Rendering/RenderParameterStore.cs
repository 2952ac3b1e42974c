/*
 * Global rendering values shared through public, writable static members: menu and HUD colours,
 * palette colours, shader lighting parameters and technique name strings. Nothing here is
 * computed; code such as BonusHelper reads these values when it draws, so a change applies from
 * the next read.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;

namespace RescueChopper.Rendering
{
    /// <summary>
    /// all the parameters needed for rendering
    /// </summary>
    public static class RenderParameterStore
    {

        /// <summary>
        /// These menu colours have no initializer, so they stay default(Color), transparent black,
        /// until assigned.
        /// </summary>
        public static Color MenuBackground;
        public static Color MenuForeground;
        public static Color MenuText;

        public static Color MenuSelectedBackground;
        public static Color MenuSelectedForeground;
        public static Color MenuSelectedText;
        
        public static Color ColourOne = Color.White;
        public static Color ColourTwo = Color.Gray;
        public static Color ColourThree = Color.Black;
        /// <summary>
        /// These start as Vector4.Zero until set; BonusHelper uses X, Y and Z as red, green and
        /// blue, with alpha forced to 1.
        /// </summary>
        public static Vector4 KulerMain { get; set; }
        public static Vector4 KulerBase { get; set; }
        public static Vector4 KulerHighlight { get; set; }

        // values for simplemodellowlight shader para s 
        public static Vector3 lightDir0 = Vector3.Normalize(new Vector3(-1, -1, 1));
        public static Vector4 AmbientColor = Color.White.ToVector4();
        public static float AmbientIntensity = .35f;

        //new shader variables
        public static Vector4 KeyLightColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);// You can get creative here...
        public static float KeyLightIntensity = 0.40f;

        public static Vector4 FillLightColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);// You can get creative here...
        public static float FillLightIntensity = 0.30f;

        public static Vector4 BackLightColor = new Vector4(1.0f, 1.0f, 1.0f, 1.0f);// You can get creative here...
        public static float BackLightIntensity = 0.30f;

        public static float Specularity = 64.0f;
        public static float SpecularHighlight = .8f;
        public static float SpecularIntensity = .70f;

        public static float PointLightIntensity = .3f;
        public static Vector3 LightAttn = new Vector3(.15f, .01f, .001f);

        /// <summary>
        /// Technique names are kept as strings, so renaming one changes what any lookup by that
        /// name finds.
        /// </summary>
        public static string TechniqueFourLights = "ThereAreFourLights";
        public static string ThereAreNoCavs = "ThereAreNoCavs";

        public static string BasicTextured = "Textured";

        public static Color CheckPointRingColor = Color.Green;
        public static Color CheckPointTextColor = Color.White;
        public static Color CheckPointFinishColor = Color.Red;
        public static Color CheckPointFinishTextColor = Color.White;

        public static Color MissionStartTextColor = Color.White;
        public static Color MissionInZoneColor = Color.Red;
        public static Color MissionNotInZoneColor = Color.White;
        public static Color MissionStartFlagColor = Color.White;

        public static Color ReadyBannerColor = Color.Blue;
        public static Color ReadyLetterColor = Color.LightSkyBlue;
        public static Color GoLetterColor = Color.LightSlateGray;

        public static Color TimerColor = Color.White;
        /// <summary>
        /// Used as the text colour of the bonus pop-ups created by BonusHelper.
        /// </summary>
        public static Color ScoreColor = Color.White;

        public static Color MiniMapRim = Color.White;
        
    }
}
