/*
 * Device model for an NGC3 gauge controller. It fills the shared DeviceModel metadata and holds
 * only the NGC3 controller, so every other controller property stays null.
 */
using SMD210API;
using SMD3API;

namespace Valberio.Lansatix.Core.Models
{
    public class NGC3Model : DeviceModel
    {
        public override Attributes Metadata { get; }
        public override NGC3 ngc3controller { get; set; }
        public override SMD3 smdController { get; } = null;
        public override Valberio.Equipment.SMD4Api.SMD4 smd4Controller { get; } = null;
        public override SMD210 smd210Controller { get; set; } = null;

        //Default constructor
        public NGC3Model()
        {
            // Without a device, the controller and Connection stay null and only Metadata is set.
            // Its Tag is "NGC3_" plus the result of Utils.GetRandomUpper(4), which is called again
            // for each construction.
            Metadata = new Attributes(Classification.GaugeController, "NGC3", "Ion Gauge Controller", "The NGC3 is a high-accuracy Ion Gauge controller that offers integrated pressure measurement and control of Ionisation and Active gauges. ", "/Assets/Images/Products/ngc3-image.png") { Tag = "NGC3_" + Utils.GetRandomUpper(4) };

        }
        //Constructor to build a model from a device
        public NGC3Model(NGC3 Controller)
        {
            // Controller must not be null, since its PortName is read for Connection. Unlike the
            // SMD models, this constructor leaves ConnectionString, Resource and Serial unset.
            ngc3controller = Controller;
            Connection = Controller.PortName;
            Metadata = new Attributes(Classification.GaugeController, "NGC3", "Ion Gauge Controller", "The NGC3 is a high-accuracy Ion Gauge controller that offers integrated pressure measurement and control of Ionisation and Active gauges. ", "/Assets/Images/Products/ngc3-image.png") { Tag = "NGC3_" + Utils.GetRandomUpper(4) };
        }
    }
}
