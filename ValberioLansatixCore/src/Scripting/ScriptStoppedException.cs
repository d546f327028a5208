/*
 * Signals that a running script should unwind because a stop was requested; the scripting service
 * throws it and catches it.
 */
using System;

namespace Valberio.Lansatix.Core.Scripting
{
    public class ScriptStoppedException : Exception
    {
        // Standard exception constructors.
        public ScriptStoppedException() { }
        public ScriptStoppedException(string message) : base(message) { }
        public ScriptStoppedException(string message, Exception inner) : base(message, inner) { }
    }
}
