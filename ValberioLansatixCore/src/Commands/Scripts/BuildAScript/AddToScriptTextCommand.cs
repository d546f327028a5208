/*
 * Turns one (label, value) pair chosen in the script builder into a line of script code placed in
 * the code editor. The label selects which smd call is written. Numeric labels check the value
 * with float or Int32 TryParse and show a message instead of placing code when the check fails.
 * Text labels are wrapped in quotes. "ForLoop - " opens a for block and raises InLoop, the nesting
 * count that EndLoopCommand lowers when it closes the block.
 */
using System;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Scripts.BuildAScript
{
	public class AddToScriptTextCommand : BaseCommand
	{
		//This is used to get the viewmodel of the workspace this command was called from.
		private readonly BuildaScriptViewModel _viewmodel;

		//METHODS
		public AddToScriptTextCommand(BuildaScriptViewModel viewmodel)
		{
			_viewmodel = viewmodel;
		}

		//Every time this command is called it additds code to the script edited based on the paramter send to it.
		public override void Execute(object parameter)
		{
			// The parameter must be a Tuple<Object, Object>, otherwise the cast throws; both items
			// must be non-null for ToString to succeed.
			var m = (Tuple<Object, Object>) parameter;
			var x = m.Item1.ToString();
			var d = m.Item2.ToString();

			// Labels include the trailing " - " and must match exactly; an unknown label places
			// nothing.
			switch (x)
			{
				case "Select Motor - ":
					// Backslashes are doubled before quotes are escaped, because escaping quotes
					// first would let the added backslashes be doubled as well. For example, a"b
					// becomes smd.Select("a\"b").
					_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.Select(" + "\"" + d.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" + ")");
					break;
				case "Run Current - ":
					// TryParse only validates the value; the inserted text is d itself, so "0.50"
					// stays "0.50" in the script.
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.RunCurrent(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Hold Current - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.HoldCurrent(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Acceleration Current - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.AccelerationCurrent(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Current Reduction Delay - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.CurrentReductionDelay(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Delay - ":
					// Integer labels reject values such as "2.5"; the user is told and nothing is
					// placed.
					if (Int32.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.DelaySeconds(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be an integer, for example 3.");
					}

					break;
				case "Power Down Delay - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.PowerdownDelay(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Start Frequency - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.StartFrequency(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Acceleration - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.Acceleration(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Step Frequency - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.StepFrequency(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Deceleration - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.Deceleration(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Stop Frequency - ":
					if (float.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.StopFrequency(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be a real numeric value, for example 0.5.");
					}

					break;
				case "Wait Time - ":
					if (Int32.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.ZerowaitTime(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be an integer, for example 3.");
					}

					break;
				case "Full Step Transition - ":
					if (Int32.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.MicrostepTransition(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be an integer, for example 3.");
					}

					break;
				case "Temperature - ":
					if (Int32.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.BakeTemperature(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be an integer, for example 3.");
					}

					break;
				case "Move Absolute - ":
					if (Int32.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.MoveAbsolute(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be an integer, for example 3.");
					}

					break;
				case "Move Relative - ":
					if (Int32.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.MoveRelative(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be an integer, for example 3.");
					}

					break;
				case "Slave Address - ":
					if (Int32.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.SlaveAddress(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be an integer, for example 3.");
					}

					break;
				case "Baud Rate - ":
					if (Int32.TryParse(d, out var _))
					{
						_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.BaudRate(" + d + ")");
					}
					else
					{
						Mk_MessageBox.Show("The number must be an integer, for example 3.");
					}

					break;
				case "Start Home - ":
					// The value is placed between quotes as given, with no escaping, unlike the
					// Select and Log cases.
					_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.StartHome(" + "\"" + d + "\"" + ")");
					break;
				case "IP Address - ":
					_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.IP(" + "\"" + d + "\"" + ")");
					break;
				case "Subnet Mask - ":
					_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.Netmask(" + "\"" + d + "\"" + ")");
					break;
				case "Gateway - ":
					_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.Gateway(" + "\"" + d + "\"" + ")");
					break;
				case "Log Custom Message - ":
					// Same escaping order as the Select case, so quotes and backslashes in the
					// message survive inside the string literal.
					_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"smd.Log(" + "\"" + d.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" + ")");
					break;
				case "Comment - ":
					// The value becomes a line comment in the script, placed directly after the
					// slashes.
					_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"//" + d);
					break;
				case "ForLoop - ":
					// The loop variable's character code is 104 plus the nesting depth after the
					// increment. The first open loop gets code 105 and a loop nested inside it
					// gets 106, so nested loops never share a variable.
					var c = (char) 104;
					_viewmodel.InLoop++;
					c += (char) _viewmodel.InLoop;
					// With d = "10", the code placed is for(c = 0; c < 10;c++){ using that
					// character; the block stays open until EndLoopCommand closes it.
					_viewmodel.scriptingViewModel.codeEditor.PlaceCode($"for(" + c + " = 0; " +
					                                                   c + " < " + d +
					                                                   ";" + c + "++){");
					break;
			}
		}
	}
}
