/*
 * Opens a .valberio project, which is a zip archive, and rebuilds the workspace from it.
 * ReadProject takes the project JSON from the archive's root .Json entry and the script text from
 * the other entries. Execute then starts a new project through AddNewProjectCommand, recreates
 * each device through AddDevice and each script through the script store. Devices are connected as
 * they are added, and a failed connection is ignored. Any other exception in Execute ends in one
 * error box, possibly after part of the new project has already been built.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Converter;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;
using Valberio.Lansatix.Core.ViewModels;
using Newtonsoft.Json;
using static Valberio.Lansatix.Core.ViewModels.CandidatesViewModel;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class LoadProjectCommand : BaseCommand
    {
        /// <summary>
        /// Receives every device view model that AddDevice creates.
        /// </summary>
        private readonly IOwnedDevicesStore _deviceStore;
        private readonly IOwnedScriptStore _scriptStore;
        private readonly ProjectViewModel _viewmodel;

        public LoadProjectCommand(ProjectViewModel viewmodel, IOwnedScriptStore scriptStore, IOwnedDevicesStore deviceStore)
        {
            _viewmodel = viewmodel;
            _scriptStore = scriptStore;
            _deviceStore = deviceStore;
        }

        //The parameter is the path of the project file (command line, recent list); without one the user picks the file.
        public override void Execute(object parameter)
        {
            try
            {
                // A parameter that is not a string counts as none, so the file dialog opens.
                string fileName = parameter as string;
                if (string.IsNullOrEmpty(fileName))
                {
                    var openFile = new OpenFileDialog { Filter = "VALBERIO project file (*.valberio)| *.valberio|All files (*.*) | *.* " };
                    if (openFile.ShowDialog() != DialogResult.OK)
                        return;
                    fileName = openFile.FileName;
                }

                data project = ReadProject(fileName);
                // A file whose JSON lacks any of the four lists is refused before the open project
                // is cleared, so a bad file leaves the current project untouched.
                if (project?.devices == null || project.gauges == null || project.smd210s == null || project.scripts == null)
                    throw new InvalidDataException("Could not read the project file " + fileName + ".");

                // Runs before any device or script is added, so loaded items go into a fresh
                // project rather than the open one.
                _viewmodel.AddNewProjectCommand.Execute(null);
                _viewmodel.Name = project.Name;
                // The stored Path becomes SettingsName, while ZipPath is taken from where the file
                // was actually opened, not from the stored ZipPath, so a moved file is saved back
                // to its new place.
                _viewmodel.projectModel.SettingsName = project.Path;
                _viewmodel.projectModel.ZipPath = Path.GetFullPath(fileName);

                //Files saved before NGC3s and SMD210s were kept out of devices hold them in devices as well.
                foreach (var device in project.devices.Where(d => !(d is NGC3Model || d is SMD210Model)).Concat(project.gauges).Concat(project.smd210s))
                {
                    // Devices are added in this order: the filtered devices list first, then
                    // gauges, then smd210s.
                    AddDevice(device);
                }

                foreach (var script in project.scripts)
                {
                    // breakPoints are copied onto the last script in projectModel.Scripts, the one
                    // AddNewScript has just added.
                    _scriptStore.AddNewScript(_viewmodel.projectModel, script.Name, script.Path, script.Content);
                    if (script.breakPoints != null)
                        _viewmodel.projectModel.Scripts.Last().breakPoints = script.breakPoints;
                }

                // Set after everything is added, so the freshly loaded project starts as
                // unmodified.
                _viewmodel.Modified = false;
            }
            catch (Exception ex)
            {
                Mk_MessageBox.Show(ex.Message, Mk_MessageBox.MessageBoxIcons.Error, "");
            }
        }

        /// <summary>
        /// Reads a project file as SaveAsProjectCommand writes it: the project data from the ".Json" entry at its top,
        /// each script's text from its file in "Scripts" (the data's own text where the file is missing).
        /// </summary>
        public data ReadProject(string fileName)
        {
            string json = null;
            var scriptFiles = new Dictionary<string, string>();

            using (ZipArchive archive = ZipFile.OpenRead(fileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    using (var reader = new StreamReader(entry.Open()))
                    {
                        // FullName equals Name only for entries at the archive root, so a .Json
                        // inside Scripts is kept as a script file. When the root holds several
                        // .Json entries, the last one read wins.
                        if (entry.FullName == entry.Name && entry.Name.EndsWith(".Json"))
                            json = reader.ReadToEnd();
                        else
                            scriptFiles[entry.Name] = reader.ReadToEnd();
                    }
                }
            }

            var serializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.All,
                Error = HandleDeserializationError
            };
            serializerSettings.Converters.Add(new IPAddressConverter());

            // With no root .Json entry the text is "", which deserializes to null, so project is
            // null and Execute throws its "Could not read" message.
            data project = JsonConvert.DeserializeObject<List<data>>(json ?? "", serializerSettings)?.FirstOrDefault();

            foreach (var script in project?.scripts ?? new List<ScriptModel>())
            {
                // Scripts are matched by Name plus ".js". Content and ModifiedContent both get the
                // file's text, so the two are equal after loading; a script with no matching file
                // keeps the text stored in the JSON.
                if (scriptFiles.TryGetValue(script.Name + ".js", out string text))
                    script.Content = script.ModifiedContent = text;
            }

            return project;
        }

        //Creates the device's view model as the add-device commands do (the NGC3 and SMD210 models come back without
        //a controller); a device that doesn't connect is still added,
        //and its connection timer shows it disconnected and tries again.
        private void AddDevice(DeviceModel device)
        {
            // The connection string "Test" selects the Dummy controller type and skips both
            // controller creation here and connecting below.
            bool dummy = device.ConnectionString == "Test";
            DeviceBaseClassViewModel viewModel;

            // Switches on the runtime model type; any model that is not SMD4, SMD3 or NGC3 falls
            // to the SMD210 case.
            switch (device)
            {
                case SMD4Model _:
                    viewModel = new SMD4ViewModel(device, _viewmodel.Dvm, _deviceStore, _viewmodel.WorkspacesViewModel, dummy ? ControllerType.DummySMD4 : ControllerType.SMD4);
                    break;
                case SMD3Model _:
                    viewModel = new SMD3ViewModel(device, _viewmodel.Dvm, _deviceStore, _viewmodel.WorkspacesViewModel, dummy ? ControllerType.DummySMD3 : ControllerType.SMD3);
                    break;
                case NGC3Model _:
                    if (!dummy) device.ngc3controller = new SMD3API.NGC3();
                    viewModel = new NGC3ViewModel(device, _viewmodel.Dvm, _deviceStore, dummy ? ControllerType.DummyNGC3 : ControllerType.NGC3);
                    break;
                default:
                    if (!dummy) device.smd210Controller = new SMD210API.SMD210();
                    viewModel = new SMD210ViewModel(device, _viewmodel.Dvm, _deviceStore, dummy ? ControllerType.DummySMD210 : ControllerType.SMD210);
                    break;
            }

            if (!dummy)
            {
                try
                {
                    // Tries the controllers in this order: SMD4 connects with connectDes, the
                    // others with ConnectionString. When none is set, the last branch throws, and
                    // the empty catch treats that like a failed connection.
                    if (device.smd4Controller != null) device.smd4Controller.Connect(device.connectDes);
                    else if (device.smdController != null) device.smdController.Connect(device.ConnectionString);
                    else if (device.ngc3controller != null) device.ngc3controller.Connect(device.ConnectionString);
                    else device.smd210Controller.Connect(device.ConnectionString);
                }
                catch (Exception)
                {
                }
            }

            // Reached whether or not the connection worked.
            _deviceStore.AddNewDevice(viewModel, _viewmodel.projectModel);
        }

        private void HandleDeserializationError(object sender, Newtonsoft.Json.Serialization.ErrorEventArgs e)
        {
            // Marking the error handled stops Json.NET from throwing, and it carries on with the
            // rest of the document.
            e.ErrorContext.Handled = true;
        }
    }
}
