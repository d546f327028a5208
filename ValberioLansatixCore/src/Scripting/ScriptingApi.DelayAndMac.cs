/*
 * Reads the MAC address of every selected device through its command queue, and pauses the script
 * for a whole number of seconds.
 */
using System;
using System.Linq;
using Valberio.Lansatix.Core.Services;
using Valberio.Lansatix.Core.ViewModels;
using Jint;
using Jint.Native;

namespace Valberio.Lansatix.Core.Scripting
{
    public partial class ScriptingApi
    {
        public string[] MAC()
        {
            if (selectedDevice.Count() == 0)
            {
                throw new System.ArgumentException("No devices selected");
            }

            string[] res = new string[this.selectedDevice.Count()];

            for (var i = 0; i < res.Count(); i++)
            {
                if (this.selectedDevice[i].DeviceType == CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    // The address is formatted before queuing, as uppercase two-digit hex bytes
                    // joined by colons; bytes 0, 26, 43 give "00:1A:2B".
                    var mac = string.Join(":", this.selectedDevice[i].Smd4ComsNetMAC.GetAddressBytes().Select(z => z.ToString("X2")).ToArray());
                    this.selectedDevice[i].smdService.Enqueue(
                            () =>
                            {
                                // Writes through the loop's shared i, which is still this device's
                                // index only because the wait below holds the loop until the
                                // action has run.
                                res[i] = mac;
                                scriptCommandInQueue = false;
                            });
                    // WAIT UNTIL THE END COMMUNICATION (for get result)
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device aborts the whole call, and addresses already read are
                    // discarded.
                    throw new System.ArgumentException("The SMD3 does not have the ability to display its MAC Address");
                }
            }
            return res;
        }

        public void DelaySeconds(long ms)
        {
            // Seconds become milliseconds, so 3 becomes 3000.
            _scriptingEngineService.Delay(ms * 1000);
        }
    }
}
