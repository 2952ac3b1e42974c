// Stand-in for XNA 3.1 (Microsoft.Xna.Framework.Net): only makes the namespace exist for the code's using directive.
namespace Microsoft.Xna.Framework.Net
{
    /// <summary>
    /// Placeholder: the code imports this namespace but uses nothing from it.
    /// </summary>
    internal static class NetPlaceholder
    {
    }
}
