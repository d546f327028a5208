using Valberio.Equipment.SMD4Api;
using Newtonsoft.Json;
using SMD210API;
using SMD3API;

namespace Valberio.Lansatix.Core.Models
{
    /// <summary>
    /// This virtual class contains all of the common data structures between all models.
    /// This tactic is used to create a single point of access for all homogenous devices aswell as allow 
    /// seperation of normally hard to combine classes.
    /// </summary>
    public abstract class DeviceModel
    {
        public abstract Attributes Metadata { get; }

        /*
         * Common definitions for all models
         */
        [JsonIgnore] public abstract NGC3 ngc3controller {get; set; }
        [JsonIgnore] public abstract SMD3 smdController { get; }
        [JsonIgnore] public abstract SMD4 smd4Controller { get; }
        [JsonIgnore] public abstract SMD210 smd210Controller { get; set; }
        public string Name { get; set; }
        public State Status { get; set; }
        public string Resource { get; set; }
        public string ConnectionString { get; set; }
        public ConnectionDescriptor connectDes { get; set; }
        public string Connection { get; set; }

        protected DeviceModel()
        {
        }

        public class Attributes
        {
            public string Tag { get; set; }
            public Classification Classification { get; }
            public string Manufacturer { get; }
            public string Model { get; }
            public string Title { get; }
            public string Description { get; }
            public string Serial { get; set; }
            public string ProductImageResourcePath { get; }

            public Attributes(Classification classification,
                string model, string title, string description, string productImageResourcePath)
            {
                Classification = classification;
                Manufacturer = "Example Devices Ltd.";
                Model = model;
                Title = title;
                Description = description;
                ProductImageResourcePath = productImageResourcePath;
            }
        }

        public enum Classification
        {
            Undefined,
            MotorDrive,
            GaugeController
        }

        public enum State
        {
            Disconnected,
            Ready,
            Fault
        }
    }
}
