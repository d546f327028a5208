/*
 * Holds one project model and wires around it the device and script stores, their list view
 * models, the workspaces, the project commands and device auto-discovery. Store change events mark
 * the project as unsaved and refresh the lists. Selection handlers keep device and script
 * selections mutually exclusive and switch the main window's ribbon tab. On construction it
 * restores options and recent projects from a settings file in application data, and it loads a
 * project file when a path is given.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.IO.Ports;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Valberio.Equipment.SMD4Api;
using Valberio.Lansatix.Core.Commands;
using Valberio.Lansatix.Core.Commands.Project;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Services;
using Valberio.Lansatix.Core.Stores;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SMD3API;
using SMD4 = Valberio.Equipment.SMD4Api.SMD4;

namespace Valberio.Lansatix.Core.ViewModels
{
    public class ProjectViewModel : ViewModelBase
    {
        private bool _projectBrowserVisible = false;
        /// <summary>
        /// Set to true by the device and script store handlers below; nothing in this class resets
        /// it.
        /// </summary>
        public bool Modified = false;
        public ControllerFinder controllerFinder;
        public MainWindowViewModel mainWindowViewModel;
        public OwnedDevicesStore ownedDevicesStore;
        public OwnedScriptStore ownedScriptStore;
        public ProjectModel projectModel;
        private ObservableCollection<RecentModel> recentModels;
        /// <summary>
        /// Construction order matters. Dvm and Svm are built before WorkspacesViewModel, which is
        /// handed this, because a ScriptingViewModel built on this project reads Dvm.StepMotors and
        /// Svm.SaveScript in its constructor. scriptingViewModel must be set before
        /// GetRecentProjects writes scripting options into it. A non-empty path is loaded last,
        /// after every handler is attached.
        /// </summary>
        public ProjectViewModel(MainWindowViewModel mainWindowViewModel, ProjectModel model, string path = "")
        {
            projectModel = model;
            // Writes through to the model, replacing the name it arrived with, and raises both
            // Name and WindowTitle notifications; recentModel below copies this name.
            Name = "Untitled";
            projectModel.recentModel = new RecentModel() { Name = this.Name, RecentPath = "", LastEdited = DateTime.Now.ToString() };
            ownedDevicesStore = new OwnedDevicesStore();
            ownedScriptStore = new OwnedScriptStore();
            RecentModels = new ObservableCollection<RecentModel>();

            Dvm = new DevicesViewModel(projectModel, ownedDevicesStore);
            Svm = new ScriptsViewModel(projectModel, ownedScriptStore);
            controllerFinder = new ControllerFinder();
            WorkspacesViewModel = new WorkspacesViewModel(mainWindowViewModel, this);
            // Relies on the scripting workspace being at index 1 of Workspaces; any other type
            // there makes the cast throw InvalidCastException.
            scriptingViewModel = (ScriptingViewModel)WorkspacesViewModel.Workspaces[1];
            this.mainWindowViewModel = mainWindowViewModel;


            ProjectBrowserVisible = true;

            AddNewScriptCommand = new AddNewScriptCommand(ownedScriptStore, this);
            AddNewProjectCommand = new AddNewProjectCommand(this);
            CloseProjectBrowserCommand = new CloseProjectBrowserCommand(this);
            DeselectAllCommand = new DeselectAllCommand(this);
            ImportScriptCommand = new ImportScriptCommand(ownedScriptStore, this);
            SaveProjectCommand = new SaveProjectCommand(this);
            FakeSaveProjectCommand = new FakeSaveProjectCommand(this);
            SaveAsProjectCommand = new SaveAsProjectCommand(this);
            SaveSettingsCommand = new SaveSettingsCommand(this);
            LoadProjectCommand = new LoadProjectCommand(this, ownedScriptStore, ownedDevicesStore);
            AddDevicesViewModel = new AddDevicesViewModel(this);

            // The finder raises AutoAddDevice with a port name, and the handler probes that port.
            controllerFinder.AutoAddDevice += ControllerFinder_AutoAddDevice;

            ownedDevicesStore.DevicesChanged += OwnedDevicesStore_DeviceChanged;
            ownedScriptStore.ScriptsChanged += OwnedScriptStore_ScriptChanged;

            // Only the step-motor and script selections are watched, so a change to SelectedNGC3
            // or SelectedSMD210 alone does not switch the ribbon tab.
            Dvm.SelectedStepMotors.CollectionChanged += SelectedStepMotors_CollectionChanged;
            Svm.Selected.CollectionChanged += SelectedScripts_CollectionChanged;

            GetRecentProjects();

            if (path != "")
            {
                LoadProjectCommand.Execute(path);
            }
        }
        public ObservableCollection<RecentModel> RecentModels
        {
            get { return recentModels; }
            set
            {
                recentModels = value;
                OnPropertyChanged(nameof(RecentModels));
            }
        }
        public WorkspacesViewModel WorkspacesViewModel { get; set; }
        public bool ProjectBrowserVisible
        {
            get
            {
                return _projectBrowserVisible;
            }
            set
            {
                _projectBrowserVisible = value;
                OnPropertyChanged(nameof(ProjectBrowserVisible));
            }
        }
        /// <summary>
        /// Recomputed from the model name on each read, which is why the Name setter also raises a
        /// WindowTitle notification.
        /// </summary>
        public string WindowTitle
        {
            get
            {
                if (projectModel != null)
                    return "VALBERIO Device Control - " + projectModel.Name;

                return "";
            }
        }

        public string Name
        {
            get
            {
                if (projectModel != null)
                    return projectModel.Name;

                return "";
            }
            set
            {
                projectModel.Name = value;
                OnPropertyChanged(nameof(Name));
                OnPropertyChanged(nameof(WindowTitle));
            }
        }
        public bool AutoAdd
        {
            get { return controllerFinder.AutoAdd; }
            set
            {
                controllerFinder.AutoAdd = value;
                OnPropertyChanged(nameof(AutoAdd));
            }
        }
        public DevicesViewModel Dvm { get; set; }
        public AddDevicesViewModel AddDevicesViewModel { get; }
        public ScriptsViewModel Svm { get; set; }
        public ScriptingViewModel scriptingViewModel { get; set; }

        public ICommand AddNewScriptCommand { get; set; }
        public ICommand ImportScriptCommand { get; set; }
        public ICommand AddNewProjectCommand { get; }
        public ICommand DeselectAllCommand { get; }
        public ICommand CloseProjectBrowserCommand { get; }
        public ICommand SaveProjectCommand { get; }
        public ICommand FakeSaveProjectCommand { get; }
        public ICommand SaveSettingsCommand { get; }
        public ICommand SaveAsProjectCommand { get; }
        public ICommand LoadProjectCommand { get; }
        public event Action SelectionChanged;
        /// <summary>
        /// Reads settings.Json from the user's application-data folder as a JSON list of recentData
        /// entries and applies only the first entry. That entry restores auto-add, the temperature
        /// scale, the scripting time format and the line-prefix option, and appends its recent
        /// projects to RecentModels. A missing file is created empty so that later saves find it.
        /// </summary>
        private void GetRecentProjects()
        {
            string json;
            string URI = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valberio\\Valberio Device Control\\settings.Json");

            Directory.CreateDirectory(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valberio\\Valberio Device Control"));

            if (File.Exists(URI))
            {
                json = File.ReadAllText(URI);

                List<Commands.Project.recentData> Settings = JsonConvert.DeserializeObject<List<Commands.Project.recentData>>(json, new JsonSerializerSettings()
                {
                    TypeNameHandling = TypeNameHandling.None,
                    NullValueHandling = NullValueHandling.Ignore
                });




                // A file that exists but is empty, as created on first run, skips this block. The
                // guard tests the raw text, so the deserialized list is never indexed in that
                // case.
                if (json != "")
                {
                    AutoAdd = Settings[0].AutoAdd;
                    Dvm.TemperatureSetting = Settings[0].TemperatureScale;
                    scriptingViewModel.TimeSig = Settings[0].TimeSig;
                    scriptingViewModel.LinePrefix = Settings[0].prefix;
                    foreach (RecentModel model in Settings[0].recents)
                    {
                        RecentModels.Add(model);
                    }
                }
            }
            else
            {
                File.Create(URI).Dispose();
            }
        }
        /// <summary>
        /// Probes the port twice in sequence: first as an SMD4 over USB with the text protocol,
        /// then as an SMD3 with the connection string "&lt;port&gt; Text", for example "COM5 Text"
        /// for port COM5. Each probe that connects with an open port wraps the device in a view
        /// model and adds it to ownedDevicesStore for this project. The SMD3 probe runs whatever
        /// the SMD4 probe's outcome.
        /// </summary>
        private void ControllerFinder_AutoAddDevice(string portname)
        {
            SMD4 smd4 = new SMD4();
            ConnectionDescriptor cd = new ConnectionDescriptor();

            cd.Interface = ComsInterface.USB;
            cd.SlaveAddress = null;
            cd.Protocol = ComsProtocol.Text;
            cd.PortName = portname;

            SerialPort serial = new SerialPort();

            try
            {
                serial.PortName = portname;

                string devicename = portname + " Text";
                if (smd4.Connect(cd))
                {
                    if (smd4.PortIsOpen)
                    {
                        // An error while building or adding the view model is shown to the user
                        // and rethrown, and the outer catch then swallows it. A failure here
                        // therefore never stops the SMD3 attempt, and connection failures reach
                        // the outer catch without any message.
                        try
                        {
                            SMD4ViewModel SVM = new SMD4ViewModel(new SMD4Model(smd4) { ConnectionString = devicename, connectDes = smd4.ConDescriptor }, Dvm, ownedDevicesStore, WorkspacesViewModel, CandidatesViewModel.ControllerType.SMD4);
                            ownedDevicesStore.AddNewDevice(SVM, projectModel);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                            throw;
                        }

                    }
                }
            }
            catch (Exception)
            {

            }
            SMD3 SMD3 = new SMD3();
            SerialPort sc = new SerialPort();

            try
            {
                sc.PortName = portname;

                string devicename = portname + " Text";
                if (SMD3.Connect(devicename))
                {
                    if (SMD3.PortIsOpen)
                    {
                        try
                        {
                            SMD3ViewModel SVM = new SMD3ViewModel(new SMD3Model(SMD3) { ConnectionString = devicename }, Dvm, ownedDevicesStore, WorkspacesViewModel, CandidatesViewModel.ControllerType.SMD3);
                            ownedDevicesStore.AddNewDevice(SVM, projectModel);
                        }
                        catch (Exception e)
                        {
                            MessageBox.Show(e.Message);
                            throw;
                        }

                    }
                }
            }
            catch (Exception)
            {

            }
        }

        public void SetProject(ProjectModel model)
        {
        }

        /// <summary>
        /// Runs on each ScriptsChanged from the script store: it flags the project as unsaved and
        /// rebuilds the script list in Svm.
        /// </summary>
        private void OwnedScriptStore_ScriptChanged()
        {
            Modified = true;
            Svm.UpdateScripts();
        }

        private void OwnedDevicesStore_DeviceChanged()
        {
            Modified = true;
            Dvm.UpdateDevices();
        }
        /// <summary>
        /// Selecting a script clears all three device selections and switches the ribbon to tab 1.
        /// Clearing SelectedStepMotors re-enters the step-motor handler below, but its count is
        /// then 0, so it does nothing and the handlers do not loop. A selection that becomes empty
        /// leaves the tab unchanged.
        /// </summary>
        public void SelectedScripts_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Svm.Selected.Count > 0)
            {
                Dvm.SelectedNGC3.Clear();
                Dvm.SelectedStepMotors.Clear();
                Dvm.SelectedSMD210.Clear();
                mainWindowViewModel.RibbonSelectedIndex = 1;
            }
        }
        /// <summary>
        /// Mirror of the script handler. A step-motor selection clears the scripts and picks the
        /// tab from the item at index 0: 2 for SMD210 or DummySMD210, 0 for any other type. A mixed
        /// multi-selection follows that first item only.
        /// </summary>
        private void SelectedStepMotors_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (Dvm.SelectedStepMotors.Count > 0)
            {
                Svm.Selected.Clear();
                if ((Dvm.SelectedStepMotors.Count > 0 &&
                    Dvm.SelectedStepMotors[0].DeviceType == CandidatesViewModel.ControllerType.SMD210) || (Dvm.SelectedStepMotors[0].DeviceType == CandidatesViewModel.ControllerType.DummySMD210))
                {
                    mainWindowViewModel.RibbonSelectedIndex = 2;
                    return;
                }

                mainWindowViewModel.RibbonSelectedIndex = 0;
            }
        }
        public void OnSelectionChanged()
        {
            SelectionChanged?.Invoke();
        }
        /// <summary>
        /// Neither selection handler acts on an empty collection, so deselecting everything changes
        /// no ribbon tab.
        /// </summary>
        public void DeselectAll()
        {
            Dvm.SelectedStepMotors.Clear();
            Svm.Selected.Clear();
            Dvm.SelectedNGC3.Clear();
            Dvm.SelectedSMD210.Clear();
        }
    }
}
