/*
 * Contract for a store of project view models, identified by name when added or removed.
 * ProjectChanged carries no payload, so listeners re-read Projects.
 */
using Valberio.Lansatix.Core.ViewModels;
using System;
using System.Collections.Generic;

namespace Valberio.Lansatix.Core.Stores
{
    public interface IOwnedProjectsStore
    {
        IEnumerable<ProjectViewModel> Projects { get; }

        event Action ProjectChanged;

        void AddNewProject(string Name, ProjectsViewModel projectsViewModel);

        void RemoveProject(string Name);
    }
}
