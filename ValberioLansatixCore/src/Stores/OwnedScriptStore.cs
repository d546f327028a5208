/*
 * Manages a project's scripts: creates blank ones with a unique default name, imports .js files,
 * and duplicates, renames, saves and removes them. Each script holds Content, the last saved text,
 * and ModifiedContent, the editor text; saving copies the second into the first and writes it to
 * disk. Name and path checks run against model.Scripts, and ScriptsChanged is raised after changes
 * so views can reload.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Forms;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.Scripting;
using Valberio.Lansatix.Core.ViewModels;
using Jint;
using Newtonsoft.Json;
using Environment = System.Environment;
using ScriptViewModel = Valberio.Lansatix.Core.ViewModels.ScriptViewModel;

namespace Valberio.Lansatix.Core.Stores
{
    public class OwnedScriptStore : IOwnedScriptStore
    {
        private readonly List<ScriptModel> _scripts;

        public event Action ScriptsChanged;

        /// <summary>
        /// Lists scripts whose Name is set.
        /// </summary>
        public IEnumerable<ScriptModel> Devices => _scripts.Where(i => i.Name is not null);

        public OwnedScriptStore()
        {
            _scripts = new List<ScriptModel>();
        }

        public void AddNewScript(ProjectModel model, string Name = "", string Path = "", string Content = "")
        {
            // An empty name becomes the first free one of NewScript, NewScript1, NewScript2 and so
            // on. With NewScript and NewScript1 taken, num goes 0, 1, 2 and NewScript2 is chosen.
            if (string.IsNullOrEmpty(Name))
            {
                var num = 0;
                do
                {
                    Name = "NewScript" + (num == 0 ? "" : num.ToString());
                    num++;
                } while (model.Scripts.Any(x => x.Name == Name));
            }

            // A clash is judged by path when both the new script and the existing one have a path,
            // and by name otherwise. So an imported file with the same name as an unsaved script
            // is refused. On a clash nothing is added and ScriptsChanged is not raised.
            if (model.Scripts.Any(x => !string.IsNullOrEmpty(Path) && !string.IsNullOrEmpty(x.Path) ? x.Path == Path : x.Name == Name))
            {
                Mk_MessageBox.Show("Can't open this script, because a script with the same name or path is open already.", Mk_MessageBox.MessageBoxIcons.None);
                return;
            }

            // A blank script gets a header stamped with the current 12-hour time and a
            // day/month/year date.
            if (string.IsNullOrEmpty(Content))
            {
                var dt = DateTime.Now;
                Content =
                    $"// File Created at {dt:hh:mmtt} on the {dt:dd/MM/yy}\r\n" +
                    "// For example code for both SMD3 and SMD4, use insert Code snippet tool to load these along with other commonly used code.\r\n" +
                    "// For any other queries please contact info@vendor.example\r\n\r\n";
            }

            // Content and ModifiedContent start equal, so the new script holds no unsaved edits.
            model.Scripts.Add(new ScriptModel()
            {
                Name = Name,
                Path = Path,
                Content = Content,
                ModifiedContent = Content
            });

            OnScriptsChanged();
        }

        public void DuplicateScript(ProjectModel model, ObservableCollection<ScriptViewModel> scritps)
        {
            // A copy gets the first free name of Name1, Name2 and so on, and no file until it is saved.
            foreach (var s in scritps)
            {
                var num = 1;
                while (model.Scripts.Any(x => x.Name == s.script.Name + num))
                    num++;
                model.Scripts.Add(new ScriptModel()
                {
                    Name = s.script.Name + num,
                    Content = s.script.Content,
                    ModifiedContent = s.script.ModifiedContent
                });
            }

            OnScriptsChanged();
        }

        public void RenameScript(ProjectModel model, string newName, ObservableCollection<ScriptViewModel> scripts)
        {
            var invalidChars = "\\/:*?\"<>|";
            if (newName.ToCharArray().Intersect(invalidChars.ToArray()).Count() > 0)
            {
                Mk_MessageBox.Show($"Invalid script name.\r\nThe script name must not include any of the following characters: '{invalidChars}'.", Mk_MessageBox.MessageBoxIcons.Info);
                return;
            }
            if (scripts.Count > 1)
            {
                Mk_MessageBox.Show("Scripts must be renamed one at a time, since two scripts can't have the same name.", Mk_MessageBox.MessageBoxIcons.Info);
                return;
            }
            // Checked against every script in the project, so renaming a script to its current
            // name is refused as well.
            if (model.Scripts.Any(x => x.Name == newName))
            {
                Mk_MessageBox.Show("Can't rename because a script with this name exists already.", Mk_MessageBox.MessageBoxIcons.Info);
                return;
            }
            foreach (var scriptViewModel in scripts)
            {
                // Only a script backed by an existing file is moved on disk, keeping its directory
                // and extension: C:\s\a.js renamed to b becomes C:\s\b.js. If the move fails, the
                // method returns before the name changes, leaving name and path as they were. A
                // script with no file is renamed in memory only.
                if (!string.IsNullOrEmpty(scriptViewModel.script.Path) && File.Exists(scriptViewModel.script.Path))
                    try
                    {
                        var newPath = Path.GetDirectoryName(scriptViewModel.script.Path) + "\\" + newName + Path.GetExtension(scriptViewModel.script.Path);
                        File.Move(scriptViewModel.script.Path, newPath);
                        scriptViewModel.script.Path = newPath;
                    }
                    catch
                    {
                        Mk_MessageBox.Show("Could not rename the file.", Mk_MessageBox.MessageBoxIcons.Error);
                        return;
                    }

                scriptViewModel.script.Name = newName;
            }

            OnScriptsChanged();
        }

        /// <summary>
        /// Scripts with no path, or whose file no longer exists, get a save dialog named after the
        /// script. Cancelling returns at once, so scripts earlier in the list stay saved and later
        /// ones are left alone. Otherwise ModifiedContent is copied to Content, Modified is cleared
        /// and the text overwrites the file.
        /// </summary>
        public void SaveScript(ObservableCollection<ScriptViewModel> scripts)
        {
            foreach (var scriptViewModel in scripts)
            {
                if (string.IsNullOrEmpty(scriptViewModel.script.Path) || !File.Exists(scriptViewModel.script.Path))
                {
                    var saveFile = new SaveFileDialog
                    {
                        Filter = "JavaScript (*.js)| *.js| All files (*.*) | *.*",
                        FileName = scriptViewModel.script.Name
                    };
                    if (saveFile.ShowDialog() == DialogResult.OK)
                        scriptViewModel.script.Path = Path.GetFullPath(saveFile.FileName);
                    else
                        return;
                }

                scriptViewModel.Modified = false;
                scriptViewModel.script.Content = scriptViewModel.script.ModifiedContent;
                File.WriteAllText(scriptViewModel.script.Path, scriptViewModel.script.Content);
            }
        }

        /// <summary>
        /// Asks for a file for each script, even one that has a file already; the script is saved there
        /// and keeps that path. Cancelling returns at once, as in SaveScript.
        /// </summary>
        public void SaveScriptAs(ObservableCollection<ScriptViewModel> scripts)
        {
            foreach (var scriptViewModel in scripts)
            {
                var saveFile = new SaveFileDialog
                {
                    Filter = "JavaScript (*.js)| *.js| All files (*.*) | *.*",
                    FileName = scriptViewModel.script.Name
                };
                if (saveFile.ShowDialog() != DialogResult.OK)
                    return;
                scriptViewModel.script.Path = Path.GetFullPath(saveFile.FileName);
                scriptViewModel.Modified = false;
                scriptViewModel.script.Content = scriptViewModel.script.ModifiedContent;
                File.WriteAllText(scriptViewModel.script.Path, scriptViewModel.script.Content);
            }
        }

        /// <summary>
        /// Asks once for the whole selection and only detaches the scripts from the project,
        /// leaving their files on disk. ScriptsChanged is raised once per removed script.
        /// </summary>
        public void RemoveDevice(ProjectModel model, List<ScriptViewModel> scripts)
        {
            if (Mk_MessageBox.Show(
                $"Are you sure you want to remove {scripts.Count} script(s)?\r\n\r\n" +
                "The files will not be deleted from disk.", Mk_MessageBox.MessageBoxIcons.Info).GetValueOrDefault() == MessageboxNew.ButtonResults.OK)
                foreach (var s in scripts)
                {
                    model.Scripts.Remove(s.script);
                    OnScriptsChanged();
                }
        }

        public void ImportScript(ProjectModel model)
        {
            var openFile = new OpenFileDialog
            {
                Filter = "JavaScript (*.js)| *.js| All files (*.*) | *.*",
                Multiselect = true
            };
            if (openFile.ShowDialog() == DialogResult.OK)
            {
                // Only the first selected file name is checked for a lowercase .js ending. Each
                // chosen file then goes through AddNewScript under its file name without
                // extension, so a file already open by path is refused with a message while the
                // others still load.
                if (openFile.FileName.EndsWith(".js"))
                {
                    foreach (var file in openFile.FileNames)
                        AddNewScript(model, Path.GetFileNameWithoutExtension(file), file, File.ReadAllText(file));
                }
                else
                {
                    Mk_MessageBox.Show("Please select a valid javascript file", Mk_MessageBox.MessageBoxIcons.Info);
                }
            }
        }

        /// <summary>
        ///     Calls the ScriptsChanged event to update the scripts in any viewmodel that
        ///     Stores can add new scripts to.
        /// </summary>
        private void OnScriptsChanged()
        {
            ScriptsChanged?.Invoke();
        }
    }
}
