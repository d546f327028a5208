/*
 * Lets scripts read and change the communication settings of the selected controllers:
 * RS-232/RS-485 mode, USB, serial and Ethernet protocols, slave address, baud rate, link state,
 * DHCP, IP address, netmask and gateway. Each setting except the link comes as a pair of overloads
 * under one name: the one taking an argument writes that value to every selected SMD4, the one
 * without returns an array with one entry per selected device in selection order. Every access is
 * handed to that device's smdService queue as an action, with scriptCommandInQueue raised before
 * and lowered inside the action, and WaitExecuteInstruction called after each one. An empty
 * selection throws ArgumentException in every method; setters throw on an SMD3 and pass over other
 * types, while getters throw on any device that is not an SMD4.
 */
using System;
using Valberio.Equipment.SMD4Api;
using Valberio.Lansatix.Core.ViewModels;

namespace Valberio.Lansatix.Core.Scripting
{
    /// <summary>
    /// Contains the api for use in the scripts
    /// </summary>
    public partial class ScriptingApi
    {
        /// <summary>
        /// RS232/RS485 Mode
        /// </summary>
        /// <param name="value">0 for RS-232e 1 for RS-485, all other values will throw an <see cref="ArgumentException"/></param>
        /// <exception cref="ArgumentException">if <see cref="selectedDevice"/> count is equal 0 or if <paramref name="value"/> is out of range</exception>
        public void RSMode(int value)
        {
            // The selection check comes first in every method here, so an empty selection throws
            // before any device is touched or any flag is raised.
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // Devices are handled in selection order; if a later one is an SMD3, the throw comes
            // after earlier SMD4s already had the new mode queued and waited for, so a failing
            // call can leave the selection partly changed.
            foreach (var device in selectedDevice)
            {
                // A device type that is neither SMD4 nor SMD3 matches neither branch and is passed
                // over without error; the same holds in every setter below.
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    // The value is the same for every device, so an out-of-range one such as
                    // RSMode(2) throws at the first SMD4 reached, before any SMD4 has been
                    // changed.
                    switch (value)
                    {
                        case 0:
                            // The flag is raised before Enqueue and lowered only inside the queued
                            // action, so it stays true until the service has run the write;
                            // raising it after Enqueue could overwrite a clearing that had already
                            // happened.
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                // The property is assigned inside the action, so the write happens
                                // when the device's service runs it, not at the moment Enqueue is
                                // called.
                                device.Smd4ComsSerialRsMode = SerialMode.RS232;
                                scriptCommandInQueue = false;
                            });
                            // Called after each single Enqueue inside the loop, so the next
                            // device's flag is not raised until this call returns.
                            WaitExecuteInstruction();
                            break;
                        case 1:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                device.Smd4ComsSerialRsMode = SerialMode.RS485;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        default:
                            throw new ArgumentException("Invalid Serial Protocol");
                    }
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; devices after it in the selection are not
                    // processed.
                    throw new ArgumentException("The SMD3 does not support changing the serial mode");
                }
            }
        }

        /// <summary>
        /// Retrieves the current RS Mode
        /// </summary>
        /// <returns>a <see cref="string"/> array that returns the current RS Modes. "RS232" if RS-232, otherwise "RS485"</returns>
        /// <exception cref="ArgumentException">if <see cref="selectedDevice"/> count is equal 0 or if a device is not an SMD4</exception>
        public string[] RSMode()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // One slot per selected device; slot i always belongs to selectedDevice[i], so the
            // result lines up with the selection order.
            var res = new string[selectedDevice.Count];
            // An index loop rather than foreach, because the index is needed to place each answer
            // in res.
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    // The mode is read here, before queuing, and decides which string the queued
                    // action writes; any value other than RS232 is reported as "RS485".
                    if (selectedDevice[i].Smd4ComsSerialRsMode == SerialMode.RS232)
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            // Only the string assignment runs in the queue; res is returned after
                            // every device has been through WaitExecuteInstruction.
                            res[i] = "RS232";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                    else
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "RS485";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                }
                else
                {
                    // Unlike the setter, the getter throws for every non-SMD4 type, not only SMD3,
                    // and the entries already filled for earlier devices are lost with the throw.
                    throw new ArgumentException("The SMD3 does not have RSMode capabilities");
                }
            }

            return res;
        }
        
        /// <summary>
        /// USB Protocol. The valid values are 0 for "Text", 1 for "Modbus", and 2 for "Auto-detect"
        /// </summary>
        public void USBCom(int value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                // Same device handling as RSMode: SMD4s are written, an SMD3 throws, other types
                // are passed over.
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    // Any value outside 0 to 2 throws at the first SMD4 reached, before any SMD4
                    // has been changed, since the value is the same for all devices.
                    switch (value)
                    {
                        case 0:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                // Writes Smd4ComsUsbProtocol only; the serial and Ethernet
                                // protocols are separate properties set by SerCom and EthCom.
                                device.Smd4ComsUsbProtocol = ComsProtocol.Text;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        case 1:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                device.Smd4ComsUsbProtocol = ComsProtocol.Modbus;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        case 2:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                device.Smd4ComsUsbProtocol = ComsProtocol.Autodetect;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        default:
                            throw new ArgumentException("Invalid USB Protocol");
                    }
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; SMD4s earlier in the selection keep the
                    // protocol already written.
                    throw new ArgumentException("The SMD3 does not support changing the USB mode");
                }
            }
        }

        /// <summary>
        /// Retrieves the current USB protocol
        /// </summary>
        /// <returns>a <see cref="string"/> array that returns the USB Protocols. "Text" if Text protocol, "Modbus" if Modbus Protocol, otherwise "Auto-Detect"</returns>
        /// <exception cref="ArgumentException">if <see cref="selectedDevice"/> count is equal 0 or if a device is not an SMD4</exception>
        public string[] USBCom()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // One string per selected device, in selection order.
            var res = new string[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    // Text and Modbus are matched explicitly; every other protocol value, not only
                    // Autodetect, is reported as "Auto-Detect", spelled differently from the
                    // ComsProtocol member the setter uses.
                    if (selectedDevice[i].Smd4ComsUsbProtocol == ComsProtocol.Text)
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            // As in RSMode, the choice is made before queuing and the queued
                            // action only stores the chosen string.
                            res[i] = "Text";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                    else if (selectedDevice[i].Smd4ComsUsbProtocol == ComsProtocol.Modbus)
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "Modbus";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                    else
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "Auto-Detect";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                }
                else
                {
                    // Any non-SMD4 device throws here, losing the entries already filled.
                    throw new ArgumentException("The SMD3 does not have USBCom capabilities");
                }
            }

            return res;
        }
        
        /// <summary>
        /// Serial Protocol. The valid values are 0 for "Text", 1 for "Modbus", and 2 for "Auto-detect"
        /// </summary>
        public void SerCom(int value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                // Same device handling as USBCom: SMD4s are written, an SMD3 throws, other types
                // are passed over.
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    // Uses the same 0, 1, 2 to Text, Modbus, Autodetect mapping as USBCom, here
                    // for Smd4ComsSerialProtocol, which is separate from the RS-232/RS-485 choice
                    // made by RSMode.
                    switch (value)
                    {
                        case 0:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                // Written inside the queued action, like every setter here, so it
                                // runs when the device's service takes it.
                                device.Smd4ComsSerialProtocol = ComsProtocol.Text;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        case 1:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                device.Smd4ComsSerialProtocol = ComsProtocol.Modbus;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        case 2:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                device.Smd4ComsSerialProtocol = ComsProtocol.Autodetect;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        default:
                            throw new ArgumentException("Invalid USB Protocol");
                    }
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; SMD4s before it already have the new serial
                    // protocol.
                    throw new ArgumentException("The SMD3 does not support changing the serial mode");
                }
            }
        }
        
        /// <summary>
        /// Retrieves the current serial protocol
        /// </summary>
        /// <returns>a <see cref="string"/> array that returns the serial Protocols. "Text" if Text protocol, "Modbus" if Modbus Protocol, otherwise "Auto-Detect"</returns>
        /// <exception cref="ArgumentException">if <see cref="selectedDevice"/> count is equal 0 or if a device is not an SMD4</exception>
        public string[] SerCom()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            var res = new string[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    // Same reading scheme as USBCom applied to Smd4ComsSerialProtocol: Text and
                    // Modbus by name, any other value as "Auto-Detect".
                    if (selectedDevice[i].Smd4ComsSerialProtocol == ComsProtocol.Text)
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "Text";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                    else if (selectedDevice[i].Smd4ComsSerialProtocol == ComsProtocol.Modbus)
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "Modbus";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                    else
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "Auto-Detect";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                }
                else
                {
                    // Any non-SMD4 device throws, not only an SMD3.
                    throw new ArgumentException("The SMD3 does not have SerCom capabilities");
                }
            }

            return res;
        }
        
        /// <summary>
        /// Ethernet Protocol. The valid values are 0 for "Text", 1 for "Modbus", and 2 for "Auto-detect"
        /// </summary>
        public void EthCom(int value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            foreach (var device in selectedDevice)
            {
                // Same device handling as the other setters; this one targets the Ethernet
                // protocol.
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    // 0, 1 and 2 select Text, Modbus and Autodetect for Smd4ComsNetProtocol; any
                    // other value throws at the first SMD4 reached.
                    switch (value)
                    {
                        case 0:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                // The Ethernet protocol is its own property, separate from the USB
                                // and serial ones.
                                device.Smd4ComsNetProtocol = ComsProtocol.Text;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        case 1:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                device.Smd4ComsNetProtocol = ComsProtocol.Modbus;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        case 2:
                            scriptCommandInQueue = true;
                            device.smdService.Enqueue(() =>
                            {
                                device.Smd4ComsNetProtocol = ComsProtocol.Autodetect;
                                scriptCommandInQueue = false;
                            });
                            WaitExecuteInstruction();
                            break;
                        default:
                            throw new ArgumentException("Invalid USB Protocol");
                    }
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; earlier SMD4s keep the change.
                    throw new ArgumentException("The SMD3 does not support changing the ethernet mode");
                }
            }
        }
        
        /// <summary>
        /// Retrieves the current ethernet protocol
        /// </summary>
        /// <returns>a <see cref="string"/> array that returns the ethernet Protocols. "Text" if Text protocol, "Modbus" if Modbus Protocol, otherwise "Auto-Detect"</returns>
        /// <exception cref="ArgumentException">if <see cref="selectedDevice"/> count is equal 0 or if a device is not an SMD4</exception>
        public string[] EthCom()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            var res = new string[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    // Reads Smd4ComsNetProtocol before queuing; Text and Modbus by name, anything
                    // else reported as "Auto-Detect".
                    if (selectedDevice[i].Smd4ComsNetProtocol == ComsProtocol.Text)
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "Text";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                    else if (selectedDevice[i].Smd4ComsNetProtocol == ComsProtocol.Modbus)
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "Modbus";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                    else
                    {
                        scriptCommandInQueue = true;
                        selectedDevice[i].smdService.Enqueue(() =>
                        {
                            res[i] = "Auto-Detect";
                            scriptCommandInQueue = false;
                        });
                        WaitExecuteInstruction();
                    }
                }
                else
                {
                    // Any non-SMD4 device throws, discarding the entries already filled.
                    throw new ArgumentException("The SMD3 does not have EthCom capabilities");
                }
            }

            return res;
        }
        
        /// <summary>
        /// Sets the slave address provided in the constructor
        /// </summary>
        /// <param name="value">the address to use</param>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public void SlaveAddress(byte value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // The same address goes to every selected SMD4; selecting two SMD4s and calling
            // SlaveAddress(5) gives both address 5.
            foreach (var device in selectedDevice)
            {
                // The byte parameter limits the address to 0 to 255 by type; no other range check
                // is made here.
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // The captured parameter is written as given inside the queued action.
                        device.Smd4ComsSerialSlaveAddress = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; SMD4s earlier in the selection already have
                    // the new address.
                    throw new ArgumentException("The SMD3 does not support changing the slave address");
                }
            }
        }
        
        /// <summary>
        /// Retrieves the slave address provided in the constructor
        /// </summary>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public byte[] SlaveAddress()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // One byte per selected device, in selection order.
            var res = new byte[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Unlike the mode getters, the value itself is read inside the queued
                        // action, so it reflects the property at the time the service runs the
                        // action.
                        res[i] = selectedDevice[i].Smd4ComsSerialSlaveAddress;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device throws here, not only an SMD3.
                    throw new ArgumentException("The SMD3 does not have a slave address capabilities");
                }
            }

            return res;
        }
        
        /// <summary>
        /// Sets the baud rate provided in the constructor
        /// </summary>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public void BaudRate(int value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // Same device handling as the other setters: SMD4s written, an SMD3 throws, others
            // passed over.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // The int is cast straight to BaudRateSMD4 and the cast itself accepts any
                        // int, so the script passes the enum's underlying number; the getter
                        // returns the same number through (int), so a value read with BaudRate()
                        // can be passed back unchanged.
                        device.Smd4ComsSerialBaud = (BaudRateSMD4)value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; SMD4s before it already have the new baud
                    // setting.
                    throw new ArgumentException("The SMD3 does not support changing the baud rate");
                }
            }
        }
        
        /// <summary>
        /// Retrieves the baud rate provided in the constructor
        /// </summary>
        /// <returns>an array of baud rates</returns>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public int[] BaudRate()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // One int per selected device, holding BaudRateSMD4's underlying number, in selection
            // order.
            var res = new int[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Read inside the queued action and converted back with (int), the inverse
                        // of the setter's cast.
                        res[i] = (int)selectedDevice[i].Smd4ComsSerialBaud;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device throws here.
                    throw new ArgumentException("The SMD3 does not have a baud rate capabilities");
                }
            }
            
            return res;
        }

        /// <summary>
        /// Retrieves the link status provided in the constructor
        /// </summary>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public bool[] Link()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // One flag per selected device; the link state has only this getter.
            var res = new bool[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Read inside the queued action, so the value is the property's state when
                        // the service runs it.
                        res[i] = selectedDevice[i].Smd4ComsNetLink;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device throws, discarding entries already filled.
                    throw new ArgumentException("The SMD3 does not support changing the ethernet link");
                }
            }
            
            return res;
        }
        
        /// <summary>
        /// Sets the DHCP provided in the constructor
        /// </summary>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public void DHCP(bool value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }

            // The same bool goes to every selected SMD4.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // Written inside the queued action like every other setter.
                        device.Smd4ComsNetDHCP = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; earlier SMD4s keep the new DHCP setting.
                    throw new ArgumentException("The SMD3 does not support changing the DHCP");
                }
            }
        }
        
        /// <summary>
        /// Retrieves the DHCP status provided in the constructor
        /// </summary>
        /// <returns>an array of DHCP status</returns>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public bool[] DHCP()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // One flag per selected device, in selection order.
            var res = new bool[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Read inside the queued action.
                        res[i] = selectedDevice[i].Smd4ComsNetDHCP;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device throws here.
                    throw new ArgumentException("The SMD3 does not have DHCP");
                }
            }
            
            return res;
        }
        
        /// <summary>
        /// Sets the IP provided in the constructor
        /// </summary>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public void IP(string value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // The same string goes to every selected SMD4, so selecting two SMD4s gives both the
            // same IP address.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // The string reaches the property as given; this method does not parse or
                        // check its format.
                        device.Smd4ComsNetIP = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; earlier SMD4s already have the new address.
                    throw new ArgumentException("The SMD3 can not set a IP Address");
                }
            }
        }
        
        /// <summary>
        /// Retrieves the IP provided in the constructor
        /// </summary>
        /// <returns>an array of IP</returns>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public string[] IP()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // One string per selected device, in selection order.
            var res = new string[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Read inside the queued action and stored as the property holds it.
                        res[i] = selectedDevice[i].Smd4ComsNetIP;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device throws here.
                    throw new ArgumentException("The SMD3 does not have a IP Address");
                }
            }
            
            return res;
        }
        
        /// <summary>
        /// Sets the Netmask provided in the constructor
        /// </summary>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public void Netmask(string value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // The same netmask string goes to every selected SMD4.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // Passed to the property as given; no parsing happens in this method.
                        device.Smd4ComsNetNetmask = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; earlier SMD4s keep the change.
                    throw new ArgumentException("The SMD3 can not set a subnet mask");
                }
            }
        }
        
        /// <summary>
        /// Retrieves the Netmask provided in the constructor
        /// </summary>
        /// <returns>an array of Netmask</returns>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public string[] Netmask()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // One string per selected device, in selection order.
            var res = new string[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Read inside the queued action.
                        res[i] = selectedDevice[i].Smd4ComsNetNetmask;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device throws here.
                    throw new ArgumentException("The SMD3 does not have a subnet mask");
                }
            }
            
            return res;
        }
        
        /// <summary>
        /// Sets the Gateway provided in the constructor
        /// </summary>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public void Gateway(string value)
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // The same gateway string goes to every selected SMD4.
            foreach (var device in selectedDevice)
            {
                if (device.DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    device.smdService.Enqueue(() =>
                    {
                        // Passed to the property as given; no parsing happens in this method.
                        device.Smd4ComsNetGateway = value;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else if (device.DeviceType == CandidatesViewModel.ControllerType.SMD3)
                {
                    // Thrown at the first SMD3 met; earlier SMD4s keep the change.
                    throw new ArgumentException("The SMD3 can not set a gateway");
                }
            }
        }
        
        /// <summary>
        /// Retrieves the Gateway provided in the constructor
        /// </summary>
        /// <returns>an array of Gateway</returns>
        /// <exception cref="ArgumentException">if connected devices of the script engine is 0</exception>
        public string[] Gateway()
        {
            if (selectedDevice.Count == 0)
            {
                throw new ArgumentException("No devices selected");
            }
            
            // One string per selected device, in selection order.
            var res = new string[selectedDevice.Count];
            for (var i = 0; i < res.Length; i++)
            {
                if (selectedDevice[i].DeviceType is CandidatesViewModel.ControllerType.SMD4)
                {
                    scriptCommandInQueue = true;
                    selectedDevice[i].smdService.Enqueue(() =>
                    {
                        // Read inside the queued action, like the other network getters.
                        res[i] = selectedDevice[i].Smd4ComsNetGateway;
                        scriptCommandInQueue = false;
                    });
                    WaitExecuteInstruction();
                }
                else
                {
                    // Any non-SMD4 device throws here, losing the entries already filled.
                    throw new ArgumentException("The SMD3 does not have a gateway");
                }
            }
            
            return res;
        }
    }
}
