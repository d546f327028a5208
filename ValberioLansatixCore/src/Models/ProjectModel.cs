/*
 * Groups what a project holds: its names, archive path, recent-file entry, scripts, and one list
 * for each device model type.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.Collections.Generic;

namespace Valberio.Lansatix.Core.Models
{
    /// <summary>
    /// None of the lists is created here, so each one is null until assigned.
    /// </summary>
    public class ProjectModel : ViewModelBase
    {
        public string Name { get; set; }
        public string SettingsName { get; set; }
        public string ZipPath { get; set; }
        public RecentModel recentModel { get; set; }
        public List<SMD3Model> SMD3 { get; set; }
        public List<SMD4Model> SMD4 { get; set; }
        public List<ScriptModel> Scripts { get; set; }
        public List<NGC3Model> NGC3 { get; set; }
        public List<SMD210Model> SMD210 { get; set; }
    }

}
