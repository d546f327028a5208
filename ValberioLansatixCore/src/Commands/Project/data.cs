/*
 * Define the two JSON shapes. data is one project record with its name, settings name, zip path
 * and device, NGC3 (gauges), SMD210 and script lists. recentData is the recent-files list with UI
 * preferences, as written to settings.Json.
 */
using Valberio.Lansatix.Core.Models;
using System.Collections.Generic;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class data
    {
        public string Name;
        /// <summary>
        /// Holds the project's SettingsName (the file name plus ".Json"); the loader puts it back
        /// into SettingsName.
        /// </summary>
        public string Path;
        public string ZipPath;
        /// <summary>
        /// The save commands leave NGC3 and SMD210 models out of this list and store them in gauges
        /// and smd210s.
        /// </summary>
        public System.Collections.Generic.List<DeviceModel> devices { get; set; }
        public System.Collections.Generic.List<ScriptModel> scripts { get; set; }
        public System.Collections.Generic.List<DeviceModel> gauges { get; set; }

        public System.Collections.Generic.List<DeviceModel> smd210s { get; set; }
    }
    public class recentData
    {
        public bool AutoAdd
        {
            get;
            set;
        }
        public int TemperatureScale
        {
            get;
            set;
        }

        public int TimeSig
        {
            get;
            set;
        }

        /// <summary>
        /// Filled from the scripting view model's LinePrefix.
        /// </summary>
        public bool prefix
        {
            get;
            set;
        }

        public System.Collections.Generic.List<RecentModel> recents { get; set; }
    }
}
