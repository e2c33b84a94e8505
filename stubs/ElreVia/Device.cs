// Stand-in for the ElreVia host: devices, their selection and their online connection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core.Device;

namespace _3S.ElreVia.Core.Device
{
    public interface IDeviceIdentification
    {
        int Type { get; }
        string Id { get; }
        string Version { get; }
    }

    public interface ITargetDescription2
    {
        string Address { get; }
    }

    public interface ITargetDescription4 : ITargetDescription2
    {
        string SerialNumber { get; }
    }

    public class DeviceIdentification : IDeviceIdentification
    {
        public int Type { get; set; }
        public string Id { get; set; }
        public string Version { get; set; }
    }

    public class TargetDescription : ITargetDescription4
    {
        public string Address { get; set; }
        public string SerialNumber { get; set; }
    }

    public interface ISelectDeviceService
    {
    }

    public interface ISelectDeviceService2 : ISelectDeviceService
    {
        void Invoke(IWin32Window owner, out string stGateway, out ITargetDescription2 targetDescription, out IDeviceIdentification deviceIdentification);
    }
}

namespace _3S.ElreVia.Device
{
    /// <summary>
    /// Chooses the device the host was given, with no dialog.
    /// </summary>
    public class StandardSelectDeviceService : ISelectDeviceService2
    {
        private readonly string _stGateway;
        private readonly ITargetDescription2 _targetDescription;
        private readonly IDeviceIdentification _deviceIdentification;

        public StandardSelectDeviceService(string stGateway, ITargetDescription2 targetDescription, IDeviceIdentification deviceIdentification)
        {
            _stGateway = stGateway;
            _targetDescription = targetDescription;
            _deviceIdentification = deviceIdentification;
        }

        public void Invoke(IWin32Window owner, out string stGateway, out ITargetDescription2 targetDescription, out IDeviceIdentification deviceIdentification)
        {
            stGateway = _stGateway;
            targetDescription = _targetDescription;
            deviceIdentification = _deviceIdentification;
        }
    }
}

namespace _3S.ElreVia.DeviceEditor
{
    public interface ICustomSelectDeviceServiceProvider
    {
        ISelectDeviceService GetCustomSelectDeviceService();
    }
}

namespace _3S.ElreVia.DeviceObject
{
    public interface IDeviceObject
    {
    }
}

namespace _3S.ElreVia.Core.Objects
{
    public interface IMetaObjectStub
    {
        Type ObjectType { get; }
    }

    public class MetaObjectStub : IMetaObjectStub
    {
        public Type ObjectType { get; set; }
    }

    /// <summary>
    /// The objects of each project, by project handle and object guid.
    /// </summary>
    public class ObjectManager
    {
        public Dictionary<int, Dictionary<Guid, IMetaObjectStub>> Objects { get; } = new Dictionary<int, Dictionary<Guid, IMetaObjectStub>>();

        public Guid[] GetAllObjects(int nProjectHandle)
        {
            return Objects.ContainsKey(nProjectHandle) ? Objects[nProjectHandle].Keys.ToArray() : new Guid[0];
        }

        public IMetaObjectStub GetMetaObjectStub(int nProjectHandle, Guid objectGuid)
        {
            return Objects[nProjectHandle][objectGuid];
        }
    }
}

namespace _3S.ElreVia.Core.Online
{
    public interface IOnlineDevice21
    {
        ITargetDescription2 TargetDescription { get; }
        string GetDeviceAddressInUse();
        void SetTargetDescription(ITargetDescription2 targetDescription);
    }

    public class OnlineDevice : IOnlineDevice21
    {
        private readonly string _stAddress;

        public OnlineDevice(string stAddress)
        {
            _stAddress = stAddress;
        }

        public ITargetDescription2 TargetDescription { get; private set; }

        public string GetDeviceAddressInUse()
        {
            return _stAddress;
        }

        public void SetTargetDescription(ITargetDescription2 targetDescription)
        {
            TargetDescription = targetDescription;
        }
    }

    /// <summary>
    /// Creates online devices and keeps those of the device objects, by object guid.
    /// </summary>
    public class OnlineManager
    {
        public Dictionary<Guid, IOnlineDevice21> ObjectDevices { get; } = new Dictionary<Guid, IOnlineDevice21>();

        public IOnlineDevice21 GetOnlineDevice(Guid objectGuid)
        {
            return ObjectDevices[objectGuid];
        }

        public IOnlineDevice21 CreateOnlineDevice(string stGateway, string stAddress, IDeviceIdentification deviceIdentification, bool bCreateNew)
        {
            return new OnlineDevice(stAddress);
        }
    }
}

namespace _3S.ElreVia.Utilities
{
    /// <summary>
    /// File access of the host.
    /// </summary>
    public static class AuthFile
    {
        public static void WriteAllBytes(string stPath, byte[] data)
        {
            System.IO.File.WriteAllBytes(stPath, data);
        }

        public static void WriteAllText(string stPath, string stText)
        {
            System.IO.File.WriteAllText(stPath, stText);
        }

        public static string ReadAllText(string stPath)
        {
            return System.IO.File.ReadAllText(stPath);
        }
    }
}
