// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Graphics.PackedVector): only makes the namespace exist for the code's using directives.
namespace Microsoft.Xna.Framework.Graphics.PackedVector
{
    /// <summary>
    /// Placeholder: the code imports this namespace but uses nothing from it.
    /// </summary>
    internal static class PackedVectorPlaceholder
    {
    }
}
