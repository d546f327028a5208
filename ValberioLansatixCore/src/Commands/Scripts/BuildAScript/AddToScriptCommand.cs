/*
 * Inserts one fixed, argument-free device call into the script editor for each recognised action
 * label, such as smd.Stop() for "Stop Motor - ". Execute receives the same Tuple<object, object>
 * shape as the other script-builder commands and reaches the editor through the
 * BuildaScriptViewModel given at construction. Labels outside the eight cases place nothing.
 */
using Valberio.Lansatix.Core.ViewModels;
using System;

namespace Valberio.Lansatix.Core.Commands.Scripts.BuildAScript
{
    public class AddToScriptCommand : BaseCommand
    {
        private readonly BuildaScriptViewModel _viewmodel;

        public AddToScriptCommand(BuildaScriptViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            // A parameter that is not a Tuple<object, object> throws InvalidCastException, and a
            // null parameter or item throws NullReferenceException in the ToString calls.
            var input = (Tuple<object, object>)parameter;
            string Label = input.Item1.ToString();
            string Value = input.Item2.ToString();

            // Matching is exact and case-sensitive, including the trailing " - ", so the sender's
            // label text must match these literals character for character.
            switch (Label)
            {
                case "Stop Motor - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.Stop()",
                                }
                            );
                        // Each case ends in break because C# does not allow control to fall
                        // through from one non-empty case into the next.
                        break;
                    }
                case "Quick Stop - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.QuickStop()",
                                }
                            );
                        break;
                    }
                // Clockwise and counter-clockwise moves are two distinct parameterless calls; this
                // command passes no speed or distance.
                case "Move Clockwise - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.MoveVelocityCW()",
                                }
                            );
                        break;
                    }
                case "Move Counter Clockwise - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.MoveVelocityCounterCW()",
                                }
                            );
                        break;
                    }
                // Clear, bake and home each emit a single call with empty parentheses.
                case "Clear - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.Clear()",
                                }
                            );
                        break;
                    }
                case "Start Bake - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.StartBake()",
                                }
                            );
                        break;
                    }
                case "Start Home - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.StartHome()",
                                }
                            );
                        break;
                    }
                // Emergency stop is emitted as its own call, separate from Stop and QuickStop
                // above.
                case "Emergency Stop - ":
                    {
                        _viewmodel.scriptingViewModel.codeEditor.PlaceCode
                            (
                                new[]
                                {
                                    "smd.EmergencyStop()",
                                }
                            );
                        break;
                    }

            }
        }
    }
}
