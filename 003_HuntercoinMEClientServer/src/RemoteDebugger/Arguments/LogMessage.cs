using System;
using System.Globalization;

namespace HuntercoinME.ClientServer.RemoteDebugger.Arguments
{
    /// <summary>
    /// A debug or error log line sent to remote debugger clients, with where it came from.
    /// </summary>
    [Serializable]
    public class LogMessage
    {
        public DateTime Date { get; set; }

        public bool IsError { get; set; }

        public string Message { get; set; }

        /// <summary>
        /// The exception as text, so the message stays serializable.
        /// </summary>
        public string Exception { get; set; }

        public int BlockHeight { get; set; }

        public string Player { get; set; }

        public string Hunter { get; set; }

        public string Behaviour { get; set; }

        public static LogMessage Debug(string format, params object[] args)
        {
            return new LogMessage { Message = Format(format, args) };
        }

        public static LogMessage Error(Exception ex, string message, params object[] args)
        {
            return new LogMessage { IsError = true, Message = Format(message, args), Exception = ex != null ? ex.ToString() : null };
        }

        public LogMessage SetBlockHeight(int blockHeight)
        {
            BlockHeight = blockHeight;
            return this;
        }

        public LogMessage SetPlayer(string player)
        {
            Player = player;
            return this;
        }

        public LogMessage SetHunter(string hunter)
        {
            Hunter = hunter;
            return this;
        }

        public LogMessage SetBehaviour(string behaviour)
        {
            Behaviour = behaviour;
            return this;
        }

        // As the local logger does: without arguments the text is taken as it is.
        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(CultureInfo.InvariantCulture, format, args);
        }
    }
}
