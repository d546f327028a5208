/*
 * Device model for an SMD3 drive. The default constructor makes a new SMD3 controller. The other
 * constructor wraps an existing controller and copies its port name and serial number into the
 * shared fields. In both cases every other controller property stays null.
 */
using SMD210API;
using SMD3API;

namespace Valberio.Lansatix.Core.Models
{
    public class SMD3Model : DeviceModel
    {
        public override Attributes Metadata { get; }
        public override NGC3 ngc3controller { get; set; } = null;
        public override SMD3 smdController { get; } = null;
        public override Valberio.Equipment.SMD4Api.SMD4 smd4Controller { get; } = null;
        public override SMD210 smd210Controller { get; set; } = null;

        //Default constructor
        public SMD3Model()
        {
            // smdController is get-only, so it can be assigned only in a constructor; creating a
            // new SMD3 here gives a model built this way a controller.
            smdController = new SMD3();
            Metadata = new Attributes(Classification.MotorDrive, "SMD3", "Stepper motor drive", "The SMD3 is a single-axis bipolar stepper motor drive that is engineered to operate vacuum-compatible stepper motors with maximum performance while minimising temperature rise. It is optimised for use with VALBERIO UHV-compatible motors.", "/Assets/Images/Products/smd3-image.png") { Tag = "SMD3_" + Utils.GetRandomUpper(4) };
        }

        //Constructor to build a model from a device
        public SMD3Model(SMD3 controller)
        {
            smdController = controller;
            Connection = smdController.PortName;
            ConnectionString = Connection + " Text";
            Metadata = new Attributes(Classification.MotorDrive, "SMD3", "Stepper motor drive", "The SMD3 is a single-axis bipolar stepper motor drive that is engineered to operate vacuum-compatible stepper motors with maximum performance while minimising temperature rise. It is optimised for use with VALBERIO UHV-compatible motors.", "/Assets/Images/Products/smd3-image.png"){Tag = "SMD3_" + Utils.GetRandomUpper(4)};
            // The Attributes constructor and the Tag initializer leave Serial null, so the
            // controller's Serial is copied here.
            if (Metadata.Serial == null) { Metadata.Serial = smdController.Serial; }
            // For port COM3 this gives Resource "SMD3 on COM3" and ConnectionString "COM3 Text".
            Resource = "SMD3 on " + Connection;
        }
    }
}
