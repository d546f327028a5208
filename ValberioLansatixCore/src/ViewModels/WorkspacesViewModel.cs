/*
 * Holds the three workspace panels and keeps exactly one of them selected, following both the main
 * window's ribbon tab and changes to Svm.Selected. The constructor builds the panels, selects the
 * first, subscribes to both sources and registers itself on the main window. Selecting a workspace
 * raises its ZIndex to 1 and drops the others to 0, so it is drawn on top. While Pinned is true,
 * selection changes no longer switch panels, though ribbon changes still do.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Windows;

namespace Valberio.Lansatix.Core.ViewModels
{
    public class WorkspacesViewModel : ViewModelBase
    {
        public readonly MainWindowViewModel _mainWindowViewModel;

        private bool pinned;

        private WorkspaceViewModel selectedWorkspace;

        private ObservableCollection<WorkspaceViewModel> workspaces;

        public WorkspacesViewModel(MainWindowViewModel mainWindowViewModel, ProjectViewModel projectViewModel)
        {
            // Every later OfType<...>().First() call relies on this list holding one workspace of
            // each type; if a type is missing, First throws InvalidOperationException.
            workspaces = new ObservableCollection<WorkspaceViewModel>
            {
                new DevicePropertiesViewModel(projectViewModel),
                new ScriptingViewModel(projectViewModel),
                new SMD210WorkspaceViewModel(projectViewModel)
            };
            // Goes through the property so that ZIndex gets set. It must come after the list is
            // filled, because the setter loops over Workspaces.
            SelectedWorkspace = Workspaces.First();
            projectViewModel.Svm.Selected.CollectionChanged += ProjectItemSelection_Changed;
            _mainWindowViewModel = mainWindowViewModel;
            _mainWindowViewModel.WorkspacesViewModel = this;
            _mainWindowViewModel.PropertyChanged += MainWindowViewModel_PropertyChanged;
        }

        public WorkspaceViewModel SelectedWorkspace
        {
            get { return selectedWorkspace; }
            set
            {
                selectedWorkspace = value;
                // The event fires before the ZIndex values change, so listeners see the new
                // selection with the old stacking.
                OnPropertyChanged("SelectedWorkspace");
                foreach (WorkspaceViewModel workspace in Workspaces)
                {
                    workspace.ZIndex = 0;
                }
                // Example: selecting the ScriptingViewModel leaves ZIndex values 0, 1, 0 in list
                // order. A null value is stored and announced, and then this line throws
                // NullReferenceException.
                SelectedWorkspace.ZIndex = 1;
            }
        }

        public ObservableCollection<WorkspaceViewModel> Workspaces
        {
            get { return workspaces; }
            private set
            {
                workspaces = value;
                OnPropertyChanged("Workspaces");
            }
        }

        public bool Pinned
        {
            get { return pinned; }
            set
            {
                pinned = value;
                OnPropertyChanged("Pinned");
            }
        }

        // Switch the visible workspace when another ribbon tab is selected
        private void MainWindowViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MainWindowViewModel mainWindow = _mainWindowViewModel;
            // Only RibbonSelectedIndex changes are acted on; every other property change, or a
            // missing ProjectViewModel, is ignored.
            if (e.PropertyName != "RibbonSelectedIndex" || mainWindow.ProjectViewModel == null)
            {
                return;
            }

            // Tab index 0 selects the device properties panel, 1 the scripting panel and 2 the
            // SMD210 panel. Any other index leaves the current workspace unchanged.
            switch (mainWindow.RibbonSelectedIndex)
            {
                case 0:
                    if (Workspaces.OfType<ScriptingViewModel>().First().codeEditor != null)
                    {
                        Workspaces.OfType<ScriptingViewModel>().First().codeEditor.Visibility = Visibility.Hidden;
                    }
                    // Clearing raises CollectionChanged, which runs ProjectItemSelection_Changed
                    // first; assigning SelectedWorkspace afterwards overrides any panel that
                    // handler picked.
                    mainWindow.ProjectViewModel.Svm.Selected.Clear();
                    SelectedWorkspace = Workspaces.OfType<DevicePropertiesViewModel>().First();
                    break;
                case 1:
                    // The step motor selection is cleared first, so when adding LastSelected
                    // triggers the selection handler, it finds no step motors and keeps the
                    // scripting panel. With one item selected, that handler also makes the editor
                    // visible.
                    mainWindow.ProjectViewModel.Dvm.SelectedStepMotors.Clear();
                    SelectedWorkspace = Workspaces.OfType<ScriptingViewModel>().First();
                    if (mainWindow.ProjectViewModel.Svm.LastSelected != null && mainWindow.ProjectViewModel.Svm.Selected.Count == 0)
                    {
                        mainWindow.ProjectViewModel.Svm.Selected.Add(mainWindow.ProjectViewModel.Svm.LastSelected);
                    }
                    break;
                case 2:
                    mainWindow.ProjectViewModel.Svm.Selected.Clear();
                    SelectedWorkspace = Workspaces.OfType<SMD210WorkspaceViewModel>().First();
                    break;
            }
        }

        // Show the code editor and pick the workspace that suits the selection
        private void ProjectItemSelection_Changed(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A pinned workspace ignores selection changes entirely, so the editor's visibility is
            // left as it was too.
            if (pinned)
            {
                return;
            }

            if (_mainWindowViewModel.ProjectViewModel != null)
            {
                // Exactly one selected item shows the code editor; zero or several hide it.
                if (_mainWindowViewModel.ProjectViewModel.Svm.Selected.Count == 1 && Workspaces.OfType<ScriptingViewModel>().First().codeEditor != null)
                {
                    Workspaces.OfType<ScriptingViewModel>().First().codeEditor.Visibility = Visibility.Visible;
                }
                else if (Workspaces.OfType<ScriptingViewModel>().First().codeEditor != null)
                {
                    Workspaces.OfType<ScriptingViewModel>().First().codeEditor.Visibility = Visibility.Hidden;
                }
            }

            if (_mainWindowViewModel.ProjectViewModel.Dvm.SelectedStepMotors.Count > 0)
            {
                // Any SMD210 in the selection wins: one SMD210 among three selected motors picks
                // the SMD210 panel. An empty selection leaves the workspace unchanged.
                if (_mainWindowViewModel.ProjectViewModel.Dvm.SelectedStepMotors.Any(x => x.DeviceType == CandidatesViewModel.ControllerType.SMD210))
                {
                    SelectedWorkspace = workspaces.OfType<SMD210WorkspaceViewModel>().First();
                    return;
                }
                SelectedWorkspace = workspaces.OfType<DevicePropertiesViewModel>().First();
            }
        }
    }
}
