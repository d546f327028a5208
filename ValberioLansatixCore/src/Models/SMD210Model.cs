/*
 * Device model for an SMD210 motor drive, optionally bound to an SMD210 controller reached by port
 * name. Both constructors create an empty CodeLines collection, so it is not null after
 * construction, and both build the same metadata. Only the device constructor fills the connection
 * fields.
 */
using Valberio.Lansatix.Core.Data;
using SMD210API;
using SMD3API;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Models
{
    public class SMD210Model : DeviceModel
    {
        public override DeviceModel.Attributes Metadata { get; }
        public override NGC3 ngc3controller { get; set; } = null;
        public override SMD3 smdController { get; } = null;
        public override Valberio.Equipment.SMD4Api.SMD4 smd4Controller { get; } = null;
        public override SMD210 smd210Controller { get; set; } = null;
        /// <summary>
        /// ObservableCollection raises change notifications when lines are added or removed, which
        /// a bound view can follow.
        /// </summary>
        public ObservableCollection<SMD210CodeLine> CodeLines { get; set; }
        //Constructor to build a model without a device associated with it
        public SMD210Model()
        {
            CodeLines = new ObservableCollection<SMD210CodeLine>();

            Metadata = new DeviceModel.Attributes(DeviceModel.Classification.MotorDrive, "SMD210", "Dual Stepper Motor Drive", "The SMD210 Stepper motor controller drives two motors sequentially under manual control from the front panel; automatically from an internally stored program or remotely via the serial interface. ", "/Assets/Images/Products/smd210_image.png") { Tag = "SMD210_" + Utils.GetRandomUpper(4) };
        }
        //Constructor to build a model from a device
        public SMD210Model(SMD210 Controller)
        {
            smd210Controller = Controller;
            CodeLines = new ObservableCollection<SMD210CodeLine>();
            // Controller must not be null. Connection is its port name and ConnectionString
            // appends " Text", so port COM3 gives "COM3 Text".
            Connection = smd210Controller.PortName;
            ConnectionString = Connection + " Text";

            Metadata = new DeviceModel.Attributes(DeviceModel.Classification.MotorDrive, "SMD210", "Dual Stepper Motor Drive", "The SMD210 Stepper motor controller drives two motors sequentially under manual control from the front panel; automatically from an internally stored program or remotely via the serial interface. ", "/Assets/Images/Products/smd210_image.png") { Tag = "SMD210_" + Utils.GetRandomUpper(4) };
            // For that port, Resource reads "SMD210 connected (COM3)", which is worded differently
            // from the SMD3 and SMD4 models; Serial is not set.
            Resource = "SMD210 connected (" + Connection + ")";
        }
    }
}
