/*
 * Sets up the app's startup and a shared path for crash handling. The constructor registers three
 * global error handlers, and all of them route into ShowUnhandledException. That method writes the
 * error through AppendToLog and shows a message box. Only dispatcher errors are marked handled,
 * and only they offer to close the app. OnStartup runs the update check, logging failures instead
 * of throwing, then builds and shows the main window. All log writes go to the one file at
 * _errorLogPath.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using AutoUpdaterDotNET;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Wpf
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Built once per App instance under the user's roaming application data folder;
        /// AppendToLog creates its folder before each write.
        /// </summary>
        private string _errorLogPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Valberio\\Valberio Device Control\\log.txt";

        public App()
        {
            // Registering here, before OnStartup runs, means errors thrown during startup already
            // reach the handlers.
            SetupUnhandledExceptionHandling();
        }

        private void SetupUnhandledExceptionHandling()
        {
            // ThrowException stops Windows Forms from showing its own error dialog, so its
            // UI-thread exceptions propagate to the AppDomain handler below.
            System.Windows.Forms.Application.SetUnhandledExceptionMode(System.Windows.Forms.UnhandledExceptionMode.ThrowException);

            // ExceptionObject need not be an Exception, so the cast can yield null;
            // ShowUnhandledException guards with e?. for that case.
            AppDomain.CurrentDomain.UnhandledException += (sender, args) => ShowUnhandledException(args.ExceptionObject as Exception, "AppDomain.CurrentDomain.UnhandledException", false);

            TaskScheduler.UnobservedTaskException += (sender, args) => ShowUnhandledException(args.Exception, "TaskScheduler.UnobservedTaskException", false);

             this.Dispatcher.UnhandledException += (sender, args) =>
             {
                // If we are debugging, let Visual Studio handle the exception and take us to the code that threw it.
                if (!Debugger.IsAttached)
               {
                     // Marking the error handled keeps the app running, which is why only this
                     // path asks the user whether to shut down.
                     args.Handled = true;
                     ShowUnhandledException(args.Exception, "Dispatcher.UnhandledException", true);
                 }
             };
        }

        public const string UrlAutoUpdaterXmlFile = @"https://updates.example/dev/software/lansatix/softwareupdates.xml";

        protected override void OnStartup(StartupEventArgs e)
        {
            ShutdownMode = ShutdownMode.OnLastWindowClose;

            // A failed update check is only logged, so startup goes on to open the window.
            try
            {
                // Auto updater
                AutoUpdater.Start(UrlAutoUpdaterXmlFile);
            }
            catch (Exception exception)
            {
                AppendToLog("Auto updater check failed: " + exception.ToString());
            }

            // With no arguments a default view model is used; otherwise only the first argument is
            // passed on and any others are ignored.
            if (e.Args.Length == 0)
            {
                MainWindow = new View.MainWindow
                {
                    DataContext = new MainWindowViewModel()
                };
            }
            else
            {
                MainWindow = new View.MainWindow
                {
                    DataContext = new MainWindowViewModel(e.Args[0])
                };
            }
            MainWindow.Show();


            base.OnStartup(e);
        }

        /// <summary>
        /// e may be null, in which case the message and stack lines are left empty.
        /// </summary>
        private void ShowUnhandledException(Exception e, string unhandledExceptionType, bool promptUserForShutdown)
        {
            try
            {
                var messageBoxTitle = $"An unexpected error occurred";
                var messageBoxMessage = $"See log file located at '{_errorLogPath}' for details.\n\nType: {unhandledExceptionType}\n\nException:\n\n{e?.Message}\n\n";
                var messageBoxButtons = MessageBoxButton.OK;

                // Always log the exception
                var errorMessage = new StringBuilder();
                errorMessage.AppendLine("Type:\t" + unhandledExceptionType);
                errorMessage.AppendLine("Message:\t" + e?.Message);
                errorMessage.AppendLine("Stack:\n" + e?.StackTrace);
                AppendToLog(errorMessage.ToString());

                // With plain OK the box can never return Yes, so Shutdown runs only after a Yes/No
                // prompt answered Yes.
                if (promptUserForShutdown)
                {
                    messageBoxMessage += "\n\nClose the application?";
                    messageBoxButtons = MessageBoxButton.YesNo;
                }

                // Show a message box explaining what happened.
                if (MessageBox.Show(messageBoxMessage, messageBoxTitle, messageBoxButtons) == MessageBoxResult.Yes)
                {
                    Application.Current.Shutdown();
                }
            }
            catch (Exception exception)
            {
                // If for some reason we can't log or show the message box, fallback to a raw append
                File.AppendAllText(_errorLogPath, $"{DateTime.Now}: Failed to log exception. {exception}\nOriginal exception: {e}\n\n");
            }
        }

        /// <summary>
        /// Each entry is a timestamp line, the message, then two blank lines that separate it from
        /// the next entry.
        /// </summary>
        private void AppendToLog(string message)
        {
            var errorMessage = new StringBuilder();
            errorMessage.AppendLine(DateTime.Now.ToString());
            errorMessage.AppendLine(message);
            errorMessage.AppendLine();
            errorMessage.AppendLine();
            Directory.CreateDirectory(Path.GetDirectoryName(_errorLogPath));
            File.AppendAllText(_errorLogPath, errorMessage.ToString());

        }
    }
}
