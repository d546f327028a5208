/*
 * Defines an exception type with no members of its own; each constructor only hands its arguments
 * to the matching Exception base constructor.
 */
using System;
using System.Runtime.Serialization;

namespace SMD3API
{
    public class DataMissmatchException : Exception
    {
        public DataMissmatchException()
        {
        }

        public DataMissmatchException(string message)
            : base(message)
        {
        }

        public DataMissmatchException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Lets the Exception base rebuild its state from serialized data when an instance is
        /// deserialized.
        /// </summary>
        protected DataMissmatchException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
