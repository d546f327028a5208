using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands
{
    public class AddNewProjectCommand : BaseCommand
    {
        private readonly ProjectViewModel _viewmodel;

        public AddNewProjectCommand(ProjectViewModel viewmodel)
        {
            _viewmodel = viewmodel;
        }

        public override void Execute(object parameter)
        {
        }
    }
}
