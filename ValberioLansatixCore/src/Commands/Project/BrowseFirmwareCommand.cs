/*
 * Lets the user pick a firmware file with a Windows Forms open dialog and records its name and
 * full path on the firmware view model. A .hex extension, compared case-insensitively, marks the
 * file as correct and turns every listed device's button into an enabled Update button.
 */
using System.IO;
using Valberio.Lansatix.Core.ViewModels;
using System.Windows.Forms;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class BrowseFirmwareCommand : BaseCommand
    {
        private readonly FirmwareViewModel _viewmodel;

        public BrowseFirmwareCommand(FirmwareViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }
        /// <summary>
        /// Always executable, so the dialog can be opened at any time.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            return true;
        }

        public override void Execute(object parameter)
        {

            OpenFileDialog ofd1 = new OpenFileDialog
            {
                Filter = " hex (*.hex) | *.hex| All files (*.*) | *.*",
                ShowHelp = false
            };
            // Cancelling the dialog leaves the view model unchanged.
            if (ofd1.ShowDialog() == DialogResult.OK)
            {
                    _viewmodel.FileName = Path.GetFileName(ofd1.FileName);
                    _viewmodel.FilePath = ofd1.FileName;
                    if (string.Equals(Path.GetExtension(ofd1.FileName), ".hex", System.StringComparison.OrdinalIgnoreCase))
                    {
                        _viewmodel.CorrectFile = true;
                        // the chosen file can be written to any listed device, update found or not
                        foreach (var model in _viewmodel.Devices)
                        {
                            model.ButtonEnabled = true;
                            model.ButtonMessage = "Update";
                        }
                    }
                    else
                    {
                        // A non-hex choice still stores the name and path but clears CorrectFile.
                        // Device buttons set by an earlier hex choice are left as they were.
                        _viewmodel.CorrectFile = false;
                    }


            }

        }


    }
}
