/*
 * Resets the open project in place, clearing the existing view model and model collections and
 * flags rather than building new objects.
 */
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class AddNewProjectCommand : BaseCommand
    {
        private readonly ProjectViewModel _viewmodel;

        public AddNewProjectCommand(ProjectViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        //Leaves the project empty and untitled: devices are disconnected and dropped, scripts removed.
        public override void Execute(object parameter)
        {
            // Selection is cleared before the device lists are emptied.
            _viewmodel.DeselectAll();
            // For each device, its three timers are stopped before its controllers are
            // disconnected; the null-conditional calls mean only controllers that exist get
            // Disconnect.
            foreach (var device in _viewmodel.Dvm.StepMotors)
            {
                device.ConnectionTimer.Stop();
                device.WidgetTimer.Stop();
                device.StepsButtonTimer.Stop();
                device.Device.smd4Controller?.Disconnect();
                device.Device.smdController?.Disconnect();
                device.Device.ngc3controller?.Disconnect();
                device.Device.smd210Controller?.Disconnect();
            }

            // Both the model's per-type lists and the view model's lists are cleared, then
            // UpdateDevices and UpdateScripts are called so the views reflect the empty state.
            var model = _viewmodel.projectModel;
            model.SMD4.Clear();
            model.SMD3.Clear();
            model.NGC3.Clear();
            model.SMD210.Clear();
            model.Scripts.Clear();
            _viewmodel.Dvm.StepMotors.Clear();
            _viewmodel.Dvm.SMD4s.Clear();
            _viewmodel.Dvm.SMD3s.Clear();
            _viewmodel.Dvm.NGC3s.Clear();
            _viewmodel.Dvm.SMD210s.Clear();
            _viewmodel.Dvm.UpdateDevices();
            _viewmodel.Svm.UpdateScripts();

            _viewmodel.Name = "Untitled";
            // With SettingsName and ZipPath null, the project has no saved location; Modified is
            // false, so it counts as unchanged.
            model.SettingsName = null;
            model.ZipPath = null;
            _viewmodel.Modified = false;
            _viewmodel.ProjectBrowserVisible = false;
        }
    }
}
