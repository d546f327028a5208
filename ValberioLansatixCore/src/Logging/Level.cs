/*
 * Log entry categories; underlying values run from 0 to 4 in declared order.
 */
namespace Valberio.Lansatix.Core.Logging
{
    public enum Level
    {
        Debug_Error,
        Debug_Pause,
        Debug_Resume,
        Output,
        Success
    }
}
