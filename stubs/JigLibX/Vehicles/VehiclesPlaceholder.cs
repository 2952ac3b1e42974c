// Stand-in for JigLibX (JigLibX.Vehicles): only makes the namespace exist for the code's using directive.
namespace JigLibX.Vehicles
{
    /// <summary>
    /// Placeholder: the code imports this namespace but uses nothing from it.
    /// </summary>
    internal static class VehiclesPlaceholder
    {
    }
}
