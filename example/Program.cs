using System;
using System.Windows.Forms;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Device;
using _3S.ElreVia.DeviceReader;

namespace Example
{
    /// <summary>
    /// Does the host's part: the device on the command line (gateway address [type id version])
    /// is the one the standard selection service chooses, and the frame window's menu shows each
    /// command as the host would.
    /// </summary>
    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            IDeviceIdentification ident = args.Length < 5 ? null : new DeviceIdentification { Type = int.Parse(args[2]), Id = args[3], Version = args[4] };
            ITargetDescription2 target = args.Length < 2 ? null : new TargetDescription { Address = args[1] };
            Form frame = new Form { Text = "ElreVia", Width = 640, Height = 400 };
            ComponentManager.Singleton.Components.Add(new StandardSelectDeviceService(args.Length < 1 ? null : args[0], target, ident));
            ComponentManager.Singleton.Components.Add(frame);

            MenuStrip menu = new MenuStrip();
            foreach (ICommand command in new ICommand[] { new DeviceReaderCommand() })
            {
                ToolStripMenuItem item = new ToolStripMenuItem(command.Name, command.SmallIcon.ToBitmap(), (sender, e) => command.ExecuteBatch(command.CreateBatchArguments()));
                item.ToolTipText = command.ToolTipText;
                item.Enabled = command.Enabled;
                item.Visible = command.IsVisible(false);
                menu.Items.Add(item);
            }
            frame.MainMenuStrip = menu;
            frame.Controls.Add(menu);
            Application.Run(frame);
        }
    }
}
