/*
 * Adds a standard command that lets the user pick a target device and then opens the device reader
 * dialog for it. ExecuteBatch asks OnlineDeviceHelper for an online device, which shows the device
 * selection dialog, and stops silently if none comes back. Otherwise it runs a non-abortable
 * lengthy operation while DeviceReaderDialog.Initialize reads from the device, closes that
 * progress, and only then shows the dialog modally. Failures are posted as error messages rather
 * than rethrown, and the dialog is disposed on every path.
 */
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.OnlineHelp;
using _3S.ElreVia.Device;
using _3S.ElreVia.DeviceEditor;
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Core.Messages;

namespace _3S.ElreVia.DeviceReader
{
	[TypeGuid("{175B97F1-5F52-4B7D-AD42-EE21DFB5B840}")]
    [AssociatedOnlineHelpTopic("elrevia.chm::/_cds_cmd_device_reader.htm")]
    
    public class DeviceReaderCommand : IStandardCommand, ICommand
    {
        #region IBatchableCommand Member

        /// <summary>
        /// Returns no arguments, which matches ExecuteBatch accepting only an empty array.
        /// </summary>
        public string[] CreateBatchArguments()
        {
            return new string[] {};
        }

        public void AddedToUI()
        {
        }

        public void RemovedFromUI()
        {
        }
        #endregion

        #region ICommand Member

        private static readonly Guid GUID_DEVICE_CATEGORY = new Guid("{61ACA6D6-F298-47be-972E-99601E7E9410}");
        public Guid Category
        {
            get { return GUID_DEVICE_CATEGORY; }
        }

        public string Name
        {
            get { return Strings.DeviceReader; }
        }

        public string Description
        {
            get { return Strings.Decription; }
        }

        public string ToolTipText
        {
            get { return Strings.Decription; }
        }

        public Icon SmallIcon
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "_3S.ElreVia.DeviceReader.Resources.DeviceReader.ico");
            }
        }

        public Icon LargeIcon
        {
            get
            {
                return APEnvironment.Engine.ResourceManager.GetIcon(this.GetType(), "_3S.ElreVia.DeviceReader.Resources.DeviceReader.ico");
            }
        }

        public bool Enabled
        {
            get { return true; }
        }

        /// <summary>
        /// The command is offered in menus and toolbars but hidden from context menus.
        /// </summary>
        public bool IsVisible(bool bContextMenu)
        {
            return !bContextMenu;
        }

        public string[] BatchCommand
        {
            // No batch name is defined; this null is also what gets passed to the exception thrown
            // for extra arguments.
            get { return null; }
        }

        public void ExecuteBatch(string[] arguments)
        {
            if (arguments == null) throw new ArgumentNullException("arguments");
            if (arguments.Length != 0) throw new BatchTooManyArgumentsException(BatchCommand, arguments.Length, 0);

            IOnlineDevice21 onlineDevice = OnlineDeviceHelper.Instance().GetOnlineDevice();
            if (onlineDevice == null) { return; }

            IProgressCallback progressCallback = APEnvironment.Engine.StartLengthyOperation();
            // The readout cannot be cancelled once started.
            progressCallback.Abortable = false;
            progressCallback.NextTask(Strings.DeviceReaderName, 60, "");

            DeviceReaderDialog deviceReaderF = new DeviceReaderDialog();
            try
            {
                // When Initialize returns false, the progress is closed and the dialog is never
                // shown.
                if (!deviceReaderF.Initialize(progressCallback, onlineDevice))
                {
                    progressCallback.Finish();
                    Application.DoEvents();
                    return;
                }
                // Progress is finished and pending window messages are processed before the modal
                // dialog opens, so the progress display is closed first.
                progressCallback.Finish();
                Application.DoEvents();
                deviceReaderF.ShowDialog(APEnvironment.FrameForm);
            }
            catch (Exception ex)
            {
                // Any failure, including one from the dialog itself, ends the progress and is
                // logged under the device reader message category instead of being rethrown.
                progressCallback.Finish();
                Application.DoEvents();
                APEnvironment.MessageStorage.AddMessage(DeviceReaderMessageCategory.Singleton, new DeviceReaderMessage(Severity.Error, ex.Message));
            }
            finally
            {
                deviceReaderF.Dispose();
            }
        }

        #endregion
    }
}
