/*
 * Holds a set of ProjectViewModel instances taken from an IOwnedProjectsStore and exposes them for
 * binding, together with a selected project and a browser-visibility flag. The constructor
 * subscribes to the store's ProjectChanged before seeding four named projects, so any change event
 * those adds raise already refreshes Projects. Each refresh copies the store's current projects
 * into a new list and returns the main window's ribbon to tab 0.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Valberio.Lansatix.Core.Commands;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Stores;

namespace Valberio.Lansatix.Core.ViewModels
{
    public class ProjectsViewModel : ViewModelBase
    {
        private bool _projectBrowserVisible;

        private ProjectViewModel _selectedProject;

        public readonly IOwnedProjectsStore _ownedProjectsStore;
        public bool changeProject = true;

        public ProjectsViewModel(MainWindowViewModel mainWindowViewModel, IOwnedProjectsStore ownedProjectsStore)
        {
            MainWindowViewModel = mainWindowViewModel;

            ProjectBrowserVisible = true;

            _ownedProjectsStore = ownedProjectsStore;
            _ownedProjectsStore.ProjectChanged += OwnedProjectsStore_OwnedProjectsChanged;

            _ownedProjectsStore.AddNewProject("Project 1", this);

            _ownedProjectsStore.AddNewProject("Project 2", this);

            _ownedProjectsStore.AddNewProject("Project 3", this);

            _ownedProjectsStore.AddNewProject("Project 4", this);
        }

        public MainWindowViewModel MainWindowViewModel { get; }

        /// <summary>
        /// ToList takes a snapshot, so later store changes reach Projects only through another
        /// ProjectChanged event.
        /// </summary>
        private void OwnedProjectsStore_OwnedProjectsChanged()
        {
            Projects = _ownedProjectsStore.Projects.ToList();

            MainWindowViewModel.RibbonSelectedIndex = 0;

            OnPropertyChanged(nameof(Projects));
        }
        public List<ProjectViewModel> Projects { get; set; }

        public WorkspacesViewModel WorkspacesViewModel { get; set; }
        public event Action SelectionChanged;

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

        public ProjectViewModel SelectedProject
        {
            get
            {
                return _selectedProject;
            }
            set
            {
                _selectedProject = value;
                OnPropertyChanged(nameof(SelectedProject));
            }
        }

        public ICommand AddNewProjectCommand { get; }
        public ICommand DeselectAllCommand { get; }
        public ICommand CloseProjectBrowserCommand { get; }
        public void OnSelectionChanged()
        {
            SelectionChanged?.Invoke();
        }
        /// <summary>
        /// Clears only the step-motor and script selections in each project; NGC3 and SMD210
        /// selections stay as they are.
        /// </summary>
        private void DeselectAll()
        {
            foreach (ProjectViewModel p in Projects)
            {
                p.Dvm.SelectedStepMotors.Clear();
                p.Svm.Selected.Clear();
            }
        }
    }
}
