/*
 * Contract for a project's script store, covering add, import, duplicate, rename, remove and save.
 * Both save methods take the script view-model collection rather than a project. ScriptsChanged
 * carries no payload, so listeners re-read the Devices property, which holds ScriptModel items.
 */
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Valberio.Lansatix.Core.Stores
{
    public interface IOwnedScriptStore
    {
        IEnumerable<ScriptModel> Devices { get; }

        event System.Action ScriptsChanged;

        /// <summary>
        /// Name, Path and Content are optional, so callers can pass any subset of them by name.
        /// </summary>
        void AddNewScript(ProjectModel model, string Name = "", string Path = "", string Content = "");

        void DuplicateScript(ProjectModel model, ObservableCollection<ScriptViewModel> scritps);

        void ImportScript(ProjectModel model);

        void RemoveDevice(ProjectModel model, List<ScriptViewModel> scritps);

        void RenameScript(ProjectModel model, string newName, ObservableCollection<ScriptViewModel> scripts);

        void SaveScript(ObservableCollection<ScriptViewModel> scripts);

        void SaveScriptAs(ObservableCollection<ScriptViewModel> scripts);
    }
}
