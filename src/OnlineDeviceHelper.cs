/*
 * Finds or creates the online connection to a device the user picks, then runs an external
 * headless script that reads a value for each of a set of product codes from that device.
 * GetOnlineDevice shows a device selection dialog and stores the chosen gateway and device
 * identification in static fields. It then reuses a project device already using the selected
 * address, or creates a new online device. RunScript reads those stored fields, so GetOnlineDevice
 * must have selected a device before it is called. RunScript writes a script, a project and a list
 * of product codes to a fresh temporary folder, starts the environment's executable through
 * cmd.exe without UI, forwards its console output as messages, and reads the results back into the
 * caller's dictionary.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;

using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core;
using _3S.ElreVia.Utilities;

namespace _3S.ElreVia.DeviceReader
{
    internal class OnlineDeviceHelper
    {
        /// <summary>
        /// Single shared instance, created on the first Instance call.
        /// </summary>
        private static OnlineDeviceHelper _onlineDeviceHelper = null;
        private static readonly Guid GUID_UPDATE_DEVICE_CMD = new Guid("{361c88a2-559e-4893-9fc5-c2fc635dcbc4}");
        private static readonly Guid GUID_DOWNLOAD_DEVICE_CMD = new Guid("{CC9AD1E5-FE78-4dc6-A4BE-B1991BF068EA}");
        private static readonly Guid GUID_LOGIN_DEVICE_CMD = new Guid("{C7A2DCEA-D175-45b1-A85B-4D589BCDBCBE}");
        private static readonly Guid GUID_CONNECT_TO_LOCAL_GATEWAY_CMD = new Guid("{CD05DC11-AF96-4815-B6BC-AE2739F9BE9F}");

        /// <summary>
        /// Set by GetOnlineDevice from the selection dialog and read later by RunScript; being
        /// static, they are shared by all callers.
        /// </summary>
        private static string _stGateway;
        private static IDeviceIdentification _deviceIdent;

        private static bool DEBUG = true;

        private OnlineDeviceHelper()
        {
            beginRunScriptDelegate = new BeginRunScriptDelegate(RunScript);
        }

        /// <summary>
        /// Creates the instance lazily; every later call returns the same object.
        /// </summary>
        public static OnlineDeviceHelper Instance()
        {
            if (_onlineDeviceHelper == null)
            {
                _onlineDeviceHelper = new OnlineDeviceHelper();
            }
            return _onlineDeviceHelper;
        }

        public IOnlineDevice21 GetOnlineDevice()
        {
            IOnlineDevice21 iOnlineDevice21 = null;
            // A custom selection service from the first registered provider is preferred. The
            // built-in service is used when there is no such provider or it does not implement
            // ISelectDeviceService2.
            ISelectDeviceService2 iSelectDevice2 = GetCustomSelectDeviceProvider() as ISelectDeviceService2;
            if (iSelectDevice2 == null)
            {
                iSelectDevice2 = APEnvironment.CreateSelectDeviceService();
            }
            ITargetDescription2 iTargetDescription2 = null;
            iSelectDevice2.Invoke(APEnvironment.FrameForm, out _stGateway, out iTargetDescription2, out _deviceIdent);
            string readoutSerialNumber = (iTargetDescription2 as ITargetDescription4)?.SerialNumber;

            // All three outputs being null means the dialog produced no selection, so null is
            // returned with no message.
            if (_stGateway == null && iTargetDescription2 == null && _deviceIdent == null)
            {
                return iOnlineDevice21;
            }
            // A target came back without an identification. This reports an error showing the
            // address in brackets, or a dash when the address is null, and returns null.
            if (_deviceIdent == null)
            {
                string addressText = "-";
                if (iTargetDescription2.Address != null)
                {
                    addressText = "[" + iTargetDescription2.Address.ToString() + "]";
                }
                APEnvironment.MessageService.Error(string.Format(Strings.SpecifiedDeviceNotFound, addressText), "LicenseManager_Error_NoDevice", new object[0]);
                return iOnlineDevice21;
            }
            // Looks for a device object in the primary project whose online device already uses
            // the selected address, so an existing connection is reused instead of a second one
            // being made.
            if (APEnvironment.Engine.Projects.PrimaryProject != null)
            {
                int projectHandle = APEnvironment.Engine.Projects.PrimaryProject.Handle;
                Guid[] allObjects = APEnvironment.ObjectMgr.GetAllObjects(projectHandle);
                foreach (Guid guid in allObjects)
                {
                    IMetaObjectStub metaObjectStub = APEnvironment.ObjectMgr.GetMetaObjectStub(projectHandle, guid);
                    if (typeof(IDeviceObject).IsAssignableFrom(metaObjectStub.ObjectType))
                    {
                        // Any failure while checking one object, such as it having no online
                        // device of this type, just skips that object.
                        try
                        {
                            IOnlineDevice21 device = APEnvironment.OnlineMgr.GetOnlineDevice(guid) as IOnlineDevice21;
                            if (device.GetDeviceAddressInUse().Equals(iTargetDescription2.Address))
                            {
                                iOnlineDevice21 = device;
                                break;
                            }
                        }
                        catch
                        {
                        }
                    }
                }
            }
            // When no project device matches, a standalone online device is created from the
            // selection and given the selected target description; null is returned if creation
            // fails.
            if (iOnlineDevice21 == null)
            {
                iOnlineDevice21 = APEnvironment.OnlineMgr.CreateOnlineDevice(_stGateway, iTargetDescription2.Address, _deviceIdent, true) as IOnlineDevice21;
                if (iOnlineDevice21 == null)
                {
                    return iOnlineDevice21;
                }
                iOnlineDevice21.SetTargetDescription(iTargetDescription2);
            }
            return iOnlineDevice21;
        }

        internal delegate int BeginRunScriptDelegate(IOnlineDevice21 onlineDevice, ref SortedDictionary<uint, uint> productCodeDict);
        /// <summary>
        /// Bound to RunScript in the constructor so callers can run it through a delegate.
        /// </summary>
        internal BeginRunScriptDelegate beginRunScriptDelegate;

        /// <summary>
        /// Returns the exit code of the external process and overwrites the values of
        /// productCodeDict in place. Throws when no gateway was stored.
        /// </summary>
        public int RunScript(IOnlineDevice21 onlineDevice, ref SortedDictionary<uint, uint> productCodeDict)
        {
            string profileName = APEnvironment.ProfileInformation.ProfileName;
            string deviceType = _deviceIdent.Type.ToString();
            string deviceId = _deviceIdent.Id.ToString();
            string deviceVersion = _deviceIdent.Version.ToString();
            string stGateway = _stGateway;
            if (string.IsNullOrEmpty(stGateway))
            {
                throw new Exception(Strings.GatewayIsNullOrEmpty);
            }
            string deviceAddress = onlineDevice.TargetDescription.Address.ToString();

            // A random name under the temp path gives each run its own folder, which the finally
            // block deletes with all its contents.
            string workingDirectory = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(workingDirectory);
            string downloadDeviceReader = System.IO.Path.Combine(workingDirectory, "DownloadDeviceReader.py");
            string deviceReaderService = System.IO.Path.Combine(workingDirectory, "DeviceReaderService.project");

            AuthFile.WriteAllBytes(downloadDeviceReader, Resources.DownloadDeviceReader);
            AuthFile.WriteAllBytes(deviceReaderService, Resources.DeviceReaderService);

            string filePathProductCodesIn = System.IO.Path.Combine(workingDirectory, "ProductCodesIn.csv");
            string filePathProductCodesOut = System.IO.Path.Combine(workingDirectory, "ProductCodesIn.csv.out");
            StringBuilder productCodesInStringBuilder = new StringBuilder();
            // Writes one key per line, cast to int, so keys above int.MaxValue are written as
            // negative numbers; for example, 4294967295 becomes -1.
            foreach (uint uintProduct in productCodeDict.Keys)
            {
                int intProduct = (int)uintProduct;
                productCodesInStringBuilder.AppendLine(Convert.ToString(intProduct));
            }
            AuthFile.WriteAllText(filePathProductCodesIn, productCodesInStringBuilder.ToString());

            Process pProcess = null;
            try
            {
                string elreviaExe = System.IO.Path.Combine(ComponentManager.Singleton.CommonFolder, "ELREVIA.exe");

                pProcess = new Process();
                pProcess.StartInfo.FileName = "cmd.exe";
                pProcess.StartInfo.UseShellExecute = false;
                //hide window
                pProcess.StartInfo.CreateNoWindow = true;
                // cmd /C strips the first and last quote when the command starts with a quote, so
                // the whole command is wrapped in one extra pair, /C ""exe" ... "", and the
                // executable path keeps its own quotes inside.
                StringBuilder cmdOption = new StringBuilder();
                cmdOption.Append(" /C \"\"" + elreviaExe + "\"");

                if (!string.IsNullOrEmpty(ComponentManager.Singleton.AdditionalRootFolder))
                {
                    // Double quotes are removed from embedded values so they cannot close the
                    // surrounding quoted argument early.
                    cmdOption.Append(" --additionalfolder=\"" + StripQuotes(ComponentManager.Singleton.AdditionalRootFolder) + "\"");
                }

                cmdOption.Append(" --noUI --skipunlicensedplugins --culture=en --profile=\"" + StripQuotes(profileName) + "\"");
                cmdOption.Append(" --runscript=\"" + downloadDeviceReader + "\"");
                // The seven script arguments are each double-quoted and grouped inside one
                // single-quoted --scriptargs value. In order they are the project path, device
                // type, id, version, gateway, address and the input code file.
                cmdOption.Append(" --scriptargs:'");
                cmdOption.Append("\"" + deviceReaderService + "\" ");
                cmdOption.Append("\"" + deviceType + "\" ");
                cmdOption.Append("\"" + deviceId + "\" ");
                cmdOption.Append("\"" + deviceVersion + "\" ");
                cmdOption.Append("\"" + StripQuotes(stGateway) + "\" ");
                cmdOption.Append("\"" + StripQuotes(deviceAddress) + "\" ");
                cmdOption.Append("\"" + filePathProductCodesIn + "\"");
                cmdOption.Append("'");
                cmdOption.Append("\"\"");
                pProcess.StartInfo.Arguments = cmdOption.ToString();

                pProcess.StartInfo.RedirectStandardOutput = true;
                pProcess.StartInfo.RedirectStandardError = true;

                pProcess.OutputDataReceived += new DataReceivedEventHandler(
                    (sender, args) =>
                    {
                        // Drops empty lines and lines mentioning Library Manager. Lines containing
                        // Error become error messages; all others become information messages.
                        if (!string.IsNullOrEmpty(args.Data) && DEBUG && (!args.Data.Contains("Library Manager")))
                        {
                            if (args.Data.Contains("Error"))
                            {
                                APEnvironment.MessageStorage.AddMessage(DeviceReaderMessageCategory.Singleton, new DeviceReaderMessage(Severity.Error, args.Data));
                            }
                            else
                            {
                                APEnvironment.MessageStorage.AddMessage(DeviceReaderMessageCategory.Singleton, new DeviceReaderMessage(Severity.Information, args.Data));
                            }
                            System.Windows.Forms.Application.DoEvents();
                        }
                    });
                pProcess.ErrorDataReceived += new DataReceivedEventHandler(
                    (sender, args) =>
                    {
                        // Same filtering and severity rule as for standard output.
                        if (!string.IsNullOrEmpty(args.Data) && DEBUG && (!args.Data.Contains("Library Manager")))
                        {
                            if (args.Data.Contains("Error"))
                            {
                                APEnvironment.MessageStorage.AddMessage(DeviceReaderMessageCategory.Singleton, new DeviceReaderMessage(Severity.Error, args.Data));
                            }
                            else
                            {
                                APEnvironment.MessageStorage.AddMessage(DeviceReaderMessageCategory.Singleton, new DeviceReaderMessage(Severity.Information, args.Data));
                            }
                            System.Windows.Forms.Application.DoEvents();
                        }
                    });
                pProcess.Start();
                // Asynchronous reads can only begin after Start; WaitForExit then blocks until the
                // script ends.
                pProcess.BeginOutputReadLine();
                pProcess.BeginErrorReadLine();
                pProcess.WaitForExit();

                // Splits the script's result file on the UDINT# prefix. The n-th entry is assigned
                // to the n-th key in ascending order, the order in which SortedDictionary
                // enumerates keys. For example, with keys 5 and 9 and file text UDINT#17UDINT#42,
                // key 5 gets 17 and key 9 gets 42. The file must hold at least as many entries as
                // there are keys.
                string[] productCodesOut = AuthFile.ReadAllText(filePathProductCodesOut).Split(new string[] { "UDINT#" }, StringSplitOptions.RemoveEmptyEntries);
                int i = 0;
                // Keys are copied to a list first, because setting dictionary values while
                // enumerating its key collection would invalidate the enumerator.
                List<uint> productCodeList = new List<uint>(productCodeDict.Keys);
                foreach (uint uintProduct in productCodeList)
                {
                    productCodeDict[uintProduct] = Convert.ToUInt32(productCodesOut[i]);
                    i++;
                }

                return pProcess.ExitCode;
            }
            finally
            {
                pProcess?.Dispose();
                // Runs even when the process or the result parsing fails, removing the generated
                // script, project and code files.
                System.IO.Directory.Delete(workingDirectory, true);
            }
        }

        /// <summary>
        /// Removes every double quote; null passes through unchanged.
        /// </summary>
        private static string StripQuotes(string value)
        {
            return value == null ? value : value.Replace("\"", string.Empty);
        }

        /// <summary>
        /// Returns null when no custom provider exists.
        /// </summary>
        internal static ISelectDeviceService GetCustomSelectDeviceProvider()
        {
            return APEnvironment.TryCreateFirstCustomSelectDeviceServiceProvider()?.GetCustomSelectDeviceService();
        }
    }
}
