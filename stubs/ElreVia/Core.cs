// Stand-in for the ElreVia host: its engine, progress display, components and attributes.
using System;
using System.Collections.Generic;
using System.Drawing;

namespace _3S.ElreVia.Core
{
    /// <summary>
    /// Progress display of a lengthy operation.
    /// </summary>
    public interface IProgressCallback
    {
        bool Abortable { get; set; }
        void NextTask(string stTask, int nSteps, string stInfo);
        void Finish();
    }

    /// <summary>
    /// Prints each task on the console.
    /// </summary>
    public class ProgressCallback : IProgressCallback
    {
        public bool Abortable { get; set; }

        public void NextTask(string stTask, int nSteps, string stInfo)
        {
            Console.WriteLine("Progress: " + stTask + " (" + nSteps + " steps) " + stInfo);
        }

        public void Finish()
        {
            Console.WriteLine("Progress: finished");
        }
    }

    public class Engine
    {
        public ResourceManager ResourceManager { get; } = new ResourceManager();
        public Projects Projects { get; } = new Projects();

        public IProgressCallback StartLengthyOperation()
        {
            return new ProgressCallback();
        }
    }

    public class ResourceManager
    {
        /// <summary>
        /// Loads an icon embedded in the assembly of the given type.
        /// </summary>
        public Icon GetIcon(Type type, string stResourceName)
        {
            return new Icon(type.Assembly.GetManifestResourceStream(stResourceName));
        }
    }

    public class Projects
    {
        public Project PrimaryProject { get; set; }
    }

    public class Project
    {
        public int Handle { get; set; }
    }

    public class ProfileInformation
    {
        public string ProfileName { get; set; } = "ElreVia";
    }
}

namespace _3S.ElreVia.Core.Components
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TypeGuidAttribute : Attribute
    {
        public TypeGuidAttribute(string stGuid)
        {
        }
    }

    /// <summary>
    /// The host's components; Get returns the first one of the asked type.
    /// </summary>
    public class ComponentManager
    {
        public static ComponentManager Singleton { get; } = new ComponentManager();

        public string CommonFolder { get; set; } = AppDomain.CurrentDomain.BaseDirectory;
        public string AdditionalRootFolder { get; set; }

        public List<object> Components { get; } = new List<object>
        {
            new Engine(), new Messages.MessageStorage(), new Messages.MessageService(), new Objects.ObjectManager(), new Online.OnlineManager(), new ProfileInformation()
        };

        public T Get<T>() where T : class
        {
            return Components.Find(component => component is T) as T;
        }
    }
}

namespace _3S.ElreVia.Core.OnlineHelp
{
    [AttributeUsage(AttributeTargets.Class)]
    public class AssociatedOnlineHelpTopicAttribute : Attribute
    {
        public AssociatedOnlineHelpTopicAttribute(string stTopic)
        {
        }
    }
}
