/*
 * Abstract base that requires a Name and holds a ZIndex whose setter reports changes.
 */
using Valberio.Lansatix.Core.ViewModels;

public abstract class WorkspaceViewModel : ViewModelBase
{
    private int _zIndex;
    public abstract string Name { get; }
    public int ZIndex
    {
        get => _zIndex;
        set
        {
            _zIndex = value;
            // Called on every set, even when the new value equals the old one.
            OnPropertyChanged(nameof(ZIndex));
        }
    }
}
