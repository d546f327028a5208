/*
 * Script decoration choice; None is 0, so default(Decoration) is None.
 */
namespace Valberio.Lansatix.Wpf.Scripting
{
    public enum Decoration
    {
        None = 0,
        CenterPad = 1
    }
}
