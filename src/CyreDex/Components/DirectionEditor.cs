using System.Drawing.Design;

namespace CyreDex.Components
{
    /// <summary>
    /// Design-time editor named by the light classes' property attributes; it adds nothing to
    /// the default editor.
    /// </summary>
    public class DirectionEditor : UITypeEditor
    {
    }
}
