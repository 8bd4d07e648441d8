/*
 * Reuses the S2F39 message layout and behavior, adding no members.
 */
namespace SCADA.SECS
{
    public class S3F15:S2F39
    {
    }
}
