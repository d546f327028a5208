/*
 * Shows a message in a coloured, borderless, topmost window that takes no focus, in the
 * bottom-right corner of the work area, and closes it after four seconds. The three public methods
 * only choose a colour for Show. Each call builds its own window and timer, so toasts share no
 * state.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Valberio.Lansatix.Core.ViewModels
{
    /// <summary>
    /// Short notices that don't wait for an answer: a small window at the bottom right of the
    /// screen that closes itself after a few seconds.
    /// </summary>
    public class ToastViewModel
    {
        private static readonly TimeSpan ShowTime = TimeSpan.FromSeconds(4);

        public void ShowSuccess(string message)
        {
            Show(message, Colors.ForestGreen);
        }

        public void ShowError(string message)
        {
            Show(message, Colors.Firebrick);
        }

        public void ShowInformation(string message)
        {
            Show(message, Colors.SteelBlue);
        }

        private static void Show(string message, Color color)
        {
            // With no running Application this falls back to the calling thread's dispatcher, and
            // the toast appears only if that thread pumps messages.
            var dispatcher = Application.Current?.Dispatcher ?? Dispatcher.CurrentDispatcher;
            dispatcher.BeginInvoke(new Action(() =>
            {
                var toast = new Window
                {
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    Topmost = true,
                    SizeToContent = SizeToContent.WidthAndHeight,
                    Background = new SolidColorBrush(color),
                    Content = new TextBlock { Text = message, Foreground = Brushes.White, Margin = new Thickness(12), MaxWidth = 320, TextWrapping = TextWrapping.Wrap }
                };
                // The window sizes itself to its content, so its size is known only after layout.
                // For example, a work area right edge of 1920 and a width of 300 give Left = 1610.
                toast.Loaded += (s, e) =>
                {
                    toast.Left = SystemParameters.WorkArea.Right - toast.ActualWidth - 10;
                    toast.Top = SystemParameters.WorkArea.Bottom - toast.ActualHeight - 10;
                };
                var timer = new DispatcherTimer { Interval = ShowTime };
                // Stopping the timer first keeps it from ticking again on a window that is already
                // closed.
                timer.Tick += (s, e) => { timer.Stop(); toast.Close(); };
                toast.Show();
                timer.Start();
            }));
        }
    }
}
