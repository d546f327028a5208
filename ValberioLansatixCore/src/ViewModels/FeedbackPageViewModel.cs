/*
 * View model for a feedback form: the constructor keeps the owning main window view model, builds
 * a send command bound to this instance and stores the flag as MessageType. MessageType chooses
 * between problem-report and feature-suggestion wording, and the Feedback text decides IsValid.
 */
namespace Valberio.Lansatix.Core.ViewModels
{
    using System;
    using System.Windows.Input;
    using Commands.Project;
    using Services;

    public class FeedbackPageViewModel : ViewModelBase
    {
        public readonly MainWindowViewModel mainWindow;
        public ICommand SendFeedbackCommand { get; }
        
        public FeedbackPageViewModel(
            MainWindowViewModel viewModel,
            int flag)
        {
            mainWindow = viewModel;
            SendFeedbackCommand = new SendFeedbackCommand(this);
            // A flag of 0 gives the problem-report title with IsCollapsed false; any other value
            // gives the feature title with IsCollapsed true.
            MessageType = flag;
        }
        
        private bool sendSettings = true;
        public bool SendSettings
        {
            get => sendSettings;
            set
            {
                sendSettings = value;
                OnPropertyChanged(nameof(SendSettings));
            }
        }
        public int MessageType { get; set; }

        string feedback = "";

        public string Feedback
        {
            get { return feedback; }
            // IsValid is computed from Feedback, so its change is raised here as well.
            set { feedback = value; OnPropertyChanged(nameof(Feedback));  OnPropertyChanged(nameof(IsValid)); }
        }


        public string TitleMessage
        {
            get
            {
                if (MessageType == 0)
                {
                    return "I want to report a problem";
                }
                return "I want to suggest a feature";
            }
        }
        public string Version
        {
            get {
                // Read from the main window on each get, not cached.
                return mainWindow.Version;
            }
        }

        public bool IsValid 
        {
            get
            {
                // Feedback starts as an empty string, so this stays false until text is entered.
                return Feedback.Length > 0;
            }
        }

        public bool IsCollapsed
        { 
            get { return MessageType != 0; }
        }
    }
}
