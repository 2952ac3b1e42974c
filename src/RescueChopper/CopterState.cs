/*
 * Lists the states a chopper can be in, from crashed to in flight.
 */
namespace RescueChopper
{
    public enum CopterState
    {
        crashed,
        landed,
        starting,
        inflight
    }
}
