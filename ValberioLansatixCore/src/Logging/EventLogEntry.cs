/*
 * Immutable record of one log message with its severity and creation time.
 */
using System;

namespace Valberio.Lansatix.Core.Logging
{
    public class EventLogEntry
    {
        public DateTime Timestamp { get; }

        public Level Level { get; }

        public string Message { get; }

        public EventLogEntry(Level level, string message)
        {
            // Stamped with local time at construction.
            Timestamp = DateTime.Now;
            Level = level;
            Message = message;
        }
    }
}
