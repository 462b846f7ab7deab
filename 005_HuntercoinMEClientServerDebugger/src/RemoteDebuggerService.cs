/*
 * Runs as an SCS service that remote debugger clients connect to. It broadcasts log messages to
 * every registered client and answers queries about hunters and the host application. Clients are
 * kept in a sorted list keyed by their connection id. RegisterClient adds them, and their
 * Disconnected event removes them. SendLogMessage reads that list from a background task. The
 * service logs its own activity through NLog into files under DataFolder/Logs, which the
 * constructor sets up before any other member can log.
 */
using Hik.Collections;
using Hik.Communication.ScsServices.Service;
using HuntercoinME.Behaviour.SDK;
using NLog;
using NLog.Config;
using NLog.Layouts;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Diagnostics;
using System.Reflection;
using HuntercoinME.ClientServer.RemoteDebugger.Contracts;
using HuntercoinME.ClientServer.RemoteDebugger.Arguments;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.ClientServer.Debugger
{
    public class RemoteDebuggerService : ScsService, IRemoteDebuggerService
    {
        Logger _logger;

        public string DataFolder { get; private set; }
        /// <summary>
        /// Shared between connection events and the background send task. Assigning to an existing
        /// ClientId overwrites that entry.
        /// </summary>
        private readonly ThreadSafeSortedList<long, DebuggerClient> _clients;

        IGameBehaviourService BehaviourService;

        public HunterInfo GetHunterInfo(string hunterName)
        {
            // When the behaviour service finds no hunter, callers get null rather than an empty
            // HunterInfo.
            MyHunter hunter = this.BehaviourService.FindMyHunter(hunterName);
            if(hunter!=null)
            {
                return new HunterInfo
                    {
                        Name = hunterName,
                        Behaviours = hunter.Behaviours.Select(b => new BehaviourInfo() { BehaviourName = b.Name, ConfigurationId = b.ConfigurationReferenceId, ConfigurationName = b.ConfigurationReferenceName, IsActive = hunter.BehavioursEnabled, Properties = new Dictionary<string, string>()}).ToList()
                    };
            }
            return null;
        }

        public DebuggerInfo GetDebuggerInfo()
        {
            DebuggerInfo info = new DebuggerInfo();
            // This is the fallback when GetEntryAssembly returns null, in which case
            // ApplicationVersion stays unset.
            info.ApplicationPath = AppDomain.CurrentDomain.BaseDirectory;
            if (Assembly.GetEntryAssembly() != null)
            {
                info.ApplicationPath = Assembly.GetEntryAssembly().Location;
                info.ApplicationVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            }

            return info;
        }

        public void LogDebug(string message, params object[] args)
        {
            this._logger.Debug(message, args);
        }

        public void LogError(string message, Exception ex, params object[] args)
        {
            // With an exception, the message is formatted here with args, so NLog receives
            // finished text plus the exception. Without one, NLog does the formatting itself.
            if (ex != null)
                this._logger.Error(String.Format(message, args), ex);
            else
                this._logger.Error(message, args);
        }

        /// <summary>
        /// Both file targets archive daily with rolling numbering, keeping at most 3 archives. The
        /// debug target only receives a rule when enableDebug is true. The error rule is always
        /// added, so errors are written either way.
        /// </summary>
        private void InitNLog(bool enableDebug)
        {
            string logsFolderPath = System.IO.Path.Combine(this.DataFolder, "Logs");

            //debug
            FileTarget debugTarget = new FileTarget
            {
                FileName = logsFolderPath + "/debugRemoteDebugger.log",
                KeepFileOpen = true,
                ConcurrentWrites = true,
                ArchiveNumbering = ArchiveNumberingMode.Rolling,
                MaxArchiveFiles = 3,
                CreateDirs = true,
                ArchiveEvery = FileArchivePeriod.Day,
                ArchiveFileName = logsFolderPath + "/debugRemoteDebugger.{#}.txt",
                Layout = new SimpleLayout("${longdate}|${level:uppercase=true}|${message}|${onexception:${newline}${exception:format=tostring}}")
            };

            //error
            FileTarget errorTarget = new FileTarget
            {
                FileName = logsFolderPath + "/errorRemoteDebugger.log",
                KeepFileOpen = true,
                ConcurrentWrites = true,
                ArchiveNumbering = ArchiveNumberingMode.Rolling,
                MaxArchiveFiles = 3,
                CreateDirs = true,
                ArchiveEvery = FileArchivePeriod.Day,
                ArchiveFileName = logsFolderPath + "/errorRemoteDebugger.{#}.txt",
                Layout = new SimpleLayout("${longdate}|${level:uppercase=true}|${message}|${onexception:${newline}${exception:format=tostring}}")
            };

            // A configuration is created only when none exists. An existing one is extended with
            // these targets and rules rather than replaced.
            if (LogManager.Configuration == null)
            {
                LogManager.Configuration = new LoggingConfiguration();
            }

            LoggingConfiguration config = LogManager.Configuration;

            config.AddTarget("debugRemoteDebugger", debugTarget);
            config.AddTarget("errorsRemoteDebugger", errorTarget);
            
            if (enableDebug)
                config.LoggingRules.Add(new LoggingRule("RemoteDebugger", LogLevel.Debug, debugTarget));

            config.LoggingRules.Add(new LoggingRule("RemoteDebugger", LogLevel.Error, errorTarget));

            // Assigning the configuration back makes NLog apply the newly added targets and rules.
            LogManager.Configuration = config;

            _logger = LogManager.GetLogger("RemoteDebugger");
            // This startup line reaches a file only when enableDebug added the Debug rule.
            this._logger.Debug("------ HUNTERCOIN ME - REMOTE DEBUGGER SERVER INITIATED ------");
        }

        public RemoteDebuggerService(string dataFolder, bool enableDebug, IGameBehaviourService behaviourService)
        {
            this.DataFolder = dataFolder;
            this.BehaviourService = behaviourService;
            if (!Directory.Exists(DataFolder))
            {
                Directory.CreateDirectory(DataFolder);
            }
            // Runs before the client list exists, so logging is ready before any client can
            // register.
            InitNLog(enableDebug);

            _clients = new ThreadSafeSortedList<long, DebuggerClient>();
        }

        public void RegisterClient(IScsServiceClient client)
        {
            DebuggerClient debuggerClient = new DebuggerClient(client, client.GetClientProxy<IRemoteDebuggerClient>());
            _clients[client.ClientId] = debuggerClient;
            // The handler is attached per client and detached again in client_Disconnected once
            // the entry is removed.
            client.Disconnected += client_Disconnected;
        }

        private void client_Disconnected(object sender, EventArgs e)
        {
            IScsServiceClient client = (IScsServiceClient)sender;
            if (client != null)
            {
                // If no entry is returned for this id, the handler returns without removing or
                // unsubscribing.
                DebuggerClient debuggerClient = _clients[client.ClientId];
                if(debuggerClient == null)
                    return;

                _clients.Remove(client.ClientId);
                client.Disconnected -= client_Disconnected;
            }
        }

        public void SendLogMessage(LogMessage message)
        {
            // The date is stamped before the task starts, using HiResDateTime. This gives messages
            // sent within the same clock tick distinct, increasing dates in call order.
            message.Date = new DateTime(HiResDateTime.UtcNowTicks);
            // Sending happens on a background task, so the caller does not wait on network calls.
            Task.Factory.StartNew(()=>
            {
                _clients.GetAllItems().ForEach(c =>
                    {
                        // Each client's send is wrapped separately, so one failing client is
                        // logged and the rest still receive the message.
                        try
                        {
                            c.ClientProxy.SendLogMessage(message);
                        }
                        catch (Exception ex)
                        {
                            LogError("SendDebug error", ex);
                        }
                    });
            });
        }

        /// <summary>
        /// Pairs a connected SCS client with the typed proxy used to call back into it.
        /// </summary>
        private sealed class DebuggerClient
        {
            public IScsServiceClient Client { get; private set; }

            public IRemoteDebuggerClient ClientProxy { get; private set; }

            public DebuggerClient(IScsServiceClient client, IRemoteDebuggerClient clientProxy)
            {
                this.Client = client;
                this.ClientProxy = clientProxy;
            }
        }
    }
}
