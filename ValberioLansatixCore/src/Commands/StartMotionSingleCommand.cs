/*
 * Starts motion on one device, chosen by controller type and mode, by putting controller calls on
 * the device's smdService queue rather than calling the controller directly. It first flips the
 * widget's start and stop button flags, then for SMD4, SMD3 and SMD210 checks the connection,
 * marks the device running and starts its widget timer before queuing an absolute, relative,
 * velocity or home move picked from SelectedOption and the direction or movement properties. Bake
 * modes queue a bake start without a connection check or running flag. The command is enabled
 * while the devices view model reports isSelected, re-evaluated on each of its property changes.
 */
using Valberio.Lansatix.Core.ViewModels;



namespace Valberio.Lansatix.Core.Commands
{
    /// <summary>
    /// Command to start the motor.  This command is used by the start buttons in the
    /// device widgets.
    /// </summary>
    public class StartMotionSingleCommand : BaseCommand
    {
        /// <summary>
        /// The single device this command drives; its properties choose the branch and supply the
        /// step targets.
        /// </summary>
        private readonly DeviceBaseClassViewModel _device;

        /// <summary>
        /// Only read for isSelected and listened to for property changes.
        /// </summary>
        private readonly DevicesViewModel _viewModel;

        /// <summary>
        /// Each instance is bound at construction to one device and the shared devices view model;
        /// both fields are readonly, so neither can be swapped later.
        /// </summary>
        public StartMotionSingleCommand(DeviceBaseClassViewModel device, DevicesViewModel viewModel)
        {
            _device = device;

            _viewModel = viewModel;

            _viewModel.PropertyChanged += _viewmodel_PropertyChanged;
        }

        private void _viewmodel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Enablement depends on the devices view model's isSelected, not on any state of _device.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            // if the device is connected
            return _viewModel.isSelected;
        }

        /// <summary>  MEMBER USE ONLY - DO NOT MODIFY  </summary>
        /// <param name="parameter"></param>
        public override void Execute(object parameter)
        {
            //set start /stop button enabled states for the current device.
            _device.StartEnabled = false;
            _device.StopEnabled = true;

            // The button flags above are set before this dispatch whatever branch runs; a device
            // type other than the three handled falls through with nothing queued.
            switch (_device.DeviceType)
            {
                case CandidatesViewModel.ControllerType.SMD4:

                    // Only Normal and Bake modes are handled for SMD4; any other mode queues
                    // nothing.
                    switch (_device.Smd4Mode)
                    {
                        // Normal mode accepts either a serial port or a socket connection; if
                        // neither is open, nothing below runs, IsRunning stays unchanged and no
                        // timer starts.
                        case Equipment.SMD4Api.Mode.Normal:


                            // make sure the device is open ...
                            if (_device.Device.smd4Controller.PortIsOpen || _device.Device.smd4Controller.SocketIsOpen)
                            {
                                // here we call the motor to start ... 
                                _device.IsRunning = true;
                                //Start the Widget's timer
                                _device.WidgetTimer.Start();

                                //selected mechanism goes here...
                                switch (_device.SelectedOption)
                                {
                                    // Movement is compared by its string name, so any value other
                                    // than Absolute queues a relative move.
                                    case 0:   //absolute or relative move
                                        if (_device.Movement.ToString() == "Absolute")
                                        {
                                            // The step target is read when the queued action runs,
                                            // not when it is enqueued, and the steps-button timer
                                            // starts only after the move call returns inside that
                                            // action.
                                            _device.smdService.Enqueue(() =>
                                            {
                                                _device.Device.smd4Controller.MoveAbsoluteAsync(_device.NewAbsoluteStepsSMD4);
                                                _device.StepsButtonTimer.Start();
                                            });
                                        }
                                        else
                                        {
                                            _device.smdService.Enqueue(() =>
                                            {
                                                _device.Device.smd4Controller.MoveRelativeAsync(_device.NewRelativeStepsSMD4);
                                                _device.StepsButtonTimer.Start();
                                            });
                                        }
                                        break;

                                    // A SelectedOption other than 0 or 1 queues nothing, although
                                    // IsRunning was already set and the widget timer already
                                    // started.
                                    case 1: //home

                                        // Any HomeDirection other than Positive homes in the
                                        // negative direction; no steps-button timer is started for
                                        // homing in this branch.
                                        if (_device.HomeDirection.ToString() == "Positive")
                                        {
                                            _device.smdService.Enqueue(() =>
                                            {
                                                _device.Device.smd4Controller.StartHome(Equipment.SMD4Api.Direction.Positive);
                                            });
                                        }
                                        else
                                        {
                                            _device.smdService.Enqueue(() =>
                                            {
                                                _device.Device.smd4Controller.StartHome(Equipment.SMD4Api.Direction.Negative);
                                            });
                                        }
                                        break;
                                }
                            }
                            break;

                        // Bake is queued without a connection check and without setting IsRunning
                        // or starting the widget timer.
                        case Equipment.SMD4Api.Mode.Bake:
                            _device.smdService.Enqueue(() =>
                            {
                                _device.Device.smd4Controller.StartBake();
                            });

                            // emulate button press
                            _device.StartEnabled = false;
                            _device.StopEnabled = true;
                            break;
                    }
                    break;

                // SMD3 checks only the serial port; unlike SMD4 it has no socket alternative.
                case CandidatesViewModel.ControllerType.SMD3:
                    switch (_device.Smd3Mode)
                    {
                        // Remote mode follows the same order as SMD4 Normal: mark running, start
                        // the widget timer, then queue a move chosen by SelectedOption.
                        case SMD3API.Mode.Remote:
                            // make sure the device is open ...
                            if (_device.Device.smdController.PortIsOpen)
                            {
                                // here we call the motor to start ... 
                                _device.IsRunning = true;
                                //Start the Widget's timer
                                _device.WidgetTimer.Start();

                                //selected mechanism goes here...
                                switch (_device.SelectedOption)
                                {
                                    // Direction goes to the controller as a "+" or "-" string; any
                                    // Velocity other than Positive sends "-".
                                    case 0:   //velocity - maintain in case the user switches to it
                                              //select velocity direction
                                        if (_device.Velocity.ToString() == "Positive")
                                        {
                                            // Velocity mode queues a single MoveVelocity call and
                                            // starts no steps-button timer.
                                            _device.smdService.Enqueue(() =>
                                            {
                                                _device.Device.smdController.MoveVelocity("+");
                                            });
                                        }
                                        else
                                        {
                                            _device.smdService.Enqueue(() =>
                                            {
                                                _device.Device.smdController.MoveVelocity("-");
                                            });
                                        }
                                        break;

                                    // Every SelectedOption other than 0 lands here, and this
                                    // branch uses NewAbsoluteSteps and NewRelativeSteps rather
                                    // than the SMD4-specific targets.
                                    default:   //absolute (STng0082)
                                              //select velocity direction
                                        if (_device.Movement.ToString() == "Absolute")
                                        {
                                            _device.smdService.Enqueue(() =>
                                            {
                                                _device.Device.smdController.MoveAbsoluteAsync(_device.NewAbsoluteSteps);
                                                _device.StepsButtonTimer.Start();
                                            });
                                        }
                                        else
                                        {
                                            _device.smdService.Enqueue(() =>
                                            {
                                                _device.Device.smdController.MoveRelativeAsync(_device.NewRelativeSteps);
                                                _device.StepsButtonTimer.Start();
                                            });
                                        }

                                        break;
                                }
                            }
                            break;

                        // As on SMD4, bake skips the port check and leaves IsRunning and the
                        // widget timer untouched.
                        case SMD3API.Mode.Bake:
                            _device.smdService.Enqueue(() =>
                            {
                                _device.Device.smdController.StartBake();
                            });
                            break;

                        // Home mode takes its direction from Velocity, not HomeDirection, and
                        // starts the steps-button timer inside the queued action after StartHome.
                        case SMD3API.Mode.Home:
                            if (_device.Device.smdController.PortIsOpen)
                            {
                                // here we call the motor to start ... 
                                _device.IsRunning = true;

                                //Start the Widget's timer
                                _device.WidgetTimer.Start();

                                //selected mechanism goes here...
                                if (_device.Velocity.ToString() == "Positive")
                                {

                                    _device.smdService.Enqueue(() =>
                                    {
                                        _device.Device.smdController.StartHome("+");
                                        _device.StepsButtonTimer.Start();
                                    });
                                }
                                else
                                {
                                    _device.smdService.Enqueue(() =>
                                    {
                                        _device.Device.smdController.StartHome("-");
                                        _device.StepsButtonTimer.Start();
                                    });
                                }
                            }
                            break;
                    }
                    break;

                // SMD210 has no mode switch: with the port open, SelectedOption alone picks the
                // move, and the steps-button timer is never started for it.
                case CandidatesViewModel.ControllerType.SMD210:
                    // If the port is closed nothing is queued and IsRunning is not set.
                    if (_device.Device.smd210Controller.PortIsOpen)
                    {
                        // here we call the motor to start ... 
                        _device.IsRunning = true;

                        //Start the Widget's timer
                        _device.WidgetTimer.Start();

                        //selected mechanism goes here...
                        switch (_device.SelectedOption)
                        {
                            // Option 0 queues a relative move of 999999 steps signed by Velocity:
                            // Positive gives +999999, anything else -999999.
                            case 0:   //velocity
                                      //select velocity direction
                                if (_device.Velocity.ToString() == "Positive")
                                {
                                    _device.smdService.Enqueue(() =>
                                    {
                                        _device.Device.smd210Controller.MoveRelative(999999);
                                    });
                                }
                                else
                                {
                                    _device.smdService.Enqueue(() =>
                                    {
                                        _device.Device.smd210Controller.MoveRelative(-999999);
                                    });
                                }
                                break;
                            // Any other option moves by NewAbsoluteSteps or NewRelativeSteps
                            // depending on whether Movement's name is Absolute.
                            default:   //absolute (STng0082)
                                      //select velocity direction
                                if (_device.Movement.ToString() == "Absolute")
                                {
                                    _device.smdService.Enqueue(() =>
                                    {
                                        _device.Device.smd210Controller.MoveAbsolute(_device.NewAbsoluteSteps);
                                    });
                                }
                                else
                                {
                                    _device.smdService.Enqueue(() =>
                                    {
                                        _device.Device.smd210Controller.MoveRelative(_device.NewRelativeSteps);
                                    });
                                }

                                break;

                        }
                    }
                    break;

            }
        }
    }
}
