/*
 * Builds the application's top-level view model. Each constructor creates an empty ProjectModel,
 * wraps it in a ProjectViewModel, and then takes from it the workspaces container and its
 * device-properties, scripting and SMD210 workspaces for the window to bind to. The import and
 * export settings commands both act on the device-properties workspace. The path constructor also
 * opens a project file through the project's load command. Any exception during setup goes to Log,
 * which offers to open a folder under the user's application-data folder and appends a short crash
 * record there.
 */
using Valberio.Lansatix.Core.Commands.Project;
using Valberio.Lansatix.Core.Models;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace Valberio.Lansatix.Core.ViewModels
{
    public sealed class MainWindowViewModel : ViewModelBase
    {
        public MainWindowViewModel()
        {
            try
            {
                // The name set here does not last: the ProjectViewModel constructor assigns its
                // Name property "Untitled", which writes through to this model.
                ProjectModel model = new ProjectModel() { Name = "Test_Project", SMD4 = new List<SMD4Model>(), SMD3 = new List<SMD3Model>(), Scripts = new List<ScriptModel>(), NGC3 = new List<NGC3Model>(), SMD210 = new List<SMD210Model>() };
                ProjectViewModel = new ProjectViewModel(this, model);
                WorkspacesViewModel = ProjectViewModel.WorkspacesViewModel;
                // First() throws InvalidOperationException if no workspace of the requested type
                // exists. The catch below then logs it, and this property and every later one stay
                // null.
                DevicePropertiesViewModel = WorkspacesViewModel.Workspaces.OfType<DevicePropertiesViewModel>().First();
                ScriptingViewModel = WorkspacesViewModel.Workspaces.OfType<ScriptingViewModel>().First();
                SMD210WorkspaceViewModel = WorkspacesViewModel.Workspaces.OfType<SMD210WorkspaceViewModel>().First();
                ImportSettingsCommand = new ImportSettingsCommand(DevicePropertiesViewModel);
                ExportSettingsCommand = new ExportSettingsCommand(DevicePropertiesViewModel);

            }
            catch (Exception e)
            {
                Log(e);
            }
        }
        public MainWindowViewModel(string path)
        {
            try
            {
                ProjectModel model = new ProjectModel() { Name = "Test_Project", SMD4 = new List<SMD4Model>(), SMD3 = new List<SMD3Model>(), Scripts = new List<ScriptModel>(), NGC3 = new List<NGC3Model>(), SMD210 = new List<SMD210Model>() };
                ProjectViewModel = new ProjectViewModel(this, model);
                WorkspacesViewModel = ProjectViewModel.WorkspacesViewModel;
                DevicePropertiesViewModel = WorkspacesViewModel.Workspaces.OfType<DevicePropertiesViewModel>().First();
                ScriptingViewModel = WorkspacesViewModel.Workspaces.OfType<ScriptingViewModel>().First();
                SMD210WorkspaceViewModel = WorkspacesViewModel.Workspaces.OfType<SMD210WorkspaceViewModel>().First();
                ImportSettingsCommand = new ImportSettingsCommand(DevicePropertiesViewModel);
                ExportSettingsCommand = new ExportSettingsCommand(DevicePropertiesViewModel);
                //Opened once ProjectViewModel is set: loading clears the selections, whose handlers read it.
                ProjectViewModel.LoadProjectCommand.Execute(path);

            }
            catch (Exception e)
            {
                Log(e);
            }
        }
        public string Version { get { return "Version: " + Assembly.GetEntryAssembly().GetName().Version?.ToString(); } }
        private int _ribbonSelectedIndex;
        /// <summary>
        /// Set by ProjectViewModel's selection handlers: 0 when a step motor is selected, 1 for a
        /// script, 2 for an SMD210 device. ProjectsViewModel resets it to 0 on each project change.
        /// </summary>
        public int RibbonSelectedIndex
        {
            get { return _ribbonSelectedIndex; }
            set
            {
                _ribbonSelectedIndex = value;
                OnPropertyChanged(nameof(RibbonSelectedIndex));
            }
        }
        public ProjectViewModel ProjectViewModel { get; set; }
        public WorkspacesViewModel WorkspacesViewModel { get; set; }
        public DevicePropertiesViewModel DevicePropertiesViewModel { get; set; }
        public ScriptingViewModel ScriptingViewModel { get; set; }
        public SMD210WorkspaceViewModel SMD210WorkspaceViewModel { get; set; }
        public ICommand ImportSettingsCommand { get; }
        public ICommand ExportSettingsCommand { get; }


        /// <summary>
        /// Shows a blocking message box that names the log path and opens the log folder in the
        /// shell if the answer is OK. The record is appended only after the dialog closes.
        /// </summary>
        private void Log(Exception ex)
        {
            string path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Valberio\\Valberio Device Control\\log.txt";
            Directory.CreateDirectory(Path.GetDirectoryName(path));

            if (MessageBox.Show("An internal error has occurred, and this application will now close.\r\n\r\nDiagnostic info has been saved to '" + path + "'.\r\n\r\nClick ok to go to this location. Please consider emailing this file to support@device-vendor.example so the crash can be investigated.", "SMD3") == MessageBoxResult.OK)
            {
                Process.Start(Path.GetDirectoryName(path));
            }

            // Frame 0 of an exception's stack trace is the method where it was thrown.
            // GetFileLineNumber returns 0 when no debug symbols are available, so the record can
            // read "Line: 0".
            StackTrace st = new StackTrace(ex, true);
            StackFrame frame = st.GetFrame(0);
            int lineNumber = frame.GetFileLineNumber();
            StringBuilder sb = new StringBuilder();
            // Two blank lines separate this record from earlier ones, because every crash is
            // appended to the same file.
            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(DateTime.Now.ToString());
            sb.AppendLine(ex.Message.ToString());
            sb.AppendLine(frame.GetMethod().DeclaringType.FullName);
            sb.AppendLine("Line: " + lineNumber.ToString());
            File.AppendAllText(path, sb.ToString());
        }
    }
}
