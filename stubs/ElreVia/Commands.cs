// Stand-in for the ElreVia host: the command interfaces it shows in its menus.
using System;
using System.Drawing;

namespace _3S.ElreVia.Core.Commands
{
    public interface ICommand
    {
        Guid Category { get; }
        string Name { get; }
        string Description { get; }
        string ToolTipText { get; }
        Icon SmallIcon { get; }
        Icon LargeIcon { get; }
        bool Enabled { get; }
        string[] BatchCommand { get; }
        bool IsVisible(bool bContextMenu);
        string[] CreateBatchArguments();
        void ExecuteBatch(string[] arguments);
        void AddedToUI();
        void RemovedFromUI();
    }

    public interface IStandardCommand : ICommand
    {
    }

    public class BatchTooManyArgumentsException : Exception
    {
        public BatchTooManyArgumentsException(string[] batchCommand, int nActual, int nExpected)
            : base(string.Format("{0}: {1} arguments given, at most {2} expected", batchCommand == null ? "" : string.Join(" ", batchCommand), nActual, nExpected))
        {
        }
    }
}
