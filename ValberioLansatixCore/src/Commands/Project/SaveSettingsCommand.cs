/*
 * Writes the recent-project list and some scripting and display preferences to a settings.Json
 * file under the user's application data folder. SerializeRecent first removes duplicate paths
 * from the view model's own RecentModels collection, which changes that collection. It then wraps
 * the remaining entries and the preferences in one recentData record and serializes a one-item
 * list of it. The file is overwritten on each save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Valberio.Lansatix.Core.Models;
using Valberio.Lansatix.Core.ViewModels;
using Newtonsoft.Json;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class SaveSettingsCommand : BaseCommand
    {
        private readonly ProjectViewModel _viewmodel;

        public SaveSettingsCommand(ProjectViewModel viewmodel)
        {
            _viewmodel = viewmodel;

        }

        public override void Execute(object parameter)
        {
            string serializedString = SerializeRecent();

            // The subfolder must already exist, because WriteAllText does not create folders.
            var recentFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Valberio\Valberio Device Control\settings.Json");

            File.WriteAllText(recentFilePath, serializedString);


        }


        /// <summary>
        /// This returns JSON for a list holding one recentData. Because of the deduplication below,
        /// it also changes the view model's RecentModels.
        /// </summary>
        private string SerializeRecent()
        {

            List<recentData> allData = new List<recentData>();

            var recentBuild = new List<RecentModel>();

            var removed = new List<RecentModel>();

            // Each entry is compared with every later entry. When the paths match, the earlier
            // entry is marked for removal, so the last copy of each path is kept. For example,
            // paths [A, B, A] mark index 0 and leave [B, A].
            for (int i = 0; i < _viewmodel.RecentModels.Count - 1; i++)
            {
                for (int j = i + 1; j < _viewmodel.RecentModels.Count; j++)
                {
                    if (_viewmodel.RecentModels[i].RecentPath == _viewmodel.RecentModels[j].RecentPath)
                        removed.Add(_viewmodel.RecentModels[i]);
                }
            }

            // The removals happen after the scan, because removing during the indexed loops would
            // shift the indexes being compared.
            foreach (var model in removed)
            {
                _viewmodel.RecentModels.Remove(model);
            }

            // The copy is taken after deduplication, so the saved list and the view model's list
            // match.
            foreach (var recentiterator in _viewmodel.RecentModels)
            {
                recentBuild.Add(recentiterator);
            }

            recentData _recentData = new recentData()
            {
                AutoAdd = _viewmodel.AutoAdd,
                TemperatureScale = _viewmodel.Dvm.TemperatureSetting,
                TimeSig = _viewmodel.scriptingViewModel.TimeSig,
                prefix = _viewmodel.scriptingViewModel.LinePrefix,
                recents = recentBuild
            };


            allData.Add(_recentData);
            JsonSerializer serializer = new JsonSerializer() { NullValueHandling = NullValueHandling.Ignore, TypeNameHandling = TypeNameHandling.All, Formatting = Formatting.None, ReferenceLoopHandling = ReferenceLoopHandling.Ignore };

            // TypeNameHandling.All writes .NET type names into the JSON, so whatever reads the
            // file back needs the same types. Null properties are left out.
            return Newtonsoft.Json.JsonConvert.SerializeObject(allData, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore, TypeNameHandling = TypeNameHandling.All, Formatting = Formatting.None, ReferenceLoopHandling = ReferenceLoopHandling.Ignore });
        }
    }
}
