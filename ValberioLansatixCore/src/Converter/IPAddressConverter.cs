/*
 * Lets Json.NET write IPAddress values as their text form and read them back from JSON strings.
 */
using System;
using Newtonsoft.Json;
using System.Net;

namespace Valberio.Lansatix.Core.Converter
{
    public class IPAddressConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(IPAddress);
        }
        
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var ipAddress = value as IPAddress;
            if (ipAddress != null)
            {
                // ToString gives the dotted or colon notation that IPAddress.Parse accepts when
                // the value is read back.
                writer.WriteValue(ipAddress.ToString());
            }
            else
            {
                throw new JsonSerializationException("Expected IPAddress object.");
            }
        }
        
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            // A JSON null arrives as a Null token rather than a String token, so it also ends in
            // the exception below; malformed text makes IPAddress.Parse throw instead.
            if (reader.TokenType == JsonToken.String)
            {
                return IPAddress.Parse((string)reader.Value);
            }
            throw new JsonSerializationException("Expected string value.");
        }
    }
}
