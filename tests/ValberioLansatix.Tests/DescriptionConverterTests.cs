using System;
using System.ComponentModel;
using System.Linq;
using SMD3API;
using Xunit;

namespace ValberioLansatix.Tests
{
    // The properties panel's list settings (SMD3, SMD4 and Upsilon20 enums of 002): the PropertyGrid shows each member
    // through the enum's TypeConverter and commits a picked entry as that text through the same converter's ConvertFrom.
    public class DescriptionConverterTests
    {
        [Fact]
        public void EveryShownTextIsTakenBackAsItsMember()
        {
            var types = typeof(SMD3).Assembly.GetTypes().Where(t => t.IsEnum && TypeDescriptor.GetConverter(t) is MyDescriptionConverter).ToList();
            Assert.Contains(typeof(Valberio.Equipment.SMD4Api.Mode), types);
            foreach (var type in types)
            {
                var converter = TypeDescriptor.GetConverter(type);
                foreach (var member in Enum.GetValues(type))
                    Assert.Equal(member, converter.ConvertFrom(converter.ConvertToString(member))); // e.g. "Remote" -> Mode.Normal
            }
            Assert.Equal(Mode.Remote, TypeDescriptor.GetConverter(typeof(Mode)).ConvertFrom("Remote")); // a member name still converts
        }
    }
}
