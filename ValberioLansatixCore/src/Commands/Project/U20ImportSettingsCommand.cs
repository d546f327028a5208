/*
 * Declares no members of its own; it only inherits from BaseCommand.
 */
using System.Windows;

namespace Valberio.Lansatix.Core.Commands.Project
{
    public class U20ImportSettingsCommand : BaseCommand
    {
    }
}
