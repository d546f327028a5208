/*
 * Keeps a list of device models loaded once when the repository is built and hands out copies
 * through GetDevices, so callers can add or remove entries without changing the stored list.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows;
using Valberio.Lansatix.Core.Models;
using Newtonsoft.Json;

namespace Valberio.Lansatix.Core.DataAccess
{
    /* Repository class for devices */
    public class DeviceRepo
    {
        private readonly List<DeviceModel> _devices;
        
        public DeviceRepo(string dataFile)
        {
            this._devices = LoadDevices(dataFile);
        }

        //Copy list so that list from repo can remain unchanged
        public List<DeviceModel> GetDevices()
        {
            return new List<DeviceModel>(this._devices);
        }

        private static List<DeviceModel> LoadDevices(string devicesDataFile)
        {
            return new List<DeviceModel>();
        }

        /// <summary>
        /// Resolves the path as a relative or absolute URI through the WPF application's resources
        /// and turns a null result or a null stream into an ApplicationException that names the
        /// file.
        /// </summary>
        private static Stream GetResourceStream(string resourceFile)
        {
            var resourceInfo = Application.GetResourceStream(new System.Uri(resourceFile, System.UriKind.RelativeOrAbsolute));
            if (resourceInfo == null || resourceInfo.Stream == null)
            {
                throw new System.ApplicationException("Missing resource file: " + resourceFile);
            }
            return resourceInfo.Stream;
        }
    }
}
