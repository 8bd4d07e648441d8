/*
 * An abstract BaseDevice subtype; its protected constructor lets only subclasses construct it.
 */
namespace SCADA
{
    /// <summary>
    /// devcie
    /// </summary>
    public abstract class RealDevcie : BaseDevice
    {
        protected RealDevcie() { }


    }
}
