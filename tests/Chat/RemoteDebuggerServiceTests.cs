using System;
using System.Collections.Concurrent;
using Path = System.IO.Path;
using System.Linq;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Threading;
using Hik.Communication.Scs.Communication.EndPoints.Tcp;
using Hik.Communication.ScsServices.Client;
using Hik.Communication.ScsServices.Service;
using HuntercoinME.Behaviour.SDK;
using HuntercoinME.Behaviour.SDK.Model;
using HuntercoinME.ClientServer.Debugger;
using HuntercoinME.ClientServer.RemoteDebugger.Arguments;
using HuntercoinME.ClientServer.RemoteDebugger.Contracts;
using Xunit;

namespace Tests.Chat
{
    /// <summary>
    /// RemoteDebuggerService hosted on a free loopback port the way the game starts its debug
    /// server, with a debugger client connected through the SCS stand-in.
    /// </summary>
    public class RemoteDebuggerServiceTests : IDisposable
    {
        /// <summary>
        /// Bound on every cross-thread wait, so a lost connection or message fails an assert
        /// instead of hanging the run.
        /// </summary>
        private static readonly TimeSpan Wait = TimeSpan.FromSeconds(10);
        private static readonly Guid ConfigurationId = Guid.NewGuid();

        private readonly RemoteDebuggerService service;
        private readonly IScsServiceApplication server;
        private readonly IScsServiceClient<IRemoteDebuggerService> client;
        private readonly DebuggerClient debugger = new DebuggerClient();

        public RemoteDebuggerServiceTests()
        {
            // "alpha.0" is the one name GameService answers, and the name GetHunterInfo is asked
            // with below.
            var hunter = new MyHunter(new Hunter { Team = new Team { Name = "alpha" } }, false, "alpha.0", null, false, null, 0) { BehavioursEnabled = false };
            hunter.Behaviours.Add(new Idle { ConfigurationReferenceId = ConfigurationId, ConfigurationReferenceName = "near home" });
            // A fresh folder per test instance, so tests never share files.
            string folder = Path.Combine(Path.GetTempPath(), "debugger-tests", Guid.NewGuid().ToString("N"));
            this.service = new RemoteDebuggerService(folder, false, (IGameBehaviourService)new GameService(hunter).GetTransparentProxy());

            int port = ChatClientTests.FreePort();
            this.server = ScsServiceBuilder.CreateService(new ScsTcpEndPoint(port));
            this.server.AddService<IRemoteDebuggerService, RemoteDebuggerService>(this.service);
            // RegisterClient runs on the server's connect event; waiting for it here keeps a test
            // from sending before the service has a client to send to.
            var registered = new ManualResetEventSlim();
            this.server.ClientConnected += (s, e) =>
            {
                this.service.RegisterClient(e.Client);
                registered.Set();
            };
            this.server.Start();

            // The debugger object takes the server's calls back, so messages the service sends
            // land in its Messages queue.
            this.client = ScsServiceClientBuilder.CreateClient<IRemoteDebuggerService>(new ScsTcpEndPoint("127.0.0.1", port), this.debugger);
            this.client.Connect();
            Assert.True(registered.Wait(Wait));
        }

        public void Dispose()
        {
            this.client.Disconnect();
            this.server.Stop();
        }

        [Fact]
        public void DebuggerGetsHunterAndDebuggerInfoAndLogMessages()
        {
            HunterInfo info = this.client.ServiceProxy.GetHunterInfo("alpha.0");
            Assert.Equal("alpha.0", info.Name);
            BehaviourInfo behaviour = Assert.Single(info.Behaviours);
            Assert.Equal(ConfigurationId, behaviour.ConfigurationId);
            Assert.Equal("near home", behaviour.ConfigurationName);
            Assert.False(behaviour.IsActive);
            Assert.Null(this.client.ServiceProxy.GetHunterInfo("beta.0"));
            Assert.False(string.IsNullOrEmpty(this.client.ServiceProxy.GetDebuggerInfo().ApplicationPath));

            this.service.SendLogMessage(LogMessage.Error(new InvalidOperationException("stuck"), "{0} lost its way", "alpha.0").SetBlockHeight(12).SetHunter("alpha.0"));

            LogMessage received;
            // The message arrives on the communication thread, so it is taken with a timeout
            // rather than read directly.
            Assert.True(this.debugger.Messages.TryTake(out received, Wait));
            Assert.True(received.IsError);
            Assert.Equal("alpha.0 lost its way", received.Message);
            Assert.Contains("stuck", received.Exception);
            Assert.Equal(12, received.BlockHeight);
            Assert.Equal("alpha.0", received.Hunter);
            // The test sets no date, so a non-default one shows it was stamped on the way.
            Assert.NotEqual(default(DateTime), received.Date);
        }

        [Fact]
        public void LogMessagesSentTogetherKeepDistinctOrderedTimes()
        {
            this.service.SendLogMessage(LogMessage.Debug("first"));
            this.service.SendLogMessage(LogMessage.Debug("second"));

            LogMessage a, b;
            Assert.True(this.debugger.Messages.TryTake(out a, Wait));
            Assert.True(this.debugger.Messages.TryTake(out b, Wait));
            // Arrival order is not assumed: sorting by text ("first" before "second") restores the
            // send order. The dates must still strictly increase even though both were sent back
            // to back.
            LogMessage[] byText = new[] { a, b }.OrderBy(m => m.Message).ToArray();
            Assert.True(byText[0].Date < byText[1].Date);
        }

        private sealed class Idle : HunterBehaviour
        {
            protected override void InitializeProperties()
            {
            }

            protected override void OnComputeLogic()
            {
            }
        }

        /// <summary>
        /// The game side: finds one own hunter by name; nothing else is asked of it here.
        /// </summary>
        private sealed class GameService : RealProxy
        {
            private readonly MyHunter hunter;

            public GameService(MyHunter hunter)
                : base(typeof(IGameBehaviourService))
            {
                this.hunter = hunter;
            }

            public override IMessage Invoke(IMessage msg)
            {
                var call = (IMethodCallMessage)msg;
                // Only FindMyHunter is answered; any other call returns NotSupportedException, so
                // an unexpected call surfaces as an error.
                if (call.MethodName != nameof(IGameBehaviourService.FindMyHunter))
                {
                    return new ReturnMessage(new NotSupportedException(call.MethodName), call);
                }

                // Any other name returns null, which is what makes GetHunterInfo("beta.0") come
                // back null.
                return new ReturnMessage((string)call.Args[0] == this.hunter.Name ? this.hunter : null, null, 0, call.LogicalCallContext, call);
            }
        }

        private sealed class DebuggerClient : IRemoteDebuggerClient
        {
            /// <summary>
            /// Blocking, because the client is called on the communication thread while the test
            /// waits on its own.
            /// </summary>
            public readonly BlockingCollection<LogMessage> Messages = new BlockingCollection<LogMessage>();

            public void SendLogMessage(LogMessage message)
            {
                this.Messages.Add(message);
            }
        }
    }
}
