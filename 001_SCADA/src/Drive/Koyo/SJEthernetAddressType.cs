/*
 * Declares an empty internal class with no members or behavior.
 */
namespace SCADA.Drive.Koyo
{
    internal class SJEthernetAddressType
    {
    }
}
