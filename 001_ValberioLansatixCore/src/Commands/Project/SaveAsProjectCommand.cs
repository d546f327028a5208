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

                {
                    saveFile = new SaveFileDialog { Filter = "VALBERIO project file (*.valberio)| *.valberio|All files (*.*) | *.* ", ShowHelp = false, CreatePrompt = false, OverwritePrompt = true };
                    DialogResult result = saveFile.ShowDialog();

                    if (result == DialogResult.OK)
                    {
                        DirectoryInfo tempDirectory = null;
                        DirectoryInfo scriptsPath = null;
                        string temp = System.Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\temp";
                        string filename = Path.GetFileNameWithoutExtension(saveFile.FileName);

                        Console.WriteLine(temp + " " + filename);

                        if (!Directory.Exists(temp))
                        {
                            tempDirectory = Directory.CreateDirectory(temp);
                        }
                        else
                        {
                            Directory.Delete(temp, true);
                            tempDirectory = Directory.CreateDirectory(temp);
                        }

                        _viewmodel.projectModel.Name = filename;
                        _viewmodel.projectModel.SettingsName = filename + ".Json";
                        _viewmodel.projectModel.ZipPath = saveFile.FileName;
                        _viewmodel.RecentModels.Add(new RecentModel { Name = filename, RecentPath = _viewmodel.projectModel.ZipPath, LastEdited = DateTime.Now.ToString() });

                        var projectData = SerializeData();
                        File.WriteAllText(Path.GetFullPath(Path.Combine(tempDirectory.FullName, filename + ".Json")), projectData);

                        scriptsPath = Directory.CreateDirectory(tempDirectory.FullName + @"\Scripts");

                        foreach (ScriptViewModel script in _viewmodel.Svm.Scripts)
                        {
                            File.WriteAllText(Path.GetFullPath(Path.Combine(scriptsPath.FullName, script.Name + ".Js")), script.script.Content);
                        }
                        try
                        {
                            System.IO.Compression.ZipFile.CreateFromDirectory(temp, saveFile.FileName);
                        }
                        catch (Exception)
                        {

                            File.Delete(Path.Combine(temp, saveFile.FileName));
                            System.IO.Compression.ZipFile.CreateFromDirectory(temp, saveFile.FileName);

                        }

                        tempDirectory.Delete(true);

                    }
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
                devices.Add(t.Device);
            }

            foreach (var t in _viewmodel.Svm.Scripts)
            {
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

            var jsonData = JsonConvert.SerializeObject(savedata, Formatting.None, serializerSettings);
            Console.WriteLine(jsonData);

            return (jsonData);
        }

        public string SerializeRecent()
        {

            List<recentData> recentsdata = new List<recentData>();

            List<RecentModel> recents = new List<RecentModel>();

            List<RecentModel> todelete = new List<RecentModel>();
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

            return (JsonConvert.SerializeObject(recentsdata, Formatting.None, serializerSettings));
        }

    }
}
