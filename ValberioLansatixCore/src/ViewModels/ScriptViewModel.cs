/*
 * Holds a project's scripts as view models and tracks which of them are selected. ScriptsViewModel
 * builds one ScriptViewModel per ScriptModel. It hands the same Selected and Scripts collections
 * to its save, remove, duplicate and export commands, so those commands see the live collections.
 * Collection change handlers re-raise the derived properties that bindings read: counts, presence
 * and the save flags. Each ScriptViewModel wraps one ScriptModel, exposes its name with a ".js"
 * suffix and reuses the parent's commands.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Commands;
using static Valberio.Lansatix.Core.Controls.CodeTextboxHost;
using Valberio.Lansatix.Core.Stores;

namespace Valberio.Lansatix.Core.ViewModels
{
    public class ScriptsViewModel : ViewModelBase
    {
        private readonly IOwnedScriptStore _ownedScriptStore;
        public ProjectModel _projectModel;
        public ScriptViewModel LastSelected;
        private System.Collections.ObjectModel.ObservableCollection<ScriptViewModel> _selected;
        private bool canSave;
        private bool canSaveAll;



        public ScriptsViewModel(ProjectModel projectModel, IOwnedScriptStore ownedScriptStore)
        {
            _projectModel = projectModel;
            _ownedScriptStore = ownedScriptStore;

            // The commands and the CollectionChanged handlers are bound to the collections created
            // here. Assigning a new collection through the Selected setter would leave them on the
            // old instance.
            Selected = new System.Collections.ObjectModel.ObservableCollection<ScriptViewModel>();
            Scripts = new System.Collections.ObjectModel.ObservableCollection<ScriptViewModel>();
            foreach (ScriptModel script in projectModel.Scripts)
            {
                Scripts.Add(new ScriptViewModel(script, this, ownedScriptStore));
            }
            RemoveScript = new RemoveScriptCommand(_ownedScriptStore, Selected, _projectModel, this);
            DuplicateScript = new DuplicateScriptCommand(_ownedScriptStore, Selected, _projectModel, this);
            ExportScript = new ExportScriptCommand(_ownedScriptStore, Selected, this);
            SaveScript = new SaveScriptCommand(_ownedScriptStore, Selected);
            SaveAllScript = new SaveAllScriptCommand(_ownedScriptStore, Scripts, this);

            Selected.CollectionChanged += Selected_CollectionChanged;
            Scripts.CollectionChanged += Scripts_CollectionChanged;
        }
        public  System.Collections.ObjectModel.ObservableCollection<ScriptViewModel> Scripts { get; set; }
        public System.Collections.ObjectModel.ObservableCollection<ScriptViewModel> Selected
        {
            get { return _selected; }
            set
            {
                _selected = value;
                OnPropertyChanged(nameof(Selected));
            }
        }
        /// <summary>
        /// Shows the count in parentheses only for a multi-selection: 3 selected gives "(3)", while
        /// one or none gives an empty string.
        /// </summary>
        public string SelectCount
        {
            get
            {
                if(Selected.Count > 1)
                    return "(" + System.Convert.ToString(Selected.Count) + ")";
                else
                    return "";
            }
        }

        public System.Windows.Input.ICommand RemoveScript { get; }
        public System.Windows.Input.ICommand ExportScript { get; }
        public System.Windows.Input.ICommand DuplicateScript { get; }
        public System.Windows.Input.ICommand SaveScript { get; }
        public System.Windows.Input.ICommand SaveAllScript { get; }
        public IRelayCommand DeselectAllCommand { get; }

        /// <summary>
        /// Any selection change can alter the count and the save flag, so every dependent property
        /// is re-raised.
        /// </summary>
        void Selected_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Selected));
            OnPropertyChanged(nameof(ScriptsSelected));
            OnPropertyChanged(nameof(SelectCount));
            OnPropertyChanged(nameof(CanSave));
            OnPropertyChanged(nameof(CanSaveAll));
        }

        void Scripts_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            OnPropertyChanged(nameof(Scripts));
            OnPropertyChanged(nameof(ScriptsPresent));
            OnPropertyChanged(nameof(CanSave));
            OnPropertyChanged(nameof(CanSaveAll));
        }

        public void UpdateSaveButtons()
        {
            OnPropertyChanged(nameof(CanSave));
            OnPropertyChanged(nameof(CanSaveAll));
        }
        /// <summary>
        /// Rebuilds the list from the project model and selects only the last script; with no
        /// scripts, the selection stays empty. Each Add also fires Scripts_CollectionChanged before
        /// the explicit notifications below.
        /// </summary>
        public void UpdateScripts()
        {
            if (Scripts != null)
                Scripts.Clear();
            foreach (ScriptModel script in _projectModel.Scripts)
            {
                Scripts.Add(new ScriptViewModel(script, this, _ownedScriptStore));
            }
            Selected.Clear();
            if(Scripts.Count > 0) 
                Selected.Add(Scripts[Scripts.Count - 1]);
            OnPropertyChanged(nameof(Scripts));
            OnPropertyChanged(nameof(ScriptsPresent));
            OnPropertyChanged(nameof(CanSave));
            OnPropertyChanged(nameof(CanSaveAll));
        }
        public bool ScriptsPresent
        {
            get
            {
                return (Scripts.Count > 0) ? true : false;
            }
        }
        public bool ScriptsSelected
        {
            get
            {
                return (Selected.Count > 0) ? true : false;
            }
        }
        /// <summary>
        /// True when at least one selected script is modified. It is recomputed on every read, so
        /// bindings only update when its notification is raised, as UpdateSaveButtons and the
        /// collection handlers do.
        /// </summary>
        public bool CanSave
        {
            get {
                canSave = false;
                foreach(ScriptViewModel script in Selected)
                {
                    if (script.script.Modified) canSave = true;
                }
                return canSave;
            }
        }
        /// <summary>
        /// Applies the same check as CanSave, but over every script rather than only the selection.
        /// </summary>
        public bool CanSaveAll
        {
            get
            {
                canSaveAll = false;
                foreach (ScriptViewModel script in Scripts)
                {
                    if (script.script.Modified) canSaveAll = true;
                }
                return canSaveAll;
            }
        }

        public bool isSelected
        {
            get
            {
                return Selected.Count > 0;
            }
        }
    }

    public class ScriptViewModel: ObservableObject
    {
        private readonly ScriptsViewModel _scriptsViewModel;
        public ScriptModel script;
        public List<BreakPoint> breakPoints { get { return script.breakPoints; } 
            set { script.breakPoints = value; } }
        /// <summary>
        /// The model stores the name without its extension: the getter appends ".js" and the setter
        /// strips one trailing ".js". Example: "setup.js" is stored as "setup", while "setup" and
        /// null are stored unchanged.
        /// </summary>
        public string Name { get { return script.Name + ".js"; }
            set { script.Name = (value != null && value.EndsWith(".js")) ? value.Substring(0, value.Length - 3) : value; OnPropertyChanged(nameof(Name)); }
        }
        public  bool Modified { get { return script.Modified; } 
            set { script.Modified = value; OnPropertyChanged(nameof(Modified)); } }
        public ICommand ExportScript { get; }
        public  ICommand RemoveScript { get; }
        public  ICommand DuplicateScript { get; }

        public ScriptViewModel(ScriptModel model,ScriptsViewModel scriptsViewModel, IOwnedScriptStore ownedScripsStore)
        {
            script = model;
            _scriptsViewModel = scriptsViewModel;

            // An unnamed script gets the first ten characters of a random file name; for a name
            // shaped like "abcdefgh.ijk" that is "abcdefgh.i". It does not end in ".js", so the
            // setter stores it whole.
            string rnd = Path.GetRandomFileName();
            if (script.Name == null)
            {
                Name = rnd.Substring(0, Math.Min(rnd.Length, 10));
            }
            // A missing breakpoint list is replaced with an empty one, so breakPoints never
            // returns null for this model afterwards.
            if (script.breakPoints == null)
                script.breakPoints = new List<BreakPoint>();

            // The per-item commands are the parent's instances, which were built with the parent's
            // Selected collection.
            RemoveScript = _scriptsViewModel.RemoveScript;
            DuplicateScript = _scriptsViewModel.DuplicateScript;
            ExportScript = _scriptsViewModel.ExportScript;  
        }
    }
}
