using System.ComponentModel;

namespace CyreDex.Components
{
    /// <summary>
    /// Design-time converter named by the light classes' property attributes; it adds nothing to
    /// the default converter.
    /// </summary>
    public class VectorConverter : TypeConverter
    {
    }
}
