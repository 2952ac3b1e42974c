// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics): the graphics enums, with the members the game names.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Blend factor (particle settings).</summary>
    public enum Blend
    {
        One = 2,
        SourceAlpha = 5,
        InverseSourceAlpha = 6,
    }

    /// <summary>Buffers a Clear touches.</summary>
    [Flags]
    public enum ClearOptions
    {
        Stencil = 4,
    }

    /// <summary>Colour channels a draw may write.</summary>
    [Flags]
    public enum ColorWriteChannels
    {
        None = 0,
        Red = 1,
        Green = 2,
        Blue = 4,
        Alpha = 8,
    }

    /// <summary>Comparison of a stencil test.</summary>
    public enum CompareFunction
    {
        Always = 8,
        Equal = 3,
    }

    /// <summary>Depth-stencil buffer format.</summary>
    public enum DepthFormat
    {
        Depth24Stencil8 = 3,
    }

    /// <summary>Size of an index.</summary>
    public enum IndexElementSize
    {
        SixteenBits = 0,
    }

    /// <summary>How vertices form primitives.</summary>
    public enum PrimitiveType
    {
        TriangleList = 4,
    }

    /// <summary>Whether a sprite batch saves the device state.</summary>
    public enum SaveStateMode
    {
        SaveState = 1,
    }

    /// <summary>Sprite blending.</summary>
    public enum SpriteBlendMode
    {
        AlphaBlend = 1,
    }

    /// <summary>Sprite mirroring (ignored by the stand-in renderer).</summary>
    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
    }

    /// <summary>Sprite ordering (the stand-in always draws in call order).</summary>
    public enum SpriteSortMode
    {
        Immediate = 1,
    }

    /// <summary>Stencil operation.</summary>
    public enum StencilOperation
    {
        Replace = 3,
    }

    /// <summary>Texture addressing.</summary>
    public enum TextureAddressMode
    {
        Wrap = 1,
    }
}
