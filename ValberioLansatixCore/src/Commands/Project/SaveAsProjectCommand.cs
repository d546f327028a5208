/*
 * Asks for a file name, points the project at it, then writes the project file and the
 * recent-files settings. SerializeData gathers step motor, NGC3, SMD210 and script models into one
 * data record. The static SerializeData overload turns that record into the JSON that
 * SaveProjectCommand also writes, and WriteProject zips the JSON with the scripts' edited text.
 * SerializeRecent removes duplicate paths from the view model's recent list and turns the list and
 * some UI preferences into the text of settings.Json. That file is written even when the dialog is
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using Valberio.Lansatix.Core.Controls;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.ViewModels;
using Newtonsoft.Json;
using Valberio.Lansatix.Core.Converter;
using Environment = System.Environment;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class SaveAsProjectCommand : BaseCommand
    {
        private readonly ProjectViewModel _viewmodel;

        public SaveAsProjectCommand(ProjectViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            try
            {
                SaveFileDialog saveFile = null;

                // OverwritePrompt asks before an existing file is replaced; the using block
                // disposes the dialog only after settings.Json has been written.
                using (saveFile = new SaveFileDialog { Filter = "VALBERIO project file (*.valberio)| *.valberio|All files (*.*) | *.* ", ShowHelp = false, CreatePrompt = false, OverwritePrompt = true })
                {
                    DialogResult result = saveFile.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        string filename = Path.GetFileNameWithoutExtension(saveFile.FileName);

                        // Name, SettingsName and ZipPath change before anything is written, so
                        // after a failed write the project already points at the new file.
                        _viewmodel.Name = filename;
                        _viewmodel.projectModel.SettingsName = filename + ".Json";
                        _viewmodel.projectModel.ZipPath = saveFile.FileName;
                        // Added even when the path is already listed; SerializeRecent then removes
                        // the older entry.
                        _viewmodel.RecentModels.Add(new RecentModel { Name = filename, RecentPath = _viewmodel.projectModel.ZipPath, LastEdited = DateTime.Now.ToString() });

                        WriteProject(saveFile.FileName, SerializeData(), _viewmodel.Svm.Scripts);
                        _viewmodel.Modified = false;
                    }
                    // Runs outside the OK branch, so cancelling the dialog still rewrites
                    // settings.Json. File.WriteAllText does not create the folder, so a missing
                    // folder ends in the error box.
                    string rec = SerializeRecent();
                    File.WriteAllText(Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Valberio\Valberio Device Control\settings.Json"), rec);
                }
            }
            catch (Exception ex)
            {
                Mk_MessageBox.Show(ex.Message, Mk_MessageBox.MessageBoxIcons.Error, "");
            }
        }

        public string SerializeData()
        {

            List<data> savedata = new List<data>();

            List<DeviceModel> devices = new List<DeviceModel>();
            List<ScriptModel> scripts = new List<ScriptModel>();
            List<DeviceModel> gauges = new List<DeviceModel>();
            List<DeviceModel> smd210s = new List<DeviceModel>();

            foreach (var t in _viewmodel.Dvm.StepMotors)
            {
                // NGC3 and SMD210 view models are skipped here because they go into the gauges and
                // smd210s lists instead.
                if (t is NGC3ViewModel || t is SMD210ViewModel) continue;
                devices.Add(t.Device);
            }

            foreach (var t in _viewmodel.Svm.Scripts)
            {
                // Script models are saved with their stored Content as it is; SaveProjectCommand
                // first copies ModifiedContent into Content.
                scripts.Add(t.script);
            }

            foreach (var t in _viewmodel.Dvm.NGC3s)
            {
                gauges.Add(t.Device);
            }

            foreach (var t in _viewmodel.Dvm.SMD210s)
            {
                smd210s.Add(t.Device);
            }
            savedata.Add(new data
            {
                Name = _viewmodel.Name,
                Path = _viewmodel.projectModel.SettingsName,
                ZipPath = _viewmodel.projectModel.ZipPath,
                devices = devices,
                scripts = scripts,
                gauges = gauges,
                smd210s = smd210s
            });

            return SerializeData(savedata);
        }

        /// <summary>
        /// The project file's JSON, one line, as Save and Save As both write it and LoadProjectCommand reads it.
        /// </summary>
        public static string SerializeData(List<data> savedata)
        {
            var serializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.All,
                Formatting = Formatting.None,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            // The reader registers the same converter, so both sides handle IPAddress values the
            // same way.
            serializerSettings.Converters.Add(new IPAddressConverter());

            var jsonData = JsonConvert.SerializeObject(savedata, Formatting.None, serializerSettings);
            Console.WriteLine(jsonData);

            return (jsonData);
        }

        /// <summary>
        /// Writes the project file: a zip of "name.Json" (projectData) and "Scripts\name.js" with each script's edited text,
        /// put together in the program's own temp folder, which is removed afterwards.
        /// </summary>
        public static void WriteProject(string fileName, string projectData, IEnumerable<ScriptViewModel> scripts)
        {
            DirectoryInfo tempDirectory = null;
            DirectoryInfo scriptsPath = null;
            // A fixed temp folder under the user's application data is used; it is deleted and
            // recreated on every save, so anything left in it earlier is lost.
            string temp = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Valberio", "Valberio Device Control", "temp");
            string filename = Path.GetFileNameWithoutExtension(fileName);

            Console.WriteLine(temp + " " + filename);

            if (!Directory.Exists(temp))
            {
                tempDirectory = Directory.CreateDirectory(temp);
            }
            else
            {
                // Deleting and recreating the folder leaves it empty, so the zip holds only this
                // save's files.
                Directory.Delete(temp, true);
                tempDirectory = Directory.CreateDirectory(temp);
            }

            // The JSON entry sits at the archive root and is named after the chosen file plus
            // ".Json", which is how ReadProject finds it.
            File.WriteAllText(Path.GetFullPath(Path.Combine(tempDirectory.FullName, filename + ".Json")), projectData);

            scriptsPath = Directory.CreateDirectory(Path.Combine(tempDirectory.FullName, "Scripts"));

            foreach (ScriptViewModel script in scripts)
            {
                // Each script file is named by script.Name exactly and holds ModifiedContent, so
                // edits not yet saved are included.
                File.WriteAllText(Path.GetFullPath(Path.Combine(scriptsPath.FullName, script.Name)), script.script.ModifiedContent);
            }
            try
            {
                // CreateFromDirectory throws when fileName already exists.
                System.IO.Compression.ZipFile.CreateFromDirectory(temp, fileName);
            }
            catch (Exception)
            {

                // Path.Combine with a rooted fileName returns fileName itself, so this deletes the
                // existing project file before the second attempt. If that attempt fails too, the
                // exception reaches Execute and the temp folder remains.
                File.Delete(Path.Combine(temp, fileName));
                System.IO.Compression.ZipFile.CreateFromDirectory(temp, fileName);

            }

            // Removes the temp folder only after the zip has been written.
            tempDirectory.Delete(true);
        }

        public string SerializeRecent()
        {

            List<recentData> recentsdata = new List<recentData>();

            List<RecentModel> recents = new List<RecentModel>();

            List<RecentModel> todelete = new List<RecentModel>();
            // Compares each entry with every later one and drops an entry when a later one has the
            // same path, so the newest copy survives: [A, B, A] becomes [B, A].
            for (int i = 0; i < _viewmodel.RecentModels.Count - 1; i++)
            {
                for (int j = i + 1; j < _viewmodel.RecentModels.Count; j++)
                {
                    if (_viewmodel.RecentModels[i].RecentPath == _viewmodel.RecentModels[j].RecentPath)
                    {
                        todelete.Add(_viewmodel.RecentModels[i]);
                    }
                }
            }
            foreach (var model in todelete)
            {
                _viewmodel.RecentModels.Remove(model);
            }
            foreach (var t in _viewmodel.RecentModels)
            {
                recents.Add(t);
            }

            // One recentData record holds the preferences and the de-duplicated list.
            recentsdata.Add(new recentData
            {
                AutoAdd = _viewmodel.AutoAdd,
                TemperatureScale = _viewmodel.Dvm.TemperatureSetting,
                TimeSig = _viewmodel.scriptingViewModel.TimeSig,
                prefix = _viewmodel.scriptingViewModel.LinePrefix,
                recents = recents
            });

            var serializer = new JsonSerializer();

            serializer.NullValueHandling = NullValueHandling.Ignore;
            serializer.TypeNameHandling = TypeNameHandling.All;
            serializer.Formatting = Formatting.None;
            serializer.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;

            var serializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                TypeNameHandling = TypeNameHandling.All,
                Formatting = Formatting.None,
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };

            serializerSettings.Converters.Add(new IPAddressConverter());

            // Serialized as a one-item list with the same settings as the project JSON.
            return (JsonConvert.SerializeObject(recentsdata, Formatting.None, serializerSettings));
        }

    }
}
