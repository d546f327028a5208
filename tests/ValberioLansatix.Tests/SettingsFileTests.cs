using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using Valberio.Lansatix.Core.Commands.Project;
using Xunit;

namespace ValberioLansatix.Tests
{
    // The device settings file that ExportSettingsCommand writes and ImportSettingsCommand reads. The commands
    // themselves need the properties panel and a file dialog, which don't run under Mono; their file is a list of settings (SMD3)
    // or settingsSMD4, written with TypeNameHandling.All and read back with None.
    public class SettingsFileTests
    {
        [Theory]
        [InlineData(typeof(settings))]
        [InlineData(typeof(settingsSMD4))]
        public void EveryExportedValueIsImportedBack(Type type)
        {
            // every field set to a value that is not its default: enums to their last member
            var exported = Activator.CreateInstance(type);
            foreach (var f in type.GetFields())
            {
                var t = Nullable.GetUnderlyingType(f.FieldType) ?? f.FieldType;
                f.SetValue(exported, t.IsEnum ? Enum.GetValues(t).Cast<object>().Last() : t == typeof(string) ? f.Name
                    : t == typeof(bool) ? true : Convert.ChangeType(t == typeof(double) ? 12.5 : 7, t));
            }
            var list = (IList)Activator.CreateInstance(typeof(System.Collections.Generic.List<>).MakeGenericType(type));
            list.Add(exported);

            var data = JsonConvert.SerializeObject(list, Formatting.None, new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.All,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            });
            var set = (IList)JsonConvert.DeserializeObject(data, list.GetType(),
                new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.None, NullValueHandling = NullValueHandling.Ignore });

            Assert.Single(set);
            foreach (var f in type.GetFields())
                Assert.True(Equals(f.GetValue(exported), f.GetValue(set[0])), f.Name);
        }
    }
}
