using System.Windows.Forms;

namespace Valberio.Lansatix.Core.Services
{
    /// <summary>
    /// Base of the services that listen to Windows messages: it opens a hidden top-level window
    /// (top-level, so that broadcasts such as WM_DEVICECHANGE reach it) and hands every message
    /// it gets to <see cref="WndProc"/>, then to the default handling.
    /// </summary>
    public abstract class WinApiServiceBase
    {
        private readonly MessageWindow _window;

        protected WinApiServiceBase()
        {
            _window = new MessageWindow(this);
        }

        protected virtual void WndProc(Message m)
        {
        }

        private sealed class MessageWindow : NativeWindow
        {
            private readonly WinApiServiceBase _owner;

            public MessageWindow(WinApiServiceBase owner)
            {
                _owner = owner;
                CreateHandle(new CreateParams());
            }

            protected override void WndProc(ref Message m)
            {
                _owner.WndProc(m);
                base.WndProc(ref m);
            }
        }
    }
}
