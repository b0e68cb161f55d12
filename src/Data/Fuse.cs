/*
 * Detonation triggers: no fuse, a timer, or proximity.
 */
namespace JALNERO.Data
{
    public enum Fuse
    {
        None,
        Timer,
        Proximity
    }
}
