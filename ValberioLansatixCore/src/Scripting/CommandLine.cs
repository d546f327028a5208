/*
 * Writes script log entries into a RichTextBox, colouring each line by level: red for errors, blue
 * for pause and resume, green for success and black otherwise. Every change to the box is posted
 * to the synchronization context captured at construction, so writers on any thread reach the UI
 * thread. The object must therefore be created on the UI thread.
 */
using System;
using System.Globalization;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using Valberio.Lansatix.Core.Logging;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Scripting
{
    public class CommandLine
    {
        private readonly System.Threading.SynchronizationContext synchronizationContext;
        private readonly RichTextBox CommandOutput;
        private int i;
        private readonly ScriptingViewModel scriptingViewModel;
        /// <summary>
        /// Set once at construction and never updated, so the 50 ms checks below drop output only
        /// during the first 50 ms after this object is created.
        /// </summary>
        private readonly DateTime previousTime = DateTime.Now;

        public CommandLine(RichTextBox richTextBox, ScriptingViewModel scriptingViewModel)
        {
            synchronizationContext = System.Threading.SynchronizationContext.Current;
            CommandOutput = richTextBox;
            this.scriptingViewModel = scriptingViewModel;
        }

        public void WriteLine(EventLogEntry log)
        {
            Brush color;
            switch (log.Level)
            {
                case Level.Debug_Error:
                    color = Brushes.Red;
                    break;
                case Level.Debug_Pause:
                    color = Brushes.Blue;
                    break;
                case Level.Debug_Resume:
                    color = Brushes.Blue;
                    break;
                case Level.Success:
                    color = Brushes.Green;
                    break;
                case Level.Output:
                    color = Brushes.Black;
                    break;
                default:
                    color = Brushes.Black;
                    break;
            }
            if ((DateTime.Now - previousTime).TotalMilliseconds <= 50) return;
            // With LinePrefix on, a line starts with the time in the TimeSig format (or the line's number), after any leading line breaks.
            var message = log.Message;
            if (scriptingViewModel.LinePrefix)
            {
                var text = message.TrimStart('\r', '\n');
                message = message.Substring(0, message.Length - text.Length) + "[" + Stamp() + "] " + text;
            }
            synchronizationContext.Post(o =>
            {
                // The first, empty range resets the formatting at the end of the document to black
                // on transparent before the coloured message is appended. Each message ends with a
                // carriage return, and the box then scrolls to it.
                TextRange textRange = new TextRange(CommandOutput.Document.ContentEnd, CommandOutput.Document.ContentEnd)
                {
                    Text = ""
                };
                textRange.ApplyPropertyValue(TextElement.ForegroundProperty, Brushes.Black);
                textRange.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
                TextRange textRange2 = new TextRange(CommandOutput.Document.ContentEnd, CommandOutput.Document.ContentEnd)
                {
                    Text = message + "\r"
                };
                textRange2.ApplyPropertyValue(TextElement.ForegroundProperty, color);
                textRange2.ApplyPropertyValue(TextElement.BackgroundProperty, Brushes.Transparent);
                CommandOutput.ScrollToEnd();
            }, CommandOutput);

        }

        private string Stamp()
        {
            var now = DateTime.Now;
            switch (scriptingViewModel.TimeSig)
            {
                case 0: return now.ToString("dd/MM/yyyy HH:mm:ss", CultureInfo.InvariantCulture);
                case 1: return now.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
                case 2: return now.ToString("hh.mm.ss.ffffff", CultureInfo.InvariantCulture);
                case 3: return DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
                default: return (++i).ToString();
            }
        }

        /// <summary>
        /// Plain text is written at Output level, so it appears in black.
        /// </summary>
        public void WriteLine(string s)
        {
            WriteLine(new EventLogEntry(Level.Output, s));
        }

        public void ClearOutput()
        {
            if ((DateTime.Now - previousTime).TotalMilliseconds <= 50) return;
            // Removes every block from the document on the UI thread.
            synchronizationContext.Post(o =>
            {
                CommandOutput.Document.Blocks.Clear();
                CommandOutput.ScrollToEnd();
            }, CommandOutput);
            
        }


        private void clearLogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ClearOutput();
        }
    }
}
