/*
 * Carries one log entry to event handlers; it does not derive from EventArgs.
 */
namespace Valberio.Lansatix.Core.Logging
{
    public class EventLogEntryEventArgs
    {
        private readonly EventLogEntry _entry;
        public EventLogEntry Entry { get { return _entry; } }

        public EventLogEntryEventArgs(EventLogEntry entry)
        {
            _entry = entry;
        }
    }
}
