/*
 * Keeps an SMD3Code instance and a ScriptingViewModel, both supplied through the constructor and
 * stored in readonly fields that are set once when the command is created.
 */
using Valberio.Lansatix.Core.Data;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Commands.Scripts
{
    public class AddtoScriptCommand : BaseCommand
    {
        private readonly SMD3Code SMD3Code;
        private readonly ScriptingViewModel vm;

        public AddtoScriptCommand(SMD3Code smd3Code, ScriptingViewModel vm)
        {
            this.SMD3Code = smd3Code;
            this.vm = vm;
        }

        public override void Execute(object parameter)
        {
        }
    }
}
