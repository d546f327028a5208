/*
 * Builds the opening line of an if block in the script editor from a Tuple<object, object>
 * parameter. The first item, turned into a string, is an index from "0" to "18" that picks which
 * device call is tested, in the same order as the Log table in AddToScriptComboCommand. The second
 * item is the rest of the condition and is pasted after the call's first element. Each matched
 * index raises the builder view model's InIF counter by one before the line is placed, and an
 * unmatched index changes nothing.
 */
using Valberio.Lansatix.Core.ViewModels;
using System;

namespace Valberio.Lansatix.Core.Commands.Scripts.BuildAScript
{
    public class AddToScriptIfCommand : BaseCommand
    {
        /// <summary>
        /// This is the shared builder view model; both InIF and the code editor reached through
        /// scriptingViewModel are updated through it.
        /// </summary>
        private readonly BuildaScriptViewModel _viewmodel;

        public AddToScriptIfCommand(BuildaScriptViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        /// <summary>
        /// Every matched case performs the same two steps, counter first and code second; only the
        /// tested call differs, and the emitted line ends with an opening brace that this command
        /// leaves unclosed.
        /// </summary>
        public override void Execute(object parameter)
        {   
            // Throws InvalidCastException for anything other than Tuple<object, object>, and
            // NullReferenceException when the parameter or either item is null.
            var input = (Tuple<object, object>)parameter;
            string Label = input.Item1.ToString();
            string Value = input.Item2.ToString();

            // Despite its name, Label holds the numeric index as text and is compared with exact
            // string equality, so "07" or " 7" matches no case.
            switch (Label)
            {
                // Index 0: InIF is raised before PlaceCode runs, so if placing the code throws,
                // the counter has already moved by one.
                case "0":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.RunCurrent()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 1: with Value "< 2" the placed line is if( smd.HoldCurrent()[0] < 2 ){.
                case "1":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.HoldCurrent()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 2: Value is pasted as given, so it must supply both the comparison
                // operator and the operand itself.
                case "2":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.AccelerationCurrent()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 3: two clicks on this entry open two blocks and leave InIF two higher.
                case "3":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.CurrentReductionDelay()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 4 tests the power-down delay call.
                case "4":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.PowerdownDelay()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 5 tests Freewheel with no argument, matching Log index 5.
                case "5":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.Freewheel()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 6 tests the start-frequency call.
                case "6":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.StartFrequency()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 7: Value "> 100" gives if( smd.Acceleration()[0] > 100 ){.
                case "7":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.Acceleration()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 8 tests step frequency.
                case "8":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.StepFrequency()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 9 tests deceleration.
                case "9":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.Deceleration()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 10 tests stop frequency.
                case "10":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.StopFrequency()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 11 tests the zero-wait-time call.
                case "11":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.ZerowaitTime()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 12 tests the microstep transition call.
                case "12":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.MicrostepTransition()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 13 tests the resolution, e.g. Value "== 256" gives if( smd.Resolution()[0]
                // == 256 ){.
                case "13":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.Resolution()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 14 tests motor temperature.
                case "14":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.MotorTemperature()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 15 tests the step edge setting.
                case "15":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.StepEdge()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 16 tests the interpolation setting.
                case "16":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.StepInterpolation()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 17 tests actual position; Value ">= 0" gives if( smd.ActualPosition()[0]
                // >= 0 ){.
                case "17":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.ActualPosition()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
                // Index 18 is the last case; any other Label leaves both InIF and the editor
                // unchanged.
                case "18":
                    {
                        _viewmodel.InIF += 1;
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "if( smd.MotorStandbyFlag()[0] " + Value + " ){",
                                }
                            );
                        break;
                    }
            }
        }
    }
}
