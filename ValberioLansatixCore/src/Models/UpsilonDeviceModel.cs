/*
 * Wraps an UPSILON20 controller as a device model, exposing it through upsilonController and
 * filling Metadata with a random "U20_" tag. The parameterless constructor creates a fresh
 * controller and sets only Metadata. The controller constructor also derives Connection and
 * ConnectionString from the link type, copies the controller's serial when Metadata lacks one, and
 * sets the Resource text.
 */
using System.Runtime.CompilerServices;
using Upsilon20API;
using SMD210API;
using SMD3API;

namespace Valberio.Lansatix.Core.Models
{
    public class UpsilonDeviceModel : DeviceModel
    {
        /// <summary>
        /// This public field is separate from the upsilonController property; neither constructor
        /// assigns it.
        /// </summary>
        public UPSILON20 Controller;

        public override Attributes Metadata { get; }
        public override NGC3 ngc3controller { get; set; }
        public override SMD3 smdController { get; }
        public override Valberio.Equipment.SMD4Api.SMD4 smd4Controller { get; }
        public override UPSILON20 upsilonController { get; }
        public override SMD210 smd210Controller { get; set; }



        public UpsilonDeviceModel()
        {
            upsilonController = new UPSILON20();
            // The tag is "U20_" followed by four characters from Utils.GetRandomUpper; nothing
            // here checks it against other devices' tags.
            var tag = "U20_" + Utils.GetRandomUpper(4);

            Metadata = new Attributes(Classification.MotorDrive, "Upsilon20", "Single-axis bipolar stepper motor drive", "The Upsilon20 is a single-axis bipolar stepper motor drive that is engineered to operate vacuum-compatible stepper motors with maximum performance while minimising temperature rise. It is optimised for use with VALBERIO UHV-compatible motors, and includes an optional encoder input.", "/Assets/Images/Products/ngc3-image.png")
            {
                Tag = tag
            };
        }

        public UpsilonDeviceModel(UPSILON20 controller)
        {
            upsilonController = controller;
            // Only USB uses the port name; every other connection type takes the else branch and
            // reads ip.
            if (controller._connection == ConectionType.USB)
            {
                Connection = upsilonController.PortName;
                ConnectionString = Connection + " Text";
            }
            else
            {
                Connection = upsilonController.ip.ToString();
                // For an ip whose ToString gives X, ConnectionString becomes "NET X 11312 Text".
                ConnectionString = "NET " + Connection + " 11312 Text";
            }
            var tag = "U20_" + Utils.GetRandomUpper(4);

            Metadata = new Attributes(Classification.MotorDrive, "U20", "Upsilon20", "The Upsilon20 is a single-axis bipolar stepper motor drive that is engineered to operate vacuum-compatible stepper motors with maximum performance while minimising temperature rise. It is optimised for use with VALBERIO UHV-compatible motors.", "/Assets/Images/Products/smd3-image.png")
            {
                Tag = tag
            };
            // The serial is copied only when the newly built Attributes has none set.
            if (Metadata.Serial == null)
            {
                Metadata.Serial = upsilonController.Serial;
            }

            // Reuses Connection, so it shows the port name for USB and the IP text otherwise.
            Resource = "Upsilon20 connected (" + Connection + ")";
        }
    }
}
