/*
 * Runs device actions one at a time, in the order they were queued, on a background task fed
 * through a blocking queue. A failed action is retried once, and a second data mismatch is logged,
 * reported through DeviceComsDesynchronized and clears all pending actions.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using SMD3API;

namespace Valberio.Lansatix.Core.Services
{
    public class SmdService : IDisposable
    {
        public delegate void DeviceDesyncEvent(Action a);

        private BlockingCollection<Action> deviceActionsQueue = new ();

        public SmdService()
        {
            Task.Factory.StartNew(Consume);
        }

        public event DeviceDesyncEvent DeviceComsDesynchronized;

        public void Dispose()
        {
            // After this call, Enqueue throws InvalidOperationException, and the consuming loop
            // ends once the queue is empty.
            deviceActionsQueue.CompleteAdding();
        }

        public void Enqueue(Action action)
        {
            deviceActionsQueue.Add(action);
        }

        private void Consume()
        {
            int counter;
            foreach (var a in deviceActionsQueue.GetConsumingEnumerable())
            {
                counter = 0;
                // A success sets counter to 0 and ends the loop, while a first exception of any
                // kind makes it 1, so the action runs again. A second failure makes it 2 and ends
                // the loop. If that failure is a DataMissmatchException it is logged and reported
                // and the queue is drained first; otherwise the action is dropped silently.
                do
                {
                    try
                    {
                        a.Invoke();
                        counter = 0; 
                    }
                    catch (DataMissmatchException ex)
                    {
                        counter++;
                        if (counter > 1)
                        {
                            Log(ex);
                            DeviceComsDesynchronized?.Invoke(a);
                            while(deviceActionsQueue.TryTake(out _)){}
                        }
                    }
                    catch (Exception)
                    {
                        counter++;
                    }
                } while (0 < counter && counter <= 1);
            }
        }

        /// <summary>
        /// Appends the time, the message, the declaring type and the line of the top stack frame to
        /// log.txt under ApplicationData, and opens that folder with the shell.
        /// </summary>
        private void Log(Exception ex)
        {
            var folderName = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\log.txt";
            Process.Start(Path.GetDirectoryName(folderName));

            var st = new StackTrace(ex, true);
            var frame = st.GetFrame(0);
            var line = frame.GetFileLineNumber();
            var sb = new System.Text.StringBuilder();

            sb.AppendLine();
            sb.AppendLine();
            sb.AppendLine(DateTime.Now.ToString());
            sb.AppendLine(ex.Message.ToString());
            sb.AppendLine(frame.GetMethod().DeclaringType.FullName);
            sb.AppendLine("Line: " + line.ToString());

            Directory.CreateDirectory(Path.GetDirectoryName(folderName));
            File.AppendAllText(folderName, sb.ToString());
        }
    }
}
