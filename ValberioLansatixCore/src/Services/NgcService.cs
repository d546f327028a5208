/*
 * Holds no state, and its constructor does nothing.
 */
namespace Valberio.Lansatix.Core.Services
{
    public class NgcService
    {
        public NgcService()
        {
        }
    }
}
