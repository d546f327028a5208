/*
 * Saves the open project back to its ZipPath, or hands over to SaveAsProjectCommand when it has
 * none. It builds the same data record as Save As, but orders devices by their Order value and
 * first copies each script's ModifiedContent into Content. It then reuses SaveAsProjectCommand's
 * SerializeData overload and WriteProject. After writing, it adds a recent entry and rewrites
 * settings.Json through SerializeRecent.
 */
using Valberio.Lansatix.Core.Converter;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.ViewModels;
using Valberio.Lansatix.Core.Controls;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class SaveProjectCommand : BaseCommand
    {
        private readonly ProjectViewModel _viewmodel;

        public SaveProjectCommand(ProjectViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            // A project that has never been saved has no ZipPath, so Save acts like Save As,
            // including the dialog.
            if (string.IsNullOrEmpty(_viewmodel.projectModel.ZipPath))
            {
                _viewmodel.SaveAsProjectCommand.Execute(parameter);
                return;
            }

            try
            {
                // Written first, so a failed write skips both the recent-list update and clearing
                // Modified.
                SaveAsProjectCommand.WriteProject(_viewmodel.projectModel.ZipPath, SerializeData(), _viewmodel.Svm.Scripts);
                _viewmodel.RecentModels.Add(new RecentModel { Name = _viewmodel.Name, RecentPath = _viewmodel.projectModel.ZipPath, LastEdited = DateTime.Now.ToString() });
                File.WriteAllText(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Valberio\Valberio Device Control\settings.Json"), SerializeRecent());
                _viewmodel.Modified = false;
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


            // For each counter value from 0 to Count-1, every motor with that Order is added.
            // Orders [2, 0, 1] therefore save in the order 0, 1, 2, and motors that share an Order
            // keep their list order.
            int orderCounter = 0;

            for (int i = 0; i < _viewmodel.Dvm.StepMotors.Count; i++)
            {
                foreach (var t in _viewmodel.Dvm.StepMotors)
                {
                    if (t.Order == orderCounter && !(t is NGC3ViewModel || t is SMD210ViewModel))
                    {
                        devices.Add(t.Device);
                    }
                }
                orderCounter++;
            }

            for (int i = 0; i < _viewmodel.Svm.Scripts.Count; i++)
            {
                var script = _viewmodel.Svm.Scripts[i];
                // After this copy, Content and ModifiedContent match, and the saved JSON carries
                // the edited text.
                script.script.Content = script.script.ModifiedContent;
                scripts.Add(script.script);
            }

            orderCounter = 0;
            // NGC3s are ordered the same way, with the counter again bounded by StepMotors.Count.
            for (int i = 0; i < _viewmodel.Dvm.StepMotors.Count; i++)
            {
                foreach (var t in _viewmodel.Dvm.NGC3s)
                {
                    if (t.Order == orderCounter)
                    {
                        gauges.Add(t.Device);
                    }
                }
                orderCounter++;
            }

            orderCounter = 0;
            // SMD210s are ordered the same way, again bounded by StepMotors.Count.
            for (int i = 0; i < _viewmodel.Dvm.StepMotors.Count; i++)
            {
                foreach (var t in _viewmodel.Dvm.SMD210s)
                {
                    if (t.Order == orderCounter)
                    {
                        smd210s.Add(t.Device);
                    }
                }
                orderCounter++;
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

            // Shares the serializer with Save As, so both commands write the same JSON format.
            return SaveAsProjectCommand.SerializeData(savedata);
        }

        public string SerializeRecent()
        {
            List<recentData> recentsdata = new List<recentData>();

            List<RecentModel> recents = new List<RecentModel>();

            List<RecentModel> tobedeleted = new List<RecentModel>();

            // Same de-duplication as Save As: for each path only the last entry, the one just
            // added, is kept.
            for (int i = 0; i < _viewmodel.RecentModels.Count - 1; i++)
            {
                for (int j = i + 1; j < _viewmodel.RecentModels.Count; j++)
                {
                    if (_viewmodel.RecentModels[i].RecentPath == _viewmodel.RecentModels[j].RecentPath)
                    {
                        tobedeleted.Add(_viewmodel.RecentModels[i]);
                    }
                }
            }
            foreach (var model in tobedeleted)
            {
                _viewmodel.RecentModels.Remove(model);
            }
            foreach (var t in _viewmodel.RecentModels)
            {
                recents.Add(t);
            }

            // Preferences come from the project, device and scripting view models and are stored
            // next to the list.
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

            // Serialized as a one-item list with the project file's serializer settings.
            return (JsonConvert.SerializeObject(recentsdata, Formatting.None, serializerSettings));
        }
    }
}
