/*
 * Device model for an SMD4 drive, which can be reached through a serial port or a network socket.
 * The device constructor takes the Connection text from whichever link is open. It then adds the
 * controller's protocol to form ConnectionString and copies the product serial number into the
 * metadata.
 */
using Valberio.Equipment.SMD4Api;
using SMD210API;
using SMD3API;

namespace Valberio.Lansatix.Core.Models
{
    public class SMD4Model : DeviceModel
    {
        public override DeviceModel.Attributes Metadata { get; }
        public override NGC3 ngc3controller { get; set; } = null;
        public override SMD3 smdController { get; } = null;
        public override SMD4 smd4Controller { get; } = null;
        public override SMD210 smd210Controller { get; set; } = null;

        //Constructor to build a model without a device associated with it
        public SMD4Model()
        {
            // A new SMD4 gives the model a controller even without hardware, since smd4Controller
            // is get-only and can be set only in a constructor.
            smd4Controller = new SMD4();

            Metadata = new DeviceModel.Attributes(DeviceModel.Classification.MotorDrive, "SMD4", "Stepper motor drive", "The SMD4 is a single-axis bipolar stepper motor drive that is engineered to operate vacuum-compatible stepper motors with maximum performance while minimising temperature rise. It is optimised for use with VALBERIO UHV-compatible motors.", "/Assets/Images/Products/smd4-image.png") { Tag = "SMD4_" + Utils.GetRandomUpper(4) };
        }

        //Constructor to build a model from a device
        public SMD4Model(SMD4 controller)
        {
            smd4Controller = controller;

            // An open serial port takes priority over an open socket. With neither open,
            // Connection is the literal text "Null", which then also appears in ConnectionString
            // and Resource.
            if (smd4Controller.PortIsOpen) { Connection = smd4Controller.PortName; }
            else if (smd4Controller.SocketIsOpen) { Connection = smd4Controller.IP.ToString(); }
            else { Connection = "Null"; }

            ConnectionString = Connection + " " + smd4Controller.GetProtocol().ToString();
            Metadata = new DeviceModel.Attributes(DeviceModel.Classification.MotorDrive, "SMD4", "Stepper motor drive", "The SMD4 is a single-axis bipolar stepper motor drive that is engineered to operate vacuum-compatible stepper motors with maximum performance while minimising temperature rise. It is optimised for use with VALBERIO UHV-compatible motors.", "/Assets/Images/Products/smd4-image.png") { Tag = "SMD4_" + Utils.GetRandomUpper(4) };

            // Serial is still null at this point, so the numeric ProductSerialNumber is converted
            // to text and stored here.
            if (Metadata.Serial == null) { Metadata.Serial = (smd4Controller.ProductSerialNumber).ToString(); }
            Resource = "SMD4 on " + Connection;
        }
    }
}
