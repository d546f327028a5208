/*
 * Saves the workspace's code lines to a text file picked in a save dialog, one line per entry in
 * the form Code|Arguments, so a line with code "D" and arguments "500" is written as "D|500".
 */
using Valberio.Lansatix.Core.ViewModels;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Media.Effects;
using System.Windows.Forms;

namespace Valberio.Lansatix.Core.Commands.Devices.SMD210Commands
{
    public class SaveSMD210Command : BaseCommand
    {
        private readonly SMD210WorkspaceViewModel _viewmodel;

        public SaveSMD210Command(SMD210WorkspaceViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            var saveSMD210 = new SaveFileDialog();
            saveSMD210.Filter = "txt files (*.txt)|*.txt|All files (*.*)|*.*";

            // Cancelling the dialog writes nothing.
            if (saveSMD210.ShowDialog() == DialogResult.OK)
            {
                // StreamWriter given a path creates the file, or overwrites it if it already
                // exists.
                using (var saveLine = new StreamWriter(Path.GetFullPath(saveSMD210.FileName)))
                {
                    foreach (var line in _viewmodel.SMD210Code)
                    {
                        saveLine.WriteLine(line.Code + "|" + line.Arguments);
                    }
                }
            }
        }
    }
}
