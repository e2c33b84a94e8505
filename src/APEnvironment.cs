/*
 * Gives the device reader the host's services by looking each one up by type in the shared
 * ComponentManager singleton. The lookup runs again on every access and nothing is cached, so a
 * component that is added or removed later, such as a selection service swapped in between calls,
 * is seen at the next access. Callers that keep a returned object hold whatever was registered at
 * that moment.
 */
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Device;
using _3S.ElreVia.Core.Messages;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Device;
using _3S.ElreVia.DeviceEditor;

namespace _3S.ElreVia.DeviceReader
{
    /// <summary>
    /// The plug-in's access to its host: each member hands on the host's service from the
    /// component manager.
    /// </summary>
    internal static class APEnvironment
    {
        internal static Engine Engine
        {
            get { return ComponentManager.Singleton.Get<Engine>(); }
        }

        /// <summary>
        /// The frame window is found by its type, Form, so it is the first Form the component
        /// manager yields; the example host registers its main window this way.
        /// </summary>
        internal static Form FrameForm
        {
            get { return ComponentManager.Singleton.Get<Form>(); }
        }

        internal static MessageStorage MessageStorage
        {
            get { return ComponentManager.Singleton.Get<MessageStorage>(); }
        }

        internal static MessageService MessageService
        {
            get { return ComponentManager.Singleton.Get<MessageService>(); }
        }

        internal static ObjectManager ObjectMgr
        {
            get { return ComponentManager.Singleton.Get<ObjectManager>(); }
        }

        internal static OnlineManager OnlineMgr
        {
            get { return ComponentManager.Singleton.Get<OnlineManager>(); }
        }

        internal static ProfileInformation ProfileInformation
        {
            get { return ComponentManager.Singleton.Get<ProfileInformation>(); }
        }

        /// <summary>
        /// This looks up the StandardSelectDeviceService that is already registered and does not
        /// build a new one. Callers see it only through ISelectDeviceService2, so they get just its
        /// Invoke.
        /// </summary>
        internal static ISelectDeviceService2 CreateSelectDeviceService()
        {
            return ComponentManager.Singleton.Get<StandardSelectDeviceService>();
        }

        /// <summary>
        /// Null when the host has no custom selection service provider.
        /// </summary>
        internal static ICustomSelectDeviceServiceProvider TryCreateFirstCustomSelectDeviceServiceProvider()
        {
            return ComponentManager.Singleton.Get<ICustomSelectDeviceServiceProvider>();
        }
    }
}
