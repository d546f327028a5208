/*
 * Keeps a list of project view models and raises ProjectChanged whenever a project is added or
 * removed by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Stores
{
    public class OwnedProjectsStore : IOwnedProjectsStore

    {
        private readonly List<ProjectViewModel> _projects;

        public event Action ProjectChanged;

        /// <summary>
        /// Only projects whose Name is set are exposed.
        /// </summary>
        public IEnumerable<ProjectViewModel> Projects => _projects.Where(i => i.Name is not null);

        public OwnedProjectsStore()
        {
            _projects = new List<ProjectViewModel>();
        }

        /// <summary>
        /// Builds a ProjectModel carrying the given name, adds a project view model over it and raises ProjectChanged once.
        /// </summary>
        public void AddNewProject(string Name, ProjectsViewModel projectsViewModel)
        {
            ProjectModel model = new ProjectModel
            {
                Name = Name
            };
            _projects.Add(new ProjectViewModel(projectsViewModel.MainWindowViewModel, model) { Name = Name });

            OnProjectsChanged();
        }

        /// <summary>
        /// Names are compared with ordinal string equality, and ProjectChanged is raised even when
        /// no name matched.
        /// </summary>
        public void RemoveProject(string Name)
        {
            for (var i = _projects.Count - 1; i >= 0; i--)
                if (_projects[i].Name == Name)
                    _projects.RemoveAt(i);
            OnProjectsChanged();
        }

        /// <summary>
        ///     Calls the ProjectChanged event to update the projects in any viewmodel
        ///     that listens to this store.
        /// </summary>
        private void OnProjectsChanged()
        {
            ProjectChanged?.Invoke();
        }
    }
}
