/*
 * Decides whether the project has unsaved changes by comparing the current project, as serialized
 * by the save command, with the JSON stored in the saved project archive. The parameter is taken
 * as the archive path. Modified is set to false only when both texts are equal.
 */
using Valberio.Lansatix.Core.ViewModels;
using System.IO;
using System.IO.Compression;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class FakeSaveProjectCommand : BaseCommand
    {
        private readonly ProjectViewModel _viewmodel;

        //METHODS
        public FakeSaveProjectCommand(ProjectViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
            // Reuses the save command's serializer so the fresh text has the same form as the
            // saved one.
            string tempProject = ((SaveProjectCommand)_viewmodel.SaveProjectCommand).SerializeData();


            using (ZipArchive archive = ZipFile.Open(parameter.ToString(), System.IO.Compression.ZipArchiveMode.Read))
            {
                ZipArchiveEntry jsonFile = null;
                // Every entry is scanned and the last one whose name contains ".Json" wins; the
                // match is case-sensitive.
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    if (entry.Name.Contains(".Json"))
                    {
                        jsonFile = entry;
                    }
                }

                string projectFile;
                using (var reader = new StreamReader(jsonFile.Open()))
                {
                    // Only the first line of the entry is read, so the comparison assumes the
                    // saved JSON is written on one line.
                    projectFile = reader.ReadLine();
                }

                // Exact string equality: any difference in content or formatting marks the project
                // as modified.
                if(tempProject == projectFile)
                {
                    _viewmodel.Modified = false;
                }
                else
                {
                    _viewmodel.Modified = true;
                }
            }
        }
    }
}
