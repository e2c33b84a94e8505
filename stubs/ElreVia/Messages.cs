// Stand-in for the ElreVia host: its message list and message service keep what they get and
// print it on the console.
using System;
using System.Collections.Generic;

namespace _3S.ElreVia.Core.Messages
{
    public enum Severity
    {
        Information,
        Warning,
        Error
    }

    public interface IMessageCategory
    {
        string Text { get; }
    }

    public interface IMessage
    {
        Severity Severity { get; }
        string Text { get; }
    }

    public class MessageStorage
    {
        public List<IMessage> Messages { get; } = new List<IMessage>();

        public void AddMessage(IMessageCategory category, IMessage message)
        {
            Messages.Add(message);
            Console.WriteLine(category.Text + ": " + message.Severity + ": " + message.Text);
        }
    }

    public class MessageService
    {
        public List<string> Errors { get; } = new List<string>();

        public void Error(string stMessage, string stMessageKey, object[] arguments)
        {
            Errors.Add(stMessage);
            Console.WriteLine("Error: " + stMessage);
        }
    }
}
