/*
 * Sends user feedback to a server as a URL-encoded form POST and reports the reply in a message
 * box. When settings are requested for a message of type 0, SerializeData first walks the
 * project's step motors and turns each one's settings into JSON, split into two lists by
 * controller kind. The server's reply text is matched against three known strings. Any other
 * reply, and any exception raised anywhere in the send path, ends in the same could-not-connect
 * message. Execute is async void, so the catch block is where every failure ends up.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.ViewModels;
using Newtonsoft.Json;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class SendFeedbackCommand : BaseCommand
    {
        /// <summary>
        /// Created once per command instance and reused for every feedback sent through it.
        /// </summary>
        private readonly HttpClient client;
        /// <summary>
        /// Replaced with a new form on every execution.
        /// </summary>
        private HttpContent content;

        //This is used to get the viewmodel of the workspace this command was called from.
        private readonly FeedbackPageViewModel viewModel;

        //METHODS
        public SendFeedbackCommand(FeedbackPageViewModel viewModel)
        {
            client = new HttpClient();
            this.viewModel = viewModel;
        }

        /// <summary>
        /// Shared by the unknown-reply branch and the exception handler so both failures look the
        /// same to the user.
        /// </summary>
        private static void ShowCouldNotConnectToTheServerMessage()
        {
            Mk_MessageBox.Show("Could not connect to the server.", Mk_MessageBox.MessageBoxIcons.Error);
        }

        // when this command is executed it sends feedback to the server.
        public override async void Execute(object parameter)
        {
            try
            {
                var serializedSettings = "";

                // Settings are attached only when both SendSettings is true and MessageType is 0;
                // every other combination sends an empty Settings field.
                if (viewModel.SendSettings == true && viewModel.MessageType == 0)
                {
                    serializedSettings = SerializeData();
                }
                else
                {
                    serializedSettings = "";
                }

                // Four form fields are sent; MessageType goes as its ToString text, so type 0 is
                // sent as "0".
                content = new FormUrlEncodedContent(new[]
                {
                    new KeyValuePair<string, string>("Version", viewModel.Version),
                    new KeyValuePair<string, string>("Type", viewModel.MessageType.ToString()),
                    new KeyValuePair<string, string>("Feedback", viewModel.Feedback),
                    new KeyValuePair<string, string>("Settings", serializedSettings)
                });

                //the message the server retuens is read here
                var result = await client.PostAsync("https://feedback.example/dev/receive_feedback.php", content);
                // The reply body is read in full before it is compared.
                var responseString = result.Content.ReadAsStringAsync().Result;
                // Each case is an exact, case-sensitive match, so extra whitespace or other
                // wording falls to the default branch.
                switch (responseString)
                {
                    case "Success":
                        Mk_MessageBox.Show("Thank you for your feedback.");
                        break;
                    case "POST value error":
                        Mk_MessageBox.Show("Server failed to receive feedback.", Mk_MessageBox.MessageBoxIcons.Error);
                        break;
                    case "SQL error":
                        Mk_MessageBox.Show("Server failed to add feedback.", Mk_MessageBox.MessageBoxIcons.Error);
                        break;
                    // Any other reply, including an empty body, is treated as a connection
                    // failure.
                    default:
                        ShowCouldNotConnectToTheServerMessage();
                        break;
                }
            }
            catch (Exception e)
            {
                // Errors from serializing, posting or reading the reply all end here with the same
                // message.
                ShowCouldNotConnectToTheServerMessage();
            }
        }

        // serializes the project and adds it to a string
        public string SerializeData()
        {
            // Builds the settings snapshot from ProjectViewModel.Dvm.StepMotors. A motor whose
            // Device has smdController goes to the settings list; otherwise, one with
            // smd4Controller goes to the settingsSMD4 list; one with neither is skipped. Because
            // smdController is checked first, a device with both ends up only in the first list.
            // The SMD4 entries use the SMD4-specific property variants for joystick mode,
            // freewheel, temperature sensor, micro-step resolution, limit polarities, step edge,
            // interpolation and limit stop mode.
            var obj = new List<FeedbackData>();
            var smdList3 = new List<settings>();
            var smdList4 = new List<settingsSMD4>();

            foreach (var smd in viewModel.mainWindow.ProjectViewModel.Dvm.StepMotors)
                if (smd.Device.smdController != null)
                    smdList3.Add(new settings
                    {
                        DeviceName = smd.Device.Name,
                        DeviceJoystickMode = smd.DeviceJoyStickMode,
                        JoystickAutoSelect = smd.JoystickEnable,
                        UseExternal = smd.UseExternal,
                        RunCurrent = smd.RunCurrent,
                        HoldCurrent = smd.HoldCurrent,
                        AccelerationCurrent = smd.AccelerationCurrent,
                        CurrentReductionDelay = smd.CurrentReductionDelay,
                        PowerDownDelay = smd.PowerDownDelay,
                        Freewheel = smd.Freewheel,
                        TemperatureSensor = smd.TemperatureSensor,
                        AccelerationTime = smd.AccelerationTime,
                        DecelerationTime = smd.DecelerationTime,
                        StartFrequency = smd.StartFrequency,
                        Acceleration = smd.Acceleration,
                        StepFrequency = smd.StepFrequency,
                        Deceleration = smd.Deceleration,
                        StopFrequency = smd.StopFrequency,
                        WaitTime = smd.WaitTime,
                        FullStepTransition = smd.FullStepTransition,
                        FullToMicroTransition = smd.FullToMicroTransition,
                        MicroStepResolution = smd.MicroStepResolution,
                        GlobalLimits = smd.GlobalLimits,
                        LimitPositive = smd.LimitPositive,
                        LimitPositiveEnable = smd.LimitPositiveEnable,
                        LimitPositivePolarity = smd.LimitPositivePolarity,
                        PositiveTag = smd.PositiveTag,
                        LimitNegative = smd.LimitNegative,
                        LimitnegativeEnable = smd.LimitNegativeEnable,
                        LimitNegativePolarity = smd.LimitNegativePolarity,
                        NegativeTag = smd.NegativeTag,
                        Baketemp = smd.BakeTemp,
                        StepEdge = smd.StepEdge,
                        StepInterpolation = smd.StepInterpolation,
                        LimitStopMode = smd.LimitStopMode
                    });

                else if (smd.Device.smd4Controller != null)
                    smdList4.Add(new settingsSMD4
                    {
                        DeviceName = smd.Device.Name,
                        SMD4DeviceJoyStickMode = smd.SMD4DeviceJoyStickMode,
                        JoystickAutoSelect = smd.JoystickEnable,
                        UseExternal = smd.UseExternal,
                        RunCurrent = smd.RunCurrent,
                        HoldCurrent = smd.HoldCurrent,
                        AccelerationCurrent = smd.AccelerationCurrent,
                        CurrentReductionDelay = smd.CurrentReductionDelay,
                        PowerDownDelay = smd.PowerDownDelay,
                        FreewheelSMD4 = smd.FreewheelSMD4,
                        TemperatureSensorSMD4 = smd.TemperatureSensorSMD4,
                        AccelerationTime = smd.AccelerationTime,
                        DecelerationTime = smd.DecelerationTime,
                        StartFrequency = smd.StartFrequency,
                        Acceleration = smd.Acceleration,
                        StepFrequency = smd.StepFrequency,
                        Deceleration = smd.Deceleration,
                        StopFrequency = smd.StopFrequency,
                        WaitTime = smd.WaitTime,
                        FullStepTransition = smd.FullStepTransition,
                        FullToMicroTransition = smd.FullToMicroTransition,
                        MicroStepResolutionSMD4 = smd.MicroStepResolutionSMD4,
                        GlobalLimits = smd.GlobalLimits,
                        LimitPositive = smd.LimitPositive,
                        LimitPositiveEnable = smd.LimitPositiveEnable,
                        LimitPositivePolaritySMD4 = smd.LimitPositivePolaritySMD4,
                        PositiveTag = smd.PositiveTag,
                        LimitNegative = smd.LimitNegative,
                        LimitnegativeEnable = smd.LimitNegativeEnable,
                        LimitNegativePolaritySMD4 = smd.LimitNegativePolaritySMD4,
                        NegativeTag = smd.NegativeTag,
                        Baketemp = smd.BakeTemp,
                        StepEdgeSMD4 = smd.StepEdgeSMD4,
                        StepInterpolationSMD4 = smd.StepInterpolationSMD4,
                        LimitStopModeSMD4 = smd.LimitStopModeSMD4
                    });

            // Exactly one FeedbackData is added, so the JSON is an array holding a single object
            // with the project name and both device lists, either of which may be empty.
            obj.Add(new FeedbackData
            {
                Name = viewModel.mainWindow.ProjectViewModel.Name,
                devices = smdList3,
                devicesSMD4 = smdList4
            });


            var serializer = new JsonSerializer
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = Formatting.None,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            JsonSerializerSettings jsonSerializerSettings;
            // Null values are left out, type names are written only where Newtonsoft's Auto rule
            // requires them, output stays on one line and reference loops are skipped instead of
            // throwing.
            jsonSerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto,
                Formatting = Formatting.None,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            // IPAddress values are written through this converter when they appear in the graph.
            jsonSerializerSettings.Converters.Add(new Converter.IPAddressConverter());


            // Formatting.None is passed again here, matching the settings, so the result stays a
            // single line.
            return JsonConvert.SerializeObject(obj, Formatting.None, jsonSerializerSettings);
        }

        /// <summary>
        /// Shape of the JSON root object: the project name plus one list per controller kind.
        /// </summary>
        public class FeedbackData
        {
            public string Name;
            public List<settings> devices { get; set; }
            public List<settingsSMD4> devicesSMD4 { get; set; }
        }
    }
}
