/*
 * Tests the device reader command, the online device helper, the product info helper and the
 * dialog against the host, through the shared ComponentManager singleton. Each test reshapes that
 * shared component list through Choose, which is why parallel test runs are turned off for the
 * whole assembly. The test class also acts as a custom selection service provider and adds itself
 * to the components only in the test that needs it. Tests that change shared helper or engine
 * state (the script delegate, the primary project) set it back in finally blocks, so later tests
 * start from the defaults.
 */
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Commands;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Device;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.DeviceReader;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeviceReader.Tests
{
    /// <summary>
    /// Implementing the provider interface lets a test register this object with the component
    /// manager; GetCustomSelectDeviceService then hands back whatever _customService the test has
    /// set.
    /// </summary>
    public class DeviceReaderTests : ICustomSelectDeviceServiceProvider
    {
        /// <summary>
        /// A shared, non-null identification, passed wherever a test needs the device
        /// identification to be present.
        /// </summary>
        private static readonly IDeviceIdentification Ident = new DeviceIdentification { Type = 4096, Id = "0000 0001", Version = "3.5.17.0" };
        private ISelectDeviceService _customService;

        public ISelectDeviceService GetCustomSelectDeviceService()
        {
            return _customService;
        }

        /// <summary>
        /// Gives the host a standard selection service that chooses the given device, and no
        /// custom one; empties the message list.
        /// </summary>
        private static void Choose(string gateway, string address, IDeviceIdentification ident)
        {
            List<object> components = ComponentManager.Singleton.Components;
            // Both kinds of selection registration are removed, so leftovers from an earlier test,
            // including this class from the custom-service test, cannot win the lookup. A null
            // address gives a null target description.
            components.RemoveAll(component => component is ISelectDeviceService || component is ICustomSelectDeviceServiceProvider);
            components.Add(new StandardSelectDeviceService(gateway, address == null ? null : new TargetDescription { Address = address }, ident));
            // Clearing both lists lets each test assert on exactly the entries its own run
            // produces.
            ComponentManager.Singleton.Get<MessageStorage>().Messages.Clear();
            ComponentManager.Singleton.Get<MessageService>().Errors.Clear();
        }

        [Fact]
        public void CommandShowsInMenusWithItsTextsAndIcon()
        {
            DeviceReaderCommand command = new DeviceReaderCommand();
            Assert.Equal("Device Reader", command.Name);
            Assert.Equal(Strings.Decription, command.Description);
            Assert.Equal(Strings.Decription, command.ToolTipText);
            Assert.Equal(16, command.SmallIcon.Width);
            Assert.Equal(16, command.LargeIcon.Height);
            Assert.True(command.IsVisible(false));
            Assert.False(command.IsVisible(true));
        }

        [Fact]
        public void ExecuteBatchChecksArgumentsAndReportsFailuresInTheMessageList()
        {
            DeviceReaderCommand command = new DeviceReaderCommand();
            // A null argument array throws ArgumentNullException and a single argument throws
            // BatchTooManyArgumentsException, so the command accepts only an empty batch argument
            // list.
            Assert.Throws<ArgumentNullException>(() => command.ExecuteBatch(null));
            Assert.Throws<BatchTooManyArgumentsException>(() => command.ExecuteBatch(new string[] { "x" }));

            // With no gateway, target or identification, the assertions below require that the
            // command adds nothing to either list.
            Choose(null, null, null);
            command.ExecuteBatch(new string[0]);
            Assert.Empty(ComponentManager.Singleton.Get<MessageStorage>().Messages);
            Assert.Empty(ComponentManager.Singleton.Get<MessageService>().Errors);

            // An empty gateway with a valid target and identification must give exactly one Error
            // entry, with the GatewayIsNullOrEmpty text, in the message storage.
            Choose("", "0301.1234", Ident);
            command.ExecuteBatch(new string[0]);
            IMessage message = Assert.Single(ComponentManager.Singleton.Get<MessageStorage>().Messages);
            Assert.IsType<DeviceReaderMessage>(message);
            Assert.Equal(Severity.Error, message.Severity);
            Assert.Equal(Strings.GatewayIsNullOrEmpty, message.Text);
        }

        [Fact]
        public void CustomSelectionServiceWinsOverTheStandardOne()
        {
            Choose("Gateway-1", "0301.1234", Ident);
            // The custom service names a different gateway and address, so the address in use
            // shows which service was asked: 0302.5678 means the custom one, 0301.1234 the
            // standard one.
            _customService = new StandardSelectDeviceService("Gateway-2", new TargetDescription { Address = "0302.5678" }, Ident);
            // Adding this object makes it the ICustomSelectDeviceServiceProvider that the lookup
            // finds; it is removed at the end of the test.
            ComponentManager.Singleton.Components.Add(this);
            Assert.Equal("0302.5678", OnlineDeviceHelper.Instance().GetOnlineDevice().GetDeviceAddressInUse());
            ComponentManager.Singleton.Components.Remove(this);
        }

        [Fact]
        public void TargetWithoutIdentificationGivesNoDeviceAndAnError()
        {
            // A target without identification must make GetOnlineDevice return null and leave one
            // error whose text formats the address in brackets, here "[0301.1234]".
            Choose("Gateway-1", "0301.1234", null);
            Assert.Null(OnlineDeviceHelper.Instance().GetOnlineDevice());
            Assert.Equal(string.Format(Strings.SpecifiedDeviceNotFound, "[0301.1234]"), Assert.Single(ComponentManager.Singleton.Get<MessageService>().Errors));
        }

        [Fact]
        public void ProjectDeviceOnTheSameAddressIsReusedElseANewDeviceIsCreated()
        {
            Engine engine = ComponentManager.Singleton.Get<Engine>();
            Guid deviceObject = Guid.NewGuid();
            IOnlineDevice21 projectDevice = new OnlineDevice("0301.1234");
            // Project handle 7 holds two objects: one of a non-device type and the device object,
            // which maps to projectDevice at address 0301.1234.
            engine.Projects.PrimaryProject = new Project { Handle = 7 };
            ComponentManager.Singleton.Get<ObjectManager>().Objects[7] = new Dictionary<Guid, IMetaObjectStub>
            {
                { Guid.NewGuid(), new MetaObjectStub { ObjectType = typeof(string) } },
                { deviceObject, new MetaObjectStub { ObjectType = typeof(IDeviceObject) } }
            };
            ComponentManager.Singleton.Get<OnlineManager>().ObjectDevices[deviceObject] = projectDevice;
            try
            {
                // The chosen address equals the project device's address, so the same instance is
                // expected back.
                Choose("Gateway-1", "0301.1234", Ident);
                Assert.Same(projectDevice, OnlineDeviceHelper.Instance().GetOnlineDevice());

                // A different address must give a new device whose address in use and target
                // description both carry 0301.9999.
                Choose("Gateway-1", "0301.9999", Ident);
                IOnlineDevice21 created = OnlineDeviceHelper.Instance().GetOnlineDevice();
                Assert.NotSame(projectDevice, created);
                Assert.Equal("0301.9999", created.GetDeviceAddressInUse());
                Assert.Equal("0301.9999", created.TargetDescription.Address);
            }
            finally
            {
                // Clearing the primary project keeps project 7's device from affecting later
                // tests.
                engine.Projects.PrimaryProject = null;
            }
        }

        [Fact]
        public void ProductInfoFallsBackToTheBuiltInCopy()
        {
            string productInfo = ProductInfoHelper.Instance().GetProductInfo();
            // Equality with the resource text holds only while the helper uses its built-in copy
            // in this test environment.
            Assert.Equal(Resources.ProductInfo, productInfo);
            Assert.Contains("<Product ", productInfo);
        }

        [Fact]
        public void DialogShowsOneRowPerProductOnlyWhenTheReadSucceeds()
        {
            OnlineDeviceHelper helper = OnlineDeviceHelper.Instance();
            OnlineDeviceHelper.BeginRunScriptDelegate runScript = helper.beginRunScriptDelegate;
            int exitCode = 0;
            helper.beginRunScriptDelegate = (IOnlineDevice21 device, ref SortedDictionary<uint, uint> codes) =>
            {
                // The keys are copied first because the dictionary is written inside the loop.
                foreach (uint code in new List<uint>(codes.Keys))
                {
                    codes[code] = code + 1;
                }
                return exitCode;
            };
            try
            {
                DeviceReaderDialog dialog = new DeviceReaderDialog();
                Assert.True(dialog.Initialize(new ProgressCallback(), null));
                // Three rows, one per Product element in the built-in product info. Rows follow
                // the XML order, so index 1 is the second Product element.
                Assert.Equal(3, dialog._productListView.Items.Count);
                Assert.Equal(new[] { "Vision Interface", "1002", "1003" }, new[] { dialog._productListView.Items[1].SubItems[0].Text, dialog._productListView.Items[1].SubItems[1].Text, dialog._productListView.Items[1].SubItems[2].Text });

                exitCode = 1;
                dialog = new DeviceReaderDialog();
                // Exit code 1 makes Initialize return false before any row is added, so the list
                // stays empty.
                Assert.False(dialog.Initialize(new ProgressCallback(), null));
                Assert.Empty(dialog._productListView.Items);
            }
            finally
            {
                // Puts the original delegate back on the shared helper instance, so later tests
                // run the real script.
                helper.beginRunScriptDelegate = runScript;
            }
        }
    }
}
