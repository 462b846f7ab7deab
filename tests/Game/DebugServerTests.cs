using System;
using System.Collections.Concurrent;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.ScsServices.Client;
using HuntercoinME.ClientServer.RemoteDebugger.Arguments;
using HuntercoinME.ClientServer.RemoteDebugger.Contracts;
using Xunit;

namespace Tests.Game
{
    /// <summary>
    /// The remote debugger server that the console command starts and stops in the behaviour
    /// service, with a debugger client connected through the SCS stand-in.
    /// </summary>
    [Collection("Game")]
    public class DebugServerTests
    {
        private static readonly string Command = StringTable.xd(-1916513591);

        private readonly GameFixture f;

        public DebugServerTests(GameFixture f)
        {
            this.f = f;
            f.SignIn();
        }

        [Fact]
        public void DebugServerStartedByItsCommandSendsBehaviourLogsToADebugger()
        {
            // The command is run without a port, so the server takes the one in the settings; the
            // expected reply ends with that port.
            int port = GameFixture.FreePort();
            this.f.OnUi(() => this.f.Game.GameSettings.DebugPort = port);
            ConsoleTests.Run(this.f, Command, StringTable.xd(-1916515049) + port);
            var debugger = new Debugger();
            IScsServiceClient<IRemoteDebuggerService> client = ScsServiceClientBuilder.CreateClient<IRemoteDebuggerService>(new ScsTcpEndPoint("127.0.0.1", port), debugger);
            var closed = new BlockingCollection<EventArgs>();
            // Subscribed before Connect, so a disconnect is not missed.
            client.Disconnected += (s, e) => closed.Add(e);
            client.Connect();

            Assert.False(string.IsNullOrEmpty(client.ServiceProxy.GetDebuggerInfo().ApplicationPath));
            LogMessage message;
            // Other log messages are skipped until a block message arrives; each wait fails after
            // the fixture's timeout.
            do
            {
                Assert.True(debugger.Messages.TryTake(out message, GameFixture.Timeout), "no log message in time");
            }
            while (!message.Message.StartsWith("BLOCK_"));
            // A block message carries its own height: "BLOCK_<height>_...".
            Assert.StartsWith("BLOCK_" + message.BlockHeight + "_", message.Message);

            // Stopping with "false" has to drop the client; ChatPeer.Next waits for its
            // Disconnected event.
            ConsoleTests.Run(this.f, Command + " false", StringTable.xd(-1916514936));
            ChatPeer.Next(closed);
        }

        [Fact]
        public void DebugServerOnABusyPortAnswersItsError()
        {
            // The fixture's chat port is already taken, so starting there fails and the reply
            // names that port.
            ConsoleTests.Run(this.f, Command + " true " + this.f.ChatPort, StringTable.xd(-1916514880) + this.f.ChatPort);
        }

        private sealed class Debugger : IRemoteDebuggerClient
        {
            /// <summary>
            /// A BlockingCollection lets the test wait with a timeout for messages added by the
            /// client's callback.
            /// </summary>
            public readonly BlockingCollection<LogMessage> Messages = new BlockingCollection<LogMessage>();

            public void SendLogMessage(LogMessage message)
            {
                this.Messages.Add(message);
            }
        }
    }
}
