/*
 * Starts motion on each device in the collection according to its controller type and mode,
 * queuing controller calls on the device's smdService. The command is enabled while the devices
 * view model has any StepMotors, checked again on every property change. With an empty collection,
 * a canned message is shown instead.
 */
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Valberio.Lansatix.Core.Commands
{
    public class StartMotionCommand : BaseCommand
    {
        private readonly ObservableCollection<DeviceBaseClassViewModel> _devices;
        private readonly DevicesViewModel _viewModel;

        public StartMotionCommand(ObservableCollection<DeviceBaseClassViewModel> devices, DevicesViewModel viewModel)
        {
            _devices = devices;
            _viewModel = viewModel;
            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        public override bool CanExecute(object parameter)
        {
            // CanExecute looks at StepMotors while Execute works on the collection, so the command
            // can be enabled with an empty collection, and Execute then shows the
            // SelectDeviceFirst message.
            return _viewModel.StepMotors.Count > 0;
        }

        public override void Execute(object parameter)
        {
            if (_devices.Count > 0)
            {
                foreach (DeviceBaseClassViewModel dv in _devices)
                {
                    // The flags flip before any check, and only the default case sets them back;
                    // for example, an SMD3 in Remote mode with its port closed ends with Start
                    // disabled and Stop enabled.
                    dv.StartEnabled = false;
                    dv.StopEnabled = true;

                    switch (dv.DeviceType)
                    {
                        case CandidatesViewModel.ControllerType.SMD4:
                            switch (dv.Smd4Mode)
                            {
                                case Equipment.SMD4Api.Mode.Normal:
                                    // An SMD4 in Normal mode can use either its serial port or its
                                    // socket, and neither one being open skips the move.
                                    if (dv.Device.smd4Controller.PortIsOpen || dv.Device.smd4Controller.SocketIsOpen)
                                    {
                                        dv.IsRunning = true;
                                        dv.WidgetTimer.Start();
                                        // SMD4 only moves when SelectedOption is 0; any other
                                        // option still sets IsRunning and starts WidgetTimer but
                                        // queues nothing.
                                        if (dv.SelectedOption == 0)
                                        {
                                            // Movement is compared by its text, so any value other
                                            // than "Absolute" takes the relative path.
                                            if (dv.Movement.ToString() == "Absolute")
                                            {
                                                // The lambda reads NewAbsoluteStepsSMD4 when the
                                                // queue runs it, not when it is enqueued, and
                                                // StepsButtonTimer starts only after the move call
                                                // returns.
                                                dv.smdService.Enqueue(new System.Action(() => { dv.Device.smd4Controller.MoveAbsoluteAsync(dv.NewAbsoluteStepsSMD4); dv.StepsButtonTimer.Start(); }));
                                            }
                                            else
                                            {
                                                dv.smdService.Enqueue(new System.Action(() => { dv.Device.smd4Controller.MoveRelativeAsync(dv.NewRelativeStepsSMD4); dv.StepsButtonTimer.Start(); }));
                                            }
                                        }
                                    }
                                    break;

                                // Bake is queued without a port check, and neither IsRunning nor
                                // WidgetTimer is set.
                                case Equipment.SMD4Api.Mode.Bake:
                                    dv.smdService.Enqueue(new System.Action(() => { dv.Device.smd4Controller.StartBake(); }));
                                    break;

                                default:
                                    break;
                            }
                            break;

                        case CandidatesViewModel.ControllerType.SMD3:
                            switch (dv.Smd3Mode)
                            {
                                // For SMD3 in Remote mode, SelectedOption 0 selects a continuous
                                // velocity move and any other value selects a step move.
                                case SMD3API.Mode.Remote:
                                    if (dv.Device.smdController.PortIsOpen)
                                    {
                                        dv.IsRunning = true;
                                        dv.WidgetTimer.Start();
                                        if (dv.SelectedOption == 0)
                                        {
                                            // Direction comes from the Velocity text: "Positive"
                                            // sends "+" and anything else sends "-"; velocity
                                            // moves do not start StepsButtonTimer.
                                            if (dv.Velocity.ToString() == "Positive")
                                            {
                                                dv.smdService.Enqueue(new System.Action(() => { dv.Device.smdController.MoveVelocity("+"); }));
                                            }
                                            else
                                            {
                                                dv.smdService.Enqueue(new System.Action(() => { dv.Device.smdController.MoveVelocity("-"); }));
                                            }
                                        }
                                        else
                                        {
                                            if (dv.Movement.ToString() == "Absolute")
                                            {
                                                // SMD3 step moves use NewAbsoluteSteps and
                                                // NewRelativeSteps, not the SMD4-specific fields.
                                                dv.smdService.Enqueue(new System.Action(() => { dv.Device.smdController.MoveAbsoluteAsync(dv.NewAbsoluteSteps); dv.StepsButtonTimer.Start(); }));
                                            }
                                            else
                                            {
                                                dv.smdService.Enqueue(new System.Action(() => { dv.Device.smdController.MoveRelativeAsync(dv.NewRelativeSteps); dv.StepsButtonTimer.Start(); }));
                                            }
                                        }
                                    }
                                    break;

                                case SMD3API.Mode.Bake:
                                    dv.smdService.Enqueue(new System.Action(() => { dv.Device.smdController.StartBake(); }));
                                    break;

                                // Home needs an open port and takes its direction from the
                                // Velocity text the same way velocity moves do; SMD3 modes not
                                // listed here leave only the flipped flags.
                                case SMD3API.Mode.Home:
                                    if (dv.Device.smdController.PortIsOpen)
                                    {
                                        dv.IsRunning = true;
                                        dv.WidgetTimer.Start();
                                        if (dv.Velocity.ToString() == "Positive")
                                        {
                                            dv.smdService.Enqueue(new System.Action(() => { dv.Device.smdController.StartHome("+"); dv.StepsButtonTimer.Start(); }));
                                        }
                                        else
                                        {
                                            dv.smdService.Enqueue(new System.Action(() => { dv.Device.smdController.StartHome("-"); dv.StepsButtonTimer.Start(); }));
                                        }
                                    }
                                    break;
                            }
                            break;

                        // Types with no motion path here, such as NGC3, SMD210 and the dummy
                        // types, get their flags set back so Start stays available.
                        default:
                            dv.StartEnabled = true;
                            dv.StopEnabled = false;
                            break;
                    }
                }
            }
            else
            {
                // Shown once when the collection is empty, with no device flags changed.
                Mk_MessageBox.Show(Mk_MessageBox.CannedMessages.SelectDeviceFirst);
            }
        }
    }
}
