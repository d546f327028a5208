/*
 * Turns a label and value chosen in the script builder into one line of script text and hands it
 * to the scripting view model's code editor. Execute expects a Tuple<object, object> whose first
 * item is a setting label ending in " - " and whose second item is the chosen value, and it turns
 * both into strings with ToString. Most labels paste the value straight into a call such as
 * smd.Mode(value). The micro-step and log labels instead treat the value as an index and pick a
 * fixed call from a table. Code reaches the editor through the BuildaScriptViewModel given at
 * construction, via its scriptingViewModel.codeEditor chain.
 */
using Valberio.Lansatix.Core.ViewModels;
using System;

namespace Valberio.Lansatix.Core.Commands.Scripts.BuildAScript
{
    public class AddToScriptComboCommand : BaseCommand
    {
        /// <summary>
        /// Builder view model whose scriptingViewModel.codeEditor receives every generated line; it
        /// is set once in the constructor and read on each Execute.
        /// </summary>
        private readonly BuildaScriptViewModel _viewmodel;

        /// <summary>
        /// The builder view model is the only reference kept, and it is not null-checked, so a null
        /// argument surfaces on the first Execute that reaches a matching case.
        /// </summary>
        public AddToScriptComboCommand(BuildaScriptViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        /// <summary>
        /// Each matching case hands PlaceCode a one-element string array. A label that matches no
        /// case places no code, and neither do the two index-based labels when the value falls
        /// outside their tables.
        /// </summary>
        public override void Execute(object parameter)
        {
            // The hard cast throws InvalidCastException if the parameter is not exactly a
            // Tuple<object, object>, and a null parameter or null item fails with
            // NullReferenceException on the ToString calls below.
            var input = (Tuple<object, object>)parameter;
            string Label = input.Item1.ToString();
            string Value = input.Item2.ToString();

            // Labels are compared with ordinal, case-sensitive string equality, so the trailing
            // space-dash-space must match the sender's text exactly; "Freewheel -" without the
            // final space matches nothing.
            switch (Label)
            {
                // The value text is spliced in unchanged, with no range or format check, so a
                // value of "2" becomes smd.Mode(2) and any text the sender supplies ends up inside
                // the parentheses.
                case "Operation Mode - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.Mode(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The same splice pattern applies here: a value of "1" yields smd.JoystickMode(1).
                case "Joystick Mode - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.JoystickMode(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The label wording and the emitted call name differ; a value of "0" lands as
                // smd.JoystickAutoSelect(0).
                case "Auto Joystick - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.JoystickAutoSelect(" + Value + ")",
                                }
                            );
                        break;
                    }
                // Maps the external-mode label onto smd.UseExternalEnable, so a value of "1"
                // produces smd.UseExternalEnable(1).
                case "External Mode - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.UseExternalEnable(" + Value + ")",
                                }
                            );
                        break;
                    }
                // Emits the one-argument form, e.g. smd.Freewheel(3) for value "3". The Log table
                // below emits the same name with no argument inside smd.Log, so both forms can
                // appear in generated scripts.
                case "Freewheel - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.Freewheel(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The temperature sensor choice goes to smd.SensorSelect; value "1" becomes
                // smd.SensorSelect(1).
                case "Temperature Sensor - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (   
                                new[]
                                {
                                    "smd.SensorSelect(" + Value + ")",
                                }
                            );
                        break;
                    }
                // Here the value is a list index rather than the argument. Indexes "0" to "5" map
                // to 8, 16, 32, 64, 128 and 256, which is 8 shifted left by the index, and any
                // other value places no code.
                case "Micro-step Resolution - ":
                    {
                        switch (Value)
                        {
                            // Index 0 is the smallest entry in the table, giving 8.
                            case "0":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Resolution(8)",
                                            }
                                        );
                                    break;
                                }
                            // Index 1 doubles the previous entry: 8 × 2 = 16.
                            case "1":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Resolution(16)",
                                            }
                                        );
                                    break;
                                }
                            // Index 2: 8 × 2 × 2 = 32.
                            case "2":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Resolution(32)",
                                            }
                                        );
                                    break;
                                }
                            // Index 3: 8 × 2 × 2 × 2 = 64.
                            case "3":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Resolution(64)",
                                            }
                                        );
                                    break;
                                }
                            // Index 4: 64 × 2 = 128.
                            case "4":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Resolution(128)",
                                            }
                                        );
                                    break;
                                }
                            // Index 5 is the largest entry, 128 × 2 = 256; a value of "6" or above
                            // matches nothing in this inner switch.
                            case "5":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Resolution(256)",
                                            }
                                        );
                                    break;
                                }
                        }
                        // This break leaves the outer label switch after the inner index switch
                        // has either placed a line or matched nothing.
                        break;
                    }
                // Global limit switching is emitted as smd.LimitsEnable(value), e.g.
                // smd.LimitsEnable(1) for "1".
                case "Global Limits - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.LimitsEnable(" + Value + ")",
                                }
                            );
                        break;
                    }

                // The negative-limit polarity value is passed through untouched: "0" gives
                // smd.LimitNegativePolarity(0).
                case "Limit Negative Polarity - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.LimitNegativePolarity(" + Value + ")",
                                }
                            );
                        break;
                    }
                // This mirrors the negative-polarity case for the positive limit, producing
                // smd.LimitPositivePolarity(value).
                case "Limit Positive Polarity - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.LimitPositivePolarity(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The label says Enabled but the call is LimitNegativeEnable; value "1" yields
                // smd.LimitNegativeEnable(1).
                case "Limit Negative Enabled - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.LimitNegativeEnable(" + Value + ")",
                                }
                            );
                        break;
                    }
                // This is the positive counterpart of the previous case, e.g.
                // smd.LimitPositiveEnable(0) for value "0".
                case "Limit Positive Enabled - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.LimitPositiveEnable(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The limits stop mode is written as smd.LimitsStopMode(value); value "2" gives
                // smd.LimitsStopMode(2).
                case "Limits Stop Mode - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.LimitsStopMode(" + Value + ")",
                                }
                            );
                        break;
                    }
                // Emits the one-argument smd.StepEdge(value); index 15 in the Log table uses the
                // same name with no argument.
                case "Step Edge - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.StepEdge(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The Interpolation label maps to smd.StepInterpolation, so "1" becomes
                // smd.StepInterpolation(1); Log index 16 uses the no-argument form.
                case "Interpolation - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.StepInterpolation(" + Value + ")",
                                }
                            );
                        break;
                    }
                // Value "1" produces smd.BoostEnable(1).
                case "Boost Enable - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.BoostEnable(" + Value + ")",
                                }
                            );
                        break;
                    }
                // RS mode becomes smd.RSMode(value), e.g. smd.RSMode(0) for value "0".
                case "RS Mode - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.RSMode(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The USB label maps to smd.USBCom, giving smd.USBCom(1) for value "1".
                case "USB Mode - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.USBCom(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The serial label maps to smd.SerCom; value "0" gives smd.SerCom(0).
                case "Serial Mode - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.SerCom(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The Ethernet label maps to smd.EthCom; value "1" gives smd.EthCom(1).
                case "Ethernet Mode - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.EthCom(" + Value + ")",
                                }
                            );
                        break;
                    }
                // The DHCP flag is emitted as smd.DHCP(value), e.g. smd.DHCP(1) for value "1".
                case "DHCP Enable - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.DHCP(" + Value + ")",
                                }
                            );
                        break;
                    }

                // Log treats the value as an index from "0" to "18" into a fixed 19-entry list of
                // calls. Each call is indexed with [0] and wrapped in smd.Log, so index "8" yields
                // smd.Log(smd.StepFrequency()[0]). AddToScriptIfCommand uses the same index order,
                // so reordering one list without the other makes the two builders disagree.
                case "Log - ":
                    {
                        switch (Value)
                        {
                            // Index 0 is the first entry of the table; the If builder uses index 0
                            // for the same RunCurrent call.
                            case "0":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.RunCurrent()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 1 follows the same wrap: make the call, take element [0], and
                            // pass it to smd.Log.
                            case "1":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.HoldCurrent()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 2: the generated line applies [0] to the call's result, so the
                            // script relies on that result being indexable.
                            case "2":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.AccelerationCurrent()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 3: like every entry in this table, no argument is passed,
                            // unlike the one-argument calls in the cases above.
                            case "3":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.CurrentReductionDelay()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 4 maps to the power-down delay call.
                            case "4":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.PowerdownDelay()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 5 emits Freewheel with no argument, whereas the Freewheel
                            // label case above passes the value as an argument.
                            case "5":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.Freewheel()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 6 maps to the start-frequency call.
                            case "6":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.StartFrequency()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 7: a value of "7" yields smd.Log(smd.Acceleration()[0]).
                            case "7":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.Acceleration()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 8 maps to the step-frequency call.
                            case "8":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.StepFrequency()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 9 maps to deceleration; acceleration sits at index 7, not next
                            // to it.
                            case "9":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.Deceleration()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 10 maps to the stop-frequency call.
                            case "10":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.StopFrequency()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 11 maps to the zero-wait-time call.
                            case "11":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.ZerowaitTime()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 12 maps to the microstep transition call.
                            case "12":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.MicrostepTransition()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 13 emits Resolution with no argument, while the Micro-step
                            // Resolution case above emits it with a value from 8 to 256.
                            case "13":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.Resolution()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 14 maps to the motor temperature call.
                            case "14":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.MotorTemperature()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 15 is the no-argument counterpart of the Step Edge case.
                            case "15":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.StepEdge()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 16 is the no-argument counterpart of the Interpolation case.
                            case "16":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.StepInterpolation()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 17 maps to the actual position call.
                            case "17":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.ActualPosition()[0])",
                                            }
                                        );
                                    break;
                                }
                            // Index 18 is the last entry; "19" or higher, or any non-numeric text,
                            // places no code.
                            case "18":
                                {
                                    _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                                        (
                                            new[]
                                            {
                                                "smd.Log(smd.MotorStandbyFlag()[0])",
                                            }
                                        );
                                    break;
                                }
                        }
                        // Leaves the label switch once the log table has been consulted.
                        break;
                    }
            }
        }
    }
}
