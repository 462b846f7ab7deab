/*
 * Loads behaviour types from signed plug-in assemblies, creates configured instances of them, and
 * runs them against each new game state. ScanBehavioursFolder fills the definitions by name.
 * LoadConfigurationFromFile then reads the saved configurations and creates instances for the
 * active generic ones, while AssignBehaviour creates per-hunter instances on demand. For each
 * block, UpdateGameStatus merges fresh team and hunter data into the cached MyTeams and moves the
 * current state to previous. ProcessBehaviours then updates the generic instances, followed by
 * each enabled hunter behaviour, team by team. Created instances are kept in two lists, which
 * removal, lookup by instance id, pending-move notification and the console JSON views all read.
 */
using HuntercoinME.Behaviour.SDK.Model;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Globalization;

namespace HuntercoinME.Behaviour.SDK
{
    /// <summary>
    /// The BehavioursManager class
    /// This class is responsible for scanning, instantiating, configuring, and managing the lifecycle of behaviors.
    /// </summary>
    public class BehavioursManager: MarshalByRefObject
    {

        #region Fields

        /// <summary>
        /// The state passed to the previous UpdateGameStatus call. It stays null until two calls
        /// have been made, and behaviours receive it next to the current state so they can compare
        /// consecutive blocks.
        /// </summary>
        private GameState _previousGameState;
        /// <summary>
        /// The state passed to the latest UpdateGameStatus call. ProcessBehaviours, the
        /// pending-update handlers and GetJSONBehavioursHunterNames dereference it, so at least one
        /// update must have run before them.
        /// </summary>
        private GameState _currentGameState;

        #region Events
        /// <summary>
        /// Occurs when [target acquired].
        /// </summary>
        private event EventHandler<TargetAcquiredEventArgs> TargetAcquired;
        #endregion
        #endregion

        #region Properties

        /// <summary>
        /// Dictinoary of BehaviourDefinition, key is the behaviour class name
        /// </summary>
        private Dictionary<string, BehaviourDefinition> BehavioursDefinitions { get; set; }

        /// <summary>
        /// Gets the game behaviour service.
        /// </summary>
        /// <value>
        /// The game behaviour service.
        /// </value>
        public IGameBehaviourService GameBehaviourService { get; protected set; }

        /// <summary>
        /// Gets the acquired targets. Targets are part of the game state, but they aren't persisted in the game status. 
        /// The game status report only legit, actual targets, but it doesn't track the acquired ones.
        /// It is used to track the acquired targets and be sure that the same target isn't acquired by a different behavior.
        /// </summary>
        /// <value>
        /// The acquired targets.
        /// </value>
        public List<TargetAcquired> AcquiredTargets { get; protected set; }

        /// <summary>
        /// Gets the created hunter behaviours.
        /// </summary>
        /// <value>
        /// The created hunter behaviours.
        /// </value>
        protected List<HunterBehaviour> CreatedHunterBehaviours { get; private set; }

        /// <summary>
        /// Gets the created generic behaviours.
        /// </summary>
        /// <value>
        /// The created generic behaviours.
        /// </value>
        protected List<GenericBehaviour> CreatedGenericBehaviours { get; private set; }

        /// <summary>
        /// Gets the my teams.
        /// </summary>
        /// <value>
        /// My teams.
        /// </value>
        public List<MyTeam> MyTeams { get; protected set; }

        /// <summary>
        /// Returns the configurations of the agent behaviours
        /// </summary>
        /// <value>
        /// The behaviours configurations.
        /// </value>
        public List<BehaviourConfiguration> BehavioursConfigurations { get; private set; }

        /// <summary>
        /// Gets the current block height of the executing game state
        /// </summary>
        /// <value>
        /// The current block height.
        /// </value>
        public int CurrentBlockHeight { get; private set; }

        /// <summary>
        /// Gets the current executing team.
        /// </summary>
        /// <value>
        /// The current executing team.
        /// </value>
        public string CurrentExecutingTeam { get; private set; }

        /// <summary>
        /// Gets the current executing hunter.
        /// </summary>
        /// <value>
        /// The current executing hunter.
        /// </value>
        public string CurrentExecutingHunter { get; private set; }

        /// <summary>
        /// Gets the current executing behaviour.
        /// </summary>
        /// <value>
        /// The current executing behaviour.
        /// </value>
        public BaseBehaviour CurrentExecutingBehaviour { get; private set; }

        /// <summary>
        /// Read-only view; only UpdateGameStatus changes the field behind it.
        /// </summary>
        public GameState PreviousGameState
        {
            get { return _previousGameState; }
        }

        public GameState CurrentGameState
        {
            get { return _currentGameState; }
        }

        /// <summary>
        /// Elements are added and removed by external classes and are updated during the parsing of the game status.
        /// </summary>
        /// <value>
        /// The pending updates.
        /// </value>
        public List<PendingNameUpdate> PendingUpdates { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="BehavioursManager"/> class.
        /// </summary>
        /// <param name="gameBehaviourService">The game behaviour service.</param>
        public BehavioursManager(IGameBehaviourService gameBehaviourService)
        {
            // Every collection starts empty and no state is loaded yet. BehavioursConfigurations
            // is not created here: only LoadConfigurationFromFile assigns it, so AddConfiguration
            // and the lookups that read that list need the load to have run first.
            GameBehaviourService = gameBehaviourService;
            _previousGameState = null;
            _currentGameState = null;
            AcquiredTargets = new List<TargetAcquired>();
            BehavioursDefinitions = new Dictionary<string, BehaviourDefinition>();
            CreatedHunterBehaviours = new List<HunterBehaviour>();
            CreatedGenericBehaviours = new List<GenericBehaviour>();
            MyTeams = new List<MyTeam>();
            CurrentBlockHeight = 0;
            CurrentExecutingBehaviour = null;
            CurrentExecutingHunter = null;
            CurrentExecutingTeam = null;
            // PendingUpdates has a public setter, so callers can swap the list. The methods here
            // use whatever list it holds at the moment they run.
            PendingUpdates = new List<PendingNameUpdate>();
        }
        #endregion

        #region Public Methods

        #region Behaviours Scan and Query

        /// <summary>
        /// Scans the behaviours folder.
        /// </summary>
        /// <param name="folderPath">The folder path.</param>
        public void ScanBehavioursFolder(string folderPath)
        {
            // Only plug-in assemblies whose full public key equals this SDK assembly's own key, and
            // whose strong-name signature that key verifies, are loaded. An unsigned assembly has
            // a null key and is rejected before the comparison.
            var sdkKeyToCheck = GetType().Assembly.GetName().GetPublicKey();
            // A missing folder, including a null path, is only logged. Nothing is scanned and the
            // definitions dictionary keeps what earlier scans added.
            if (Directory.Exists(folderPath))
            {
                // AllDirectories searches every subfolder, so a plug-in nested at any depth below
                // folderPath is considered.
                string[] dllFiles = Directory.GetFiles(folderPath, "*.dll", SearchOption.AllDirectories);
                foreach (string behaviourAssemblyFile in dllFiles)
                {
                    try
                    {
                        // GetAssemblyName reads only the file's manifest and doesn't load the
                        // assembly. The key and signature checks below therefore run before any
                        // plug-in code enters the process.
                        AssemblyName assemblyName = AssemblyName.GetAssemblyName(behaviourAssemblyFile);
                        var publicKey = assemblyName.GetPublicKey();

                        // The three tests short-circuit in order. A null key never reaches
                        // SequenceEqual, and the whole file is read for the signature check only
                        // when its key already equals the SDK's.
                        if (publicKey!=null && publicKey.SequenceEqual(sdkKeyToCheck) && IsStrongNameSigned(behaviourAssemblyFile, publicKey))
                        {
                            // Assembly.LoadFile needs an absolute path, hence GetFullPath. A
                            // ReflectionTypeLoadException thrown by GetTypes inside the scan falls
                            // to the general handler below, so one bad plug-in doesn't stop the
                            // rest of the folder.
                            ScanBehavioursAssembly(Assembly.LoadFile(System.IO.Path.GetFullPath(behaviourAssemblyFile)));
                        }
                        else
                            GameBehaviourService.LogError("BehavioursManager Initialization Error: Assembly {0} isn't signed with expected key", null, behaviourAssemblyFile);
                        
                    }
                    catch(FileNotFoundException ex)
                    {
                        GameBehaviourService.LogError("BehavioursManager Initialization Error", ex);
                    }
                    catch(BadImageFormatException ex)
                    {
                        // Files with a .dll extension that aren't managed assemblies, such as
                        // native libraries, end up here. Each is logged and the loop moves on to
                        // the next file.
                        GameBehaviourService.LogError("BehavioursManager Initialization Error", ex);
                    }
                    catch(FileLoadException ex)
                    {
                        GameBehaviourService.LogError("BehavioursManager Initialization Error ({0})", ex, "The assembly has already been loaded");
                    }
                    catch (Exception ex)
                    {
                        GameBehaviourService.LogError("BehavioursManager Initialization Error", ex);
                    }
                }
            }
            else
                GameBehaviourService.LogError("BehavioursManager Initialization error: Folder {0} not found", null, folderPath??"");
        }

        /// <summary>
        /// Checks the file's strong-name signature with the public key: the SHA-1 hash of the
        /// headers up to the section table's end and of each section, the checksum and the
        /// certificate table entry read as zeros and the signature itself left out, must be what
        /// the key's RSA signature signs.
        /// </summary>
        private static bool IsStrongNameSigned(string file, byte[] publicKey)
        {
            // The whole file is read into memory. The two header fields cleared below are cleared
            // only in this copy; the file on disk is not written.
            byte[] image = File.ReadAllBytes(file);
            // Offset 0x3C of the DOS header holds the file offset of the PE signature. The COFF
            // header follows its four bytes, with the section count at +6 and the optional header
            // size at +20, so the optional header starts at +24.
            int pe = BitConverter.ToInt32(image, 0x3C);
            int sections = BitConverter.ToUInt16(image, pe + 6);
            int optionalHeader = pe + 24;
            // Section headers follow the optional header directly, and each is 40 bytes long.
            int sectionTable = optionalHeader + BitConverter.ToUInt16(image, pe + 20);
            // Data directories start at 96 in a PE32 optional header and at 112 in a PE32+ one.
            int directories = optionalHeader + (BitConverter.ToUInt16(image, optionalHeader) == 0x20B ? 112 : 96);
            // Each data directory entry is 8 bytes, an RVA followed by a size. Entry 4 is the
            // certificate table, and entry 14, read below, is the CLI header.
            int certificateEntry = directories + 4 * 8;
            // Maps an RVA to a file offset by finding the section whose range contains it, using
            // the section's address at +12, raw size at +16 and raw file pointer at +20. For
            // example, a section at RVA 0x2000 stored at file offset 0x200 maps RVA 0x2050 to
            // 0x250. Returns -1 when no section contains the address.
            Func<int, int> offsetOf = rva =>
            {
                for (int i = 0; i < sections; i++)
                {
                    int section = sectionTable + i * 40;
                    int start = BitConverter.ToInt32(image, section + 12);
                    if (rva >= start && rva < start + BitConverter.ToInt32(image, section + 16))
                        return rva - start + BitConverter.ToInt32(image, section + 20);
                }
                return -1;
            };
            // An image whose CLI header RVA lies in no section has no managed header to read and
            // is rejected.
            int cliHeader = offsetOf(BitConverter.ToInt32(image, directories + 14 * 8));
            if (cliHeader < 0)
                return false;
            // The CLI header holds the strong-name signature's RVA at +32 and its size at +36. A
            // size of zero means no signature space was reserved, and the image is rejected.
            int signature = offsetOf(BitConverter.ToInt32(image, cliHeader + 32));
            int signatureSize = BitConverter.ToInt32(image, cliHeader + 36);
            if (signature < 0 || signatureSize == 0)
                return false;

            // Each hashed range: the headers, then the sections in file order.
            var hashed = new List<KeyValuePair<int, int>> { new KeyValuePair<int, int>(0, sectionTable + sections * 40) };
            for (int i = 0; i < sections; i++)
            {
                int section = sectionTable + i * 40;
                hashed.Add(new KeyValuePair<int, int>(BitConverter.ToInt32(image, section + 20), BitConverter.ToInt32(image, section + 16)));
            }
            byte[] signed = image.Skip(signature).Take(signatureSize).Reverse().ToArray();
            // Offset +64 of the optional header is the CheckSum field in both PE32 and PE32+
            // layouts.
            Array.Clear(image, optionalHeader + 64, 4);
            Array.Clear(image, certificateEntry, 8);
            using (SHA1 sha1 = SHA1.Create())
            using (var rsa = new RSACryptoServiceProvider())
            {
                // Ranges are hashed in ascending file offset. The range that holds the signature
                // is hashed in two parts around it. For a section at 0x200 of size 0x1000 with a
                // 128-byte signature at 0x400, bytes 0x200 to 0x3FF and 0x480 to 0x11FF are fed to
                // SHA-1.
                foreach (var range in hashed.OrderBy(r => r.Key))
                {
                    int end = range.Key + range.Value;
                    if (signature >= range.Key && signature < end)
                    {
                        sha1.TransformBlock(image, range.Key, signature - range.Key, null, 0);
                        sha1.TransformBlock(image, signature + signatureSize, end - signature - signatureSize, null, 0);
                    }
                    else
                        sha1.TransformBlock(image, range.Key, range.Value, null, 0);
                }
                // A final block of zero bytes closes the hash, so sha1.Hash now holds the digest
                // of every range fed above.
                sha1.TransformFinalBlock(image, 0, 0);

                // The key blob follows a 12-byte header; the signature is stored little-endian.
                rsa.ImportCspBlob(publicKey.Skip(12).ToArray());
                // VerifyHash returns false on a mismatch rather than throwing. A malformed key
                // blob makes ImportCspBlob throw instead, and that exception reaches the caller's
                // general catch and is logged.
                return rsa.VerifyHash(sha1.Hash, CryptoConfig.MapNameToOID("SHA1"), signed);
            }
        }

        private void ScanBehavioursAssembly(Assembly behaviourAssembly)
        {
            // Only concrete subclasses of BaseBehaviour are considered; abstract bases and helper
            // types in a plug-in are skipped without a message. IsSubclassOf also matches indirect
            // subclasses, such as types derived through HunterBehaviour or GenericBehaviour.
            var behaviours = behaviourAssembly.GetTypes().Where(x => !x.IsAbstract && x.IsSubclassOf(typeof(BaseBehaviour)));
            foreach (Type behaviour in behaviours)
            {
                BehaviourDefinitionAttribute behaviourAttribute = (BehaviourDefinitionAttribute)Attribute.GetCustomAttribute(behaviour, typeof(BehaviourDefinitionAttribute));
                if (behaviourAttribute!=null)
                {
                    // Definitions are keyed by the attribute's Name, not the class name. When two
                    // types claim the same name, the first one scanned stays and the later one is
                    // logged and dropped. Which one comes first follows file enumeration and
                    // GetTypes order.
                    if (!BehavioursDefinitions.ContainsKey(behaviourAttribute.Name))
                    {
                        BehavioursDefinitions.Add(behaviourAttribute.Name, new BehaviourDefinition(behaviourAttribute, behaviour));
                        GameBehaviourService.LogDebug("Added Behaviour {0}", behaviour.Name);
                    }
                    else
                        GameBehaviourService.LogError("A Behaviour with the name {0} (class name {1}) has already been added to the Behaviours collection", null, behaviourAttribute.Name, behaviour.Name);
                }
                else
                    GameBehaviourService.LogError("Behaviour {0} doesn't have BehaviourDefinitionAttribute attribute", null, behaviour.Name);
            }
        }
        
        /// <summary>
        /// Gets the all behaviours assignable to all hunters
        /// </summary>
        /// <returns></returns>
        public IEnumerable<BehaviourDefinition> GetAssignableBehavioursDefinitions(bool onlyConfigurableByUsers)
        {
            // Both queries are lazy and read the dictionary when enumerated, not when this method
            // returns.
            if (onlyConfigurableByUsers)
                return (from behaviour in BehavioursDefinitions where behaviour.Value.Configurable select behaviour.Value);
            else
                return (from behaviour in BehavioursDefinitions select behaviour.Value);
        }

        public BehaviourDefinition GetBehaviourDefinition(Type behaviourType)
        {
            // A linear scan that matches the exact runtime type. A type deriving from a registered
            // behaviour type has no entry of its own and yields null.
            return BehavioursDefinitions.Values.FirstOrDefault(def => def.BehaviourType == behaviourType);
        }

        public BehaviourDefinition GetBehaviourDefinition(string behaviourName)
        {
            BehaviourDefinition returnValue = null;
            // An unknown name gives null; a null name makes TryGetValue throw
            // ArgumentNullException.
            if (BehavioursDefinitions.TryGetValue(behaviourName, out returnValue))
                return returnValue;
            
            return null;
        }

        public IEnumerable<BehaviourAction> GetHunterBehavioursActions(MyHunter hunter)
        {
            if (hunter != null)
            {
                // All actions of the hunter's own behaviours are returned whatever their contexts.
                // Those are followed by the actions of generic instances whose AllowedContexts
                // include MyHunter. A null hunter gives null, not an empty sequence.
                return hunter.Behaviours.SelectMany(b => b.Actions)
                    .Concat(CreatedGenericBehaviours.SelectMany(gb => gb.Actions.Where(a => a.AllowedContexts.HasFlag(BehaviourActionContext.MyHunter))));
            }

            return null;
        }

        public IEnumerable<BehaviourAction> GetGenericBehavioursActions(BehaviourActionContext context)
        {
            // HasFlag keeps an action when every bit of context is set in its AllowedContexts. An
            // action allowed for both MyHunter and Team therefore matches either context on its
            // own, and a context of zero matches every action.
            return CreatedGenericBehaviours.SelectMany(gb => gb.Actions.Where(a => a.AllowedContexts.HasFlag(context)));
        }

        #endregion

        #region Assigned Behaviours Update

        public HunterBehaviour AssignBehaviour(string hunterName, BehaviourConfiguration behaviourConfiguration)
        {
            // The hunter is looked up by name through the service, not in MyTeams.
            MyHunter hunter = GameBehaviourService.FindMyHunter(hunterName);
            if (hunter!=null)
            {
                // CreateHunterBehaviour already adds the instance to CreatedHunterBehaviours, and
                // this method adds it to the hunter's own list. Each assigned instance is
                // therefore held in both lists, which the removal methods below clear together.
                HunterBehaviour behaviourInstance = CreateHunterBehaviour(hunter, behaviourConfiguration);
                if (behaviourInstance!=null)
                {
                    // The order is read before the Add, so it equals the old count. With two
                    // behaviours already assigned, the new one gets 2; on an empty list it gets 0.
                    behaviourInstance.ExecutionOrder = hunter.Behaviours.Count;
                    hunter.Behaviours.Add(behaviourInstance);
                    LogDebugExplicit(0, hunter.Team.Name, hunter.Name, behaviourConfiguration.BehaviourName, "Behaviour {0} with configuration {1} assigned to hunter {2}", behaviourConfiguration.BehaviourName, behaviourConfiguration.ConfigurationName, hunter.Name);
                    return behaviourInstance;
                }
                else
                    GameBehaviourService.LogError("Can't create {0} instance for configuration {1}", null, behaviourConfiguration.BehaviourName, behaviourConfiguration.ConfigurationName);
            }
            else
                GameBehaviourService.LogError("Can't assign {0} instance for configuration {1}. Hunter {2} not found", null, behaviourConfiguration.BehaviourName, behaviourConfiguration.ConfigurationName, hunterName);

            return null;
        }

        public bool RemoveAssignedBehaviour(MyHunter hunter, HunterBehaviour behaviour)
        {
            // The |= operator doesn't short-circuit, so the hunter's list is also cleaned when the
            // first removal already succeeded. The result is true if either list held the
            // behaviour.
            bool hasBeenRemoved = CreatedHunterBehaviours.Remove(behaviour);
            hasBeenRemoved |= hunter.Behaviours.Remove(behaviour);
            string msg;
            if (hasBeenRemoved)
                msg = "Behaviour {0} with configuration {1} removed from hunter {2}";
            else
                msg = "Behaviour {0} with configuration {1} CANNOT be removed from hunter {2}. Behaviour not assigned to that hunter.";
            
            // Both outcomes are logged through the explicit logger, with the hunter's team and
            // name as context.
            LogDebugExplicit(0, hunter.Team.Name, hunter.Name, behaviour.Name, msg, behaviour.Name, behaviour.ConfigurationReferenceName, hunter.Name);
            
            return hasBeenRemoved;
        }

        public bool RemoveAllAssignedBehaviours(MyHunter hunter)
        {
            // Created instances are matched by their hunter's Name rather than by reference, while
            // the hunter's own list is cleared outright. The return value counts only removals
            // from CreatedHunterBehaviours.
            bool removedSomething = CreatedHunterBehaviours.RemoveAll(b => b.AutomatedHunter.Name == hunter.Name) > 0;
            hunter.Behaviours.Clear();
            string msg;
            if (removedSomething)
                msg = "Behaviours removed from {0}";
            else
                msg = "No Behaviours found for hunter {0}";

            LogDebugExplicit(0, hunter.Team.Name, hunter.Name, null, msg, hunter.Name);

            return removedSomething;
        }
        #endregion

        #region Updates and Behaviours Processing

        /// <summary>
        /// Applies one block in a fixed order. Dead teams are dropped first, then fresh team data
        /// is merged into MyTeams, then dead hunters are dropped team by team, and finally the
        /// current state moves to previous.
        /// </summary>
        public void UpdateGameStatus(List<MyTeam> myTeamsUpdated, GameState gameState)
        {
            CurrentExecutingTeam = null;
            CurrentExecutingHunter = null;
            CurrentExecutingBehaviour = null;
            CurrentBlockHeight = gameState.Height;

            // The height check only logs. A lower height means an older block and an equal one a
            // repeat, and both are applied like any other, so after a reorg the previous state can
            // be newer than the current one.
            if (_currentGameState != null)
            {
                if (gameState.Height <= _currentGameState.Height)
                {
                    GameBehaviourService.LogDebug("Parsing {0} block. Could be a reorg or a manual issued game_status call", gameState.Height < _currentGameState.Height ? "an older" : "a block with the same height of previous");
                }
            }

            #region Remove dead teams and hunters
            // CurrentExecutingTeam is set to each dead team's name in turn, and the lookup lambda
            // reads that property, so the assignment has to come first. After the loop the
            // property still holds the last dead team's name, until ProcessBehaviours resets it.
            for (int i = 0; i < gameState.MyDeadTeams.Count; i++)
            {
                CurrentExecutingTeam = gameState.MyDeadTeams[i];
                MyTeam destroyedTeam = MyTeams.FirstOrDefault(mp => mp.Name == CurrentExecutingTeam);
                if (destroyedTeam != null)
                {
                    // The team's hunters' behaviours are removed from CreatedHunterBehaviours by
                    // reference, and the hunters themselves leave MyTeams with the team object.
                    MyTeams.Remove(destroyedTeam);
                    //adding bahaviours removal to avoid memory leaks on behaviours referred to dead hunters
                    foreach (var deadHunter in destroyedTeam.Hunters)
                        CreatedHunterBehaviours.RemoveAll(b => b.AutomatedHunter == deadHunter);

                    GameBehaviourService.LogDebug("Removed destroyed team: {0}", CurrentExecutingTeam);
                }
            }
            #endregion

            #region Update Teams
            foreach (MyTeam freshTeamInstance in myTeamsUpdated)
            {
                // A team flagged IsNew is added as it arrives, hunters and all, and skips both the
                // merge and the dead-hunter pass below.
                if (freshTeamInstance.IsNew)
                    MyTeams.Add(freshTeamInstance);
                else
                {
                    // Known team and hunter objects are updated in place rather than replaced. The
                    // AutomatedHunter references held by existing behaviours therefore still point
                    // at objects inside MyTeams.
                    var cachedTeamInstance = MyTeams.FirstOrDefault(o => o.Name == freshTeamInstance.Name);
                    if (cachedTeamInstance != null)
                    {
                        cachedTeamInstance.Update(freshTeamInstance);
                        foreach (var freshHunterInstance in freshTeamInstance.Hunters)
                        {
                            if (freshHunterInstance.IsNew)
                                cachedTeamInstance.Hunters.Add(freshHunterInstance);
                            else
                            {
                                // A hunter that isn't flagged IsNew but is missing from the cache
                                // is added anyway, the same way as a new one.
                                var cachedHunterInstance = cachedTeamInstance.Hunters.FirstOrDefault(o => o.Name == freshHunterInstance.Name);
                                if (cachedHunterInstance != null)
                                    cachedHunterInstance.Update(freshHunterInstance);
                                else
                                    cachedTeamInstance.Hunters.Add(freshHunterInstance);
                            }
                        }
                    }
                    else
                    {
                        //this is a very strange situation
                        cachedTeamInstance = freshTeamInstance;
                        // The fresh instance is added as it is. cachedTeamInstance now refers to
                        // it, so the dead-hunter pass below also runs on it.
                        MyTeams.Add(freshTeamInstance);
                        GameBehaviourService.LogDebug("it shouldn't pass here: team {0}", freshTeamInstance.Name);
                    }

                    #region Remove dead hunters of this team
                    // MyDeadHunters is read from the cached team object after the merge above.
                    // Each named hunter still present is removed along with its created
                    // behaviours; names already gone are ignored.
                    for (int i = 0; i < cachedTeamInstance.MyDeadHunters.Count; i++)
                    {
                        string hunterName = cachedTeamInstance.MyDeadHunters[i];
                        MyHunter deadHunter = cachedTeamInstance.Hunters.FirstOrDefault(mh => mh.Name == hunterName);
                        if (deadHunter != null)
                        {
                            cachedTeamInstance.Hunters.Remove(deadHunter);
                            GameBehaviourService.LogDebug("Removed dead hunter: {0}", hunterName);
                            CreatedHunterBehaviours.RemoveAll(b => b.AutomatedHunter == deadHunter);
                        }
                    }
                    #endregion
                }
            }
            #endregion

            // The state shift comes last, so removal work above still runs with the old current
            // state in place. After the first call previous is null and current is the given
            // state.
            _previousGameState = _currentGameState;
            _currentGameState = gameState;
        }

        /// <summary>
        /// UpdateGameStatus must have run at least once, because the debug line after the generic
        /// pass reads _currentGameState.Height unconditionally. Generic instances update first,
        /// then the hunters of each team whose behaviours are enabled.
        /// </summary>
        public void ProcessBehaviours()
        {
            CurrentExecutingTeam = null;
            CurrentExecutingHunter = null;
            CurrentExecutingBehaviour = null;

            // ToList takes a snapshot, so a behaviour that adds or removes generic instances
            // during its Update doesn't break the enumeration. An instance removed mid-pass still
            // gets its update this round.
            foreach (var behaviour in CreatedGenericBehaviours.ToList())
            {
                CurrentExecutingBehaviour = behaviour;
                try
                {
                    behaviour.Update(_currentGameState, _previousGameState);
                }
                catch (Exception ex)
                {
                    // A failing generic behaviour is logged with its name and configuration, and
                    // the remaining ones still run.
                    LogErrorExplicit(_currentGameState.Height, null, null, behaviour.Name, ex, "Cannot update behaviour {0} ({1})", behaviour.Name, behaviour.ConfigurationReferenceName);
                    continue;
                }
            }
            CurrentExecutingBehaviour = null;

            LogDebugExplicit(_currentGameState.Height, null, null, null, "There are {0} instantiated hunter behaviours", CreatedHunterBehaviours.Count);
            foreach (MyTeam myTeam in MyTeams)
            {
                CurrentExecutingTeam = myTeam.Name;
                // This flag is set only after an enabled behaviour's Update returns. A team whose
                // behaviours all threw or were disabled sends no updates, while one that had any
                // success calls SendTeamUpdates once.
                bool sendTeamUpdates = false;

                // A team with behaviours disabled is skipped whole, and its hunters' own flags are
                // not read.
                if (myTeam.BehavioursEnabled)
                {
                    foreach (MyHunter hunter in myTeam.Hunters)
                    {
                        try
                        {
                            CurrentExecutingHunter = hunter.Name;

                            // Within an enabled team each hunter has its own switch. A disabled
                            // hunter keeps its behaviours, but none of them run.
                            if (hunter.BehavioursEnabled)
                            {
                                //Fix: I'm copying the collection to a new list because of the behaviours 
                                //collection is changed by Behaviours during the update of other Behaviours.
                                //For example a super power behaviour can change the callout decision.
                                var currentHunterBehaviours =  hunter.Behaviours.ToList();
                                
                                foreach (var behaviour in currentHunterBehaviours)
                                {
                                    try
                                    {

                                        // The finally block clears CurrentExecutingBehaviour after
                                        // each behaviour, whether it ran, was skipped or threw.
                                        CurrentExecutingBehaviour = behaviour;
                                        if (behaviour.Enabled)
                                        {
                                            // Behaviours get the current and previous states;
                                            // previous is null on the first block processed.
                                            behaviour.Update(_currentGameState, _previousGameState);
                                            sendTeamUpdates = true;
                                        }
                                        else
                                            GameBehaviourService.LogDebug("{0} Behaviour is disabled, skipped", behaviour.Name);
                                    }
                                    catch (Exception ex)
                                    {
                                        GameBehaviourService.LogError("Error processing {0} Behaviour ({1})", ex, hunter.Name, behaviour.Name);
                                        continue;
                                    }
                                    finally
                                    {
                                        CurrentExecutingBehaviour = null;
                                    }
                                }
                            }
                            else
                                GameBehaviourService.LogDebug("{0} Behaviours are disabled, NOT processed", hunter.Name);
                        }
                        catch (Exception ex)
                        {
                            // This outer handler catches failures outside a single behaviour's
                            // Update, such as reading the hunter's flags or copying its list. It
                            // abandons only that hunter and moves on to the next one.
                            GameBehaviourService.LogError("Error processing {0} Behaviours", ex, hunter.Name);
                            CurrentExecutingHunter = null;
                            continue;
                        }
                    }
                    if (sendTeamUpdates)
                        GameBehaviourService.SendTeamUpdates(myTeam.Name);
                }
                else
                    GameBehaviourService.LogDebug("{0} Behaviours are disabled, NOT processed", myTeam.Name);
            }
        }

        #endregion

        #region Behaviours Instances Management

        /// <summary>
        /// Returns null when no definition has the configuration's behaviour name, or when an
        /// instance from the same configuration Id is already on the hunter. Activator needs a
        /// public parameterless constructor, and the cast throws InvalidCastException if the type
        /// doesn't derive from HunterBehaviour.
        /// </summary>
        protected HunterBehaviour CreateHunterBehaviour(MyHunter hunter, BehaviourConfiguration configuration)
        {
            BehaviourDefinition behaviourDefinition = null;
            if (BehavioursDefinitions.TryGetValue(configuration.BehaviourName, out behaviourDefinition))
            {
                //make sure that the configuration isn't already assigned to the hunter
                if (hunter.Behaviours.Exists(b => b.ConfigurationReferenceId == configuration.Id))
                {
                    GameBehaviourService.LogError("Configuration {0} is already assigned to the hunter {1}", null, configuration.ConfigurationName, hunter.Name);
                    return null;
                }

                HunterBehaviour behaviourInstance = (HunterBehaviour)System.Activator.CreateInstance(behaviourDefinition.BehaviourType);
                // Initialize runs first, then the hunter is bound, then the configuration is
                // loaded. Only the fully set-up instance is added to CreatedHunterBehaviours,
                // where PostRequest and the instance-id lookups find it.
                behaviourInstance.Initialize(this, behaviourDefinition.Name, behaviourDefinition.ListenToRequests);
                behaviourInstance.AutomatedHunter = hunter;
                behaviourInstance.LoadConfiguration(configuration);
                CreatedHunterBehaviours.Add(behaviourInstance);
                return behaviourInstance;
            }

            return null;
        }

        /// <summary>
        /// An unknown behaviour name yields null without a message. A definition that isn't generic
        /// is logged and also yields null.
        /// </summary>
        protected GenericBehaviour CreateGenericBehaviour(BehaviourConfiguration configuration)
        {
            BehaviourDefinition behaviourDefinition = null;
            if (BehavioursDefinitions.TryGetValue(configuration.BehaviourName, out behaviourDefinition))
            {
                if (behaviourDefinition.IsGeneric)
                {
                    if (behaviourDefinition.SingleConfiguration)
                    {
                        //if the behaviour have a configuration interface and accept only one active instance, remove the behaviours active in the past
                        var removedActiveInstancesCount = CreatedGenericBehaviours.RemoveAll(behaviour => behaviour.GetType() == behaviourDefinition.BehaviourType);
                        if (removedActiveInstancesCount > 0)
                            GameBehaviourService.ShowGUIMessage(GUIMessageType.Warning, "Removed {0} {1} instance that were active. Can exists only 1 active {1} configuration", removedActiveInstancesCount, configuration.BehaviourName);
                    }

                    GenericBehaviour behaviourInstance = (GenericBehaviour)System.Activator.CreateInstance(behaviourDefinition.BehaviourType);
                    behaviourInstance.Initialize(this, behaviourDefinition.Name, behaviourDefinition.ListenToRequests);
                    behaviourInstance.LoadConfiguration(configuration);
                    CreatedGenericBehaviours.Add(behaviourInstance);
                    // ForceUpdate runs after the instance is in CreatedGenericBehaviours, so any
                    // lookup through the manager during that call already finds it.
                    behaviourInstance.ForceUpdate();

                    LogDebugExplicit(0, null, null, configuration.BehaviourName, "CREATED Generic Behaviour {0} with configuration {1}", configuration.BehaviourName, configuration.ConfigurationName);

                    return behaviourInstance;
                }
                else
                {
                    LogDebugExplicit(0, null, null, configuration.BehaviourName,"Cannot instantiate a generic behaviour from non generic behaviour configuration {0}", configuration.ConfigurationName);
                    return null;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the target.
        /// </summary>
        /// <param name="acquiredTarget">The acquired target.</param>
        public bool SetTarget(TargetAcquired acquiredTarget)
        {
            // An earlier target blocks this one when type and name match and its Attributes
            // contain every flag of the new one. An existing target with flags A|B blocks a new
            // one with A, but not one with A|C. A new target with no flags matches any same-typed,
            // same-named target, since HasFlag of zero is true.
            var existingTargetOccurrence = AcquiredTargets.FirstOrDefault(t => t.TargetType == acquiredTarget.TargetType && 
                t.Attributes.HasFlag(acquiredTarget.Attributes) &&
                t.Name == acquiredTarget.Name);

            if (existingTargetOccurrence!=null)
            {
                GameBehaviourService.LogDebug("Target {0} {1} ({2}) already acquired by {3}", acquiredTarget.TargetType, acquiredTarget.Owner, acquiredTarget.Attributes, existingTargetOccurrence.Owner);
                return false;
            }

            // The target is recorded before listeners are raised, so a handler that calls
            // SetTarget again for the same target gets false. Listeners receive the target's Owner
            // as sender.
            AcquiredTargets.Add(acquiredTarget);

            if (TargetAcquired != null)
                TargetAcquired(acquiredTarget.Owner, new TargetAcquiredEventArgs(acquiredTarget));
            
            return true;
        }

        /// <summary>
        /// Posts a request to hunter behaviours in the specified distance @maxDistance parameter.
        /// The number of hunters that can act on this requests are specified by @huntersRequired parameter.
        /// The ordered list of hunters that can act on this requests has order 0 for the nearests hunter of the sender.
        /// </summary>
        /// <param name="sender">The sender of the request.</param>
        /// <param name="maxDistance">The maximum distance.</param>
        /// <param name="huntersRequired">The hunters required.</param>
        /// <param name="message">The message.</param>
        /// <param name="arguments">The requests arguments.</param>
        /// <returns>The number of activated hunanters</returns>
        public int PostRequest(MyHunter sender, int maxDistance, int huntersRequired, string message, Dictionary<string, object> arguments)
        {
            // Only created hunter behaviours with ListenToRequests are candidates. Those within
            // maxDistance of the sender are tried nearest first, and OrderBy keeps list order on
            // ties. The sender's own behaviours are not excluded and, at distance zero, come
            // first.
            var senderCoordinate = sender.CurrentPosition;
            var selectedHuntersBehaviours = CreatedHunterBehaviours.Where(b => b.ListenToRequests)
                .Select(behaviour => new {behaviour, distance = behaviour.AutomatedHunter.CurrentPosition.Distance(senderCoordinate)})
                .Where(a => a.distance <= maxDistance)
                .OrderBy(a => a.distance)
                .Select(a => a.behaviour);

            int huntersActivesCount = 0;
            // The query runs here, and OrderBy computes every distance before the first DoRequest.
            // Only behaviours whose DoRequest returns true are counted, and the loop stops when
            // the count reaches huntersRequired. With huntersRequired 2 and answers false, true,
            // true, three behaviours are asked and 2 is returned.
            foreach (HunterBehaviour b in selectedHuntersBehaviours)
            {
                if (b.DoRequest(sender, message, arguments))
                    huntersActivesCount++;

                if (huntersActivesCount == huntersRequired)
                    break;
            }

            return huntersActivesCount;

        }

        #endregion

        #region Behaviours Configurations Serialization
        /// <summary>
        /// Loads the behaviours settings.
        /// </summary>
        /// <param name="behavioursFilePath">The behaviours configuration file path.</param>
        public void LoadConfigurationFromFile(string behavioursFilePath)
        {
            // The list is replaced at the start, so a missing or unreadable file leaves an empty
            // list rather than the previous configurations.
            BehavioursConfigurations  = new List<BehaviourConfiguration>();

            try
            {
                // A missing file is only a debug message; the manager then runs with no
                // configurations.
                if (!File.Exists(behavioursFilePath))
                {
                    GameBehaviourService.LogDebug("Behaviours Configuration File {0} not found!", behavioursFilePath);
                    return;
                }
                
                // Opened for reading only, sharing it with writers, so a read-only file or one held
                // open elsewhere is still read.
                using (FileStream fs = File.Open(behavioursFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (StreamReader sr = new StreamReader(fs))
                using (JsonReader reader = new JsonTextReader(sr))
                {
                    JsonSerializer serializer = new JsonSerializer();
                    // Populate appends the JSON array's items to the empty list created above.
                    serializer.Populate(reader, BehavioursConfigurations);
                    GameBehaviourService.LogDebug("Behaviours Configuration Loaded");
                }

                BehaviourDefinition behaviourDefinition;
                // At load time only generic definitions whose Active property is "on" get an
                // instance; hunter behaviours are created later through AssignBehaviour. Each
                // creation failure is logged and the loop continues.
                foreach (BehaviourConfiguration configuration in BehavioursConfigurations)
                {
                    if (BehavioursDefinitions.TryGetValue(configuration.BehaviourName, out behaviourDefinition))
                    {
                        if (behaviourDefinition.IsGeneric && IsGenericConfigurationActive(configuration))
                        {
                            try
                            {
                                CreateGenericBehaviour(configuration);
                            }
                            catch (Exception ex)
                            {
                                GameBehaviourService.LogError("Cannot Create Generic Behaviour", ex);
                            }
                        }
                    }
                }
                
                //TargetAreaX and TargetAreaY are merged into a single TargetArea property
                foreach (BehaviourConfiguration cfg in BehavioursConfigurations)
                {
                    // Separate TargetAreaX and TargetAreaY values are joined into one TargetArea
                    // with a semicolon, so X "10" and Y "20" become "10;20". An existing
                    // TargetArea is kept, yet both old keys are removed either way. This runs
                    // after the generic instances above were created from the same configurations.
                    if (cfg.Properties.ContainsKey("TargetAreaX") && cfg.Properties.ContainsKey("TargetAreaY"))
                    {
                        if (!cfg.Properties.ContainsKey("TargetArea"))
                            cfg.Properties.Add("TargetArea", cfg.Properties["TargetAreaX"] + ";" + cfg.Properties["TargetAreaY"]);

                        cfg.Properties.Remove("TargetAreaX");
                        cfg.Properties.Remove("TargetAreaY");
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, including malformed JSON, is logged and not rethrown.
                GameBehaviourService.LogError("LoadBehavioursConfigurations Error", ex);
            }



        }

        public void SaveBehavioursConfigurationsToFile(string behavioursFilePath)
        {
            try
            {

                // FileMode.Create truncates an existing file, so afterwards the file holds only
                // the current list, written as indented JSON. Failures are logged, not thrown.
                using (FileStream fs = File.Open(behavioursFilePath, FileMode.Create))
                using (StreamWriter sw = new StreamWriter(fs))
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    writer.Formatting = Formatting.Indented;
                    JsonSerializer serializer = new JsonSerializer();
                    serializer.Serialize(writer, BehavioursConfigurations);
                    GameBehaviourService.LogDebug("Behaviours Configuration Saved");
                }

            }
            catch (Exception ex)
            {
                GameBehaviourService.LogError("SaveBehavioursConfigurations Error", ex);
            }
        }
        #endregion
        #endregion

        #region Configurations
        /// <summary>
        /// Adds the configuration.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public void AddConfiguration(BehaviourConfiguration configuration)
        {
            // The configuration is stored even when no definition has its behaviour name. An
            // instance is created only for an active generic one. The list must already exist,
            // which LoadConfigurationFromFile ensures.
            BehavioursConfigurations.Add(configuration);
            BehaviourDefinition behaviourDefinition;
            if (BehavioursDefinitions.TryGetValue(configuration.BehaviourName, out behaviourDefinition))
            {
                if (behaviourDefinition.IsGeneric && IsGenericConfigurationActive(configuration))
                {
                    try
                    {
                        CreateGenericBehaviour(configuration);
                    }
                    catch (Exception ex)
                    {
                        GameBehaviourService.LogError("Cannot Create Generic Behaviour", ex);
                    }
                }
            }
        }

        /// <remarks>
        /// When a Behaviour Configuration is Edited, you have to remove the old configuration
        /// and add a new one with the same Id.
        /// </remarks>
        public bool RemoveConfiguration(Guid configurationId)
        {
            // An unknown Id makes FirstOrDefault return null, which the overload below turns into
            // false.
            return RemoveConfiguration(BehavioursConfigurations.FirstOrDefault(c => c.Id == configurationId));
        }

        public bool RemoveConfiguration(BehaviourConfiguration configuration)
        {
            if (configuration == null)
                return false;

            // Generic instances created from this configuration Id are removed too, while hunter
            // behaviours assigned from it stay on their hunters. The result reports only whether
            // the configuration itself was in the list.
            bool removed = BehavioursConfigurations.Remove(configuration);
            //remove all the active instances of this configuration
            CreatedGenericBehaviours.RemoveAll(behaviour => behaviour.ConfigurationReferenceId == configuration.Id);
            GameBehaviourService.LogDebug("Removed generic behaviour instance of {0} [{1}]", configuration.BehaviourName, configuration.ConfigurationName);
            return removed;
        }

        /// <summary>
        /// Returns true if the configuration has an active property set to on.
        /// </summary>
        /// <param name="configuration">The configuration.</param>
        public bool IsGenericConfigurationActive(BehaviourConfiguration configuration)
        {
            string propVal = null;
            // The match is exact and case-sensitive: "on" is active, while "On", "true" or a
            // missing key are not.
            return (configuration.Properties.TryGetValue("Active", out propVal) && propVal == "on");
        }

        /// <summary>
        /// Determines whether [contains generic behaviour instance] [the specified behaviour name].
        /// </summary>
        /// <param name="behaviourName">Name of the behaviour.</param>
        /// <returns></returns>
        public bool ExistsGenericBehaviourInstance(string behaviourName)
        {
            // Matches on the instance's Name only, so an instance from any configuration counts.
            return CreatedGenericBehaviours.Exists(b => b.Name == behaviourName);
        }


        /// <summary>
        /// Determines whether [contains generic behaviour instance] [the specified behaviour name].
        /// </summary>
        /// <param name="behaviourName">Name of the behaviour.</param>
        /// <returns></returns>
        public bool ExistsGenericBehaviourInstance(string behaviourName, Guid configurationId)
        {
            return CreatedGenericBehaviours.Exists(b => b.Name == behaviourName && b.ConfigurationReferenceId == configurationId);
        }

        /// <summary>
        /// Returns the active instance generic behaviour with the specified name.
        /// </summary>
        /// <param name="behaviourName">Name of the behaviour.</param>
        /// <returns></returns>
        public GenericBehaviour GetGenericBehaviourInstance(string behaviourName, Guid configurationId)
        {
            return CreatedGenericBehaviours.FirstOrDefault(b => b.Name == behaviourName && b.ConfigurationReferenceId == configurationId);
        }
         
        public BaseBehaviour GetBehaviourInstance(Guid behaviourInstanceId)
        {
            // Generic instances are searched before hunter ones, and the cast gives both sides of
            // ?? the common BaseBehaviour type. Returns null when neither list holds the id.
            return CreatedGenericBehaviours.FirstOrDefault(b => b.InstanceId == behaviourInstanceId)??
                (BaseBehaviour)CreatedHunterBehaviours.FirstOrDefault(b => b.InstanceId == behaviourInstanceId);
        }

        public bool UpdateConfiguration(BehaviourConfiguration updatedConfiguration)
        {
            // Both behaviour name and Id must match. The old configuration and its generic
            // instances are removed, then the new one is added, which creates a fresh generic
            // instance if it is active. The updated configuration ends up last in the list.
            BehaviourConfiguration currentConfiguration = BehavioursConfigurations.FirstOrDefault(c => c.BehaviourName == updatedConfiguration.BehaviourName && c.Id == updatedConfiguration.Id);
            if (currentConfiguration != null)
            {
                RemoveConfiguration(currentConfiguration);
                AddConfiguration(updatedConfiguration);
                return true;
            }

            return false;
        }

        #endregion

        #region Logging Methods
        //Use this Methods directly inside the Behaviour Manager and its dependeces
        private void LogDebugExplicit(int blockHeight, string team, string hunter, string behaviour, string message, params object[] args)
        {
            ((IExplicitLogger)GameBehaviourService).LogDebugExplicit(blockHeight, team, hunter, behaviour, message, args);
        }

        /// <summary>
        /// Both helpers cast the service to IExplicitLogger, which throws InvalidCastException if
        /// the service doesn't implement it. They pass block height, team, hunter and behaviour
        /// context along with the message.
        /// </summary>
        private void LogErrorExplicit(int blockHeight, string team, string hunter, string behaviour, Exception exception, string message, params object[] args)
        {
            ((IExplicitLogger)GameBehaviourService).LogErrorExplicit(blockHeight, team, hunter, behaviour, exception, message, args);
        }
        #endregion
        #region Behaviour Action
        /// <summary>
        /// Performs the behaviour action.
        /// </summary>
        /// <param name="actionRequest">The action request.</param>
        /// <param name="error">The error.</param>
        public void PerformBehaviourAction(BehaviourActionRequest actionRequest, out string error)
        {
            // error stays null both on success and when the instance has no action with the
            // requested name. Exceptions from creating or performing the action become error's
            // message and are not rethrown.
            error = null;

            BaseBehaviour behaviourInstance = GetBehaviourInstance(actionRequest.OwnerBehaviourInstanceId);
            if (behaviourInstance!=null)
            {
                try
                {
                    var actionTemplate = behaviourInstance.Actions.FirstOrDefault(a => a.Name == actionRequest.ActionName);
                    if (actionTemplate != null)
                    {
                        var behaviourActionInstance = actionRequest.CreateRequestAction(actionTemplate, behaviourInstance);
                        behaviourInstance.PerformAction(behaviourActionInstance, actionRequest);
                    }
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }
            }
            else
                error = string.Format("Behaviour with instance id {0} not found", actionRequest.OwnerBehaviourInstanceId);
        }


        #endregion

        /// <summary>
        /// Send new pending information to behaviours
        /// </summary>
        /// <param name="pendingNameUpdate"></param>
        public void NewPendingMoveArrived(PendingNameUpdate pendingNameUpdate)
        {
            try
            {
                // The update is stored before any behaviour is notified, so a behaviour reading
                // PendingUpdates during its notification already sees it.
                PendingUpdates.Add(pendingNameUpdate);
            }
            catch (Exception ex)
            {
                LogErrorExplicit(_currentGameState.Height, null, null, null, ex, "Error during NewPendingMovesArrived, pending names on ({0})", pendingNameUpdate.HunterName);
            }

            // A snapshot of generic instances, then hunter instances, is notified. Disabled ones
            // are skipped, and each failure is logged without stopping the others. The error logs
            // read _currentGameState.Height, so they assume a state has been set.
            var baseBehaviours = CreatedGenericBehaviours.ToList<BaseBehaviour>();
            baseBehaviours.AddRange(CreatedHunterBehaviours.ToList<BaseBehaviour>());
            foreach (BaseBehaviour behaviour in baseBehaviours)
            {
                if (behaviour.Enabled)
                {
                    try
                    {
                        behaviour.NewPendingMoveArrived(pendingNameUpdate);
                    }
                    catch (Exception ex)
                    {
                        LogErrorExplicit(_currentGameState.Height, null, null, behaviour.Name, ex, "Error during NewPendingMovesArrived on behaviour {0}, pending names on ({1})", behaviour.Name, pendingNameUpdate.HunterName);
                    }
                }
            }
        }

        /// <summary>
        /// Remove a pending update when a move become obsolete
        /// </summary>
        /// <param name="txId"></param>
        public void PendingUpdateRemoved(string txId)
        {
            // Every entry with the given TxId is removed. The debug line is written only when at
            // least one was, and it reads _currentGameState.Height.
            if (PendingUpdates.RemoveAll(p => p.TxId == txId) > 0)
            {
                LogDebugExplicit(_currentGameState.Height, null, null, null, "Removed txId {0} from pending updates", txId);
            }
        }

        /// <summary>
        /// Handles an external data action for a behaviour.
        /// </summary>
        /// <param name="action">The action.</param>
        public void HandleGenericGridEvent(ExternalDataAction action)
        {
            // The instance is searched by id among both generic and hunter instances. An unknown
            // id is logged as an error, and nothing else happens.
            BaseBehaviour behaviour = GetBehaviourInstance(action.BehaviourInstanceId);
            if (behaviour != null)
            {
                behaviour.ExternalDataActionPerformed(action);
            }
            else
            {
                GameBehaviourService.LogError("Behaviour with instance id {0} not found", null, action.BehaviourInstanceId );
            }
        }

        #region Methods for console data visualization
        ///<summary>
        /// used in console for the behaviours reference 
        ///</summary>
        public string GetJSONBehavioursConfigurations()
        {
            // Lists the user-configurable definitions, each with its saved configurations sorted
            // by lower-cased name under the invariant culture and each configuration's properties
            // as name/value pairs. The nested queries are lazy and run inside SerializeObject, so
            // they read the lists as they are at that moment.
            return JsonConvert.SerializeObject(new
            {
                behaviours = from behaviourDefinition in GetAssignableBehavioursDefinitions(true)
                             select new
                             { 
                                 name = behaviourDefinition.Name,
                                 description = behaviourDefinition.Description,
                                 icon = behaviourDefinition.Icon,
                                 isGenericBehaviour = behaviourDefinition.IsGeneric,
                                 isSingleConfiguration = behaviourDefinition.SingleConfiguration,
                                 genericConfigurationInterface = behaviourDefinition.ConfigurationInterface,
                                 configurations = from configuration in (from configuration in BehavioursConfigurations
                                                                         where configuration.BehaviourName == behaviourDefinition.Name
                                                                         orderby configuration.ConfigurationName.ToLower(CultureInfo.InvariantCulture)
                                                                         select configuration)
                                                  select new
                                                  {
                                                      id = configuration.Id,
                                                      name = configuration.ConfigurationName,
                                                      properties = from prop in configuration.Properties
                                                                   select new
                                                                   {
                                                                       name = prop.Key,
                                                                       value = prop.Value
                                                                   }
                                                  }
                             }
            });
        }

        /// <summary>
        /// Used in console to the behaviours reference
        /// </summary>
        /// <param name="behaviourNames">The behaviour names.</param>
        /// <returns></returns>
        public string GetJSONBehavioursConfigurationNames(string[] behaviourNames)
        {
            // Null, an empty array, or a single empty name all mean every configurable non-generic
            // definition. So [""] expands to those names, while ["X"] is kept as it is and gives X
            // with an empty configurations list if nothing matches.
            if (behaviourNames == null || behaviourNames.Length == 0 || (behaviourNames.Length == 1 && string.IsNullOrEmpty(behaviourNames[0])))
                behaviourNames = (from definition in GetAssignableBehavioursDefinitions(true)
                                  where definition.IsGeneric == false
                                  select definition.Name).ToArray();

            return JsonConvert.SerializeObject(
                           from behaviourName in behaviourNames
                           select new
                               {
                                   name = behaviourName,
                                   configurations = from configuration in BehavioursConfigurations
                                                    where configuration.BehaviourName == behaviourName
                                                    select new
                                                    {
                                                        id = configuration.Id,
                                                        name = configuration.ConfigurationName
                                                    }
                               });
        }

        /// <summary>
        /// Used in console to the behaviours reference
        /// </summary>
        /// <returns></returns>
        public string GetJSONBehavioursHunterNames()
        {
            // Enemy hunters are listed by GetFullName and own hunters by Name. CurrentGameState
            // must be set, since Enemies is read from it.
            var targetHunters = CurrentGameState.Enemies.SelectMany((enemyTeam) => enemyTeam.Hunters,
                                           (enemyTeam, enemyHunter) => new
                                                                           {
                                                                               name = enemyHunter.GetFullName()
                                                                           });
            
            var myHunters = MyTeams.SelectMany((myTeam) => myTeam.Hunters,
                                           (myTeam, myHunter) => new
                                                                           {
                                                                               name = myHunter.Name
                                                                           });

            return JsonConvert.SerializeObject(new
            {
                myHunters = myHunters,
                targetHunters = targetHunters
            });
        }

        /// <summary>
        /// Used in console to set the hunter behaviours
        /// </summary>
        /// <param name="hunterName">Name of the hunter.</param>
        /// <returns></returns>
        public string GetJSONHunterBehaviours(string hunterName)
        {
            // Lists the configurable non-generic definitions, marking a configuration active when
            // the hunter has an instance with that configuration Id. An ACTIONS group follows,
            // holding the hunter's instances flagged ConfigurationEdited.
            MyHunter hunter = GameBehaviourService.FindMyHunter(hunterName);

            var assignableBehaviours = from b in GetAssignableBehavioursDefinitions(false)
                                       where b.IsGeneric == false
                                       select b;
            
            // This query is lazy and runs again for each configuration's FirstOrDefault below,
            // calling GetInstanceDetails each time.
            var activeBehaviours = from behaviour in hunter.Behaviours
                                          select new
                                          {
                                              id = behaviour.ConfigurationReferenceId, 
                                              name = behaviour.ConfigurationReferenceName,
                                              detail = behaviour.GetInstanceDetails(),
                                              order = behaviour.ExecutionOrder,
                                              generatedByAction = behaviour.ConfigurationEdited
                                          };

            return JsonConvert.SerializeObject(new
            {
                hunter = hunterName,
                behaviours = (from behaviourDefinition in assignableBehaviours
                             where behaviourDefinition.Configurable == true
                             select new
                             {
                                 name = behaviourDefinition.Name,
                                 unstackable = behaviourDefinition.Unstackable,
                                 configurations = from c in (
                                                        from configuration in BehavioursConfigurations
                                                        let activeInstance = activeBehaviours.FirstOrDefault(b => b.id == configuration.Id)
                                                        where configuration.BehaviourName == behaviourDefinition.Name
                                                        orderby configuration.ConfigurationName.ToLower(CultureInfo.InvariantCulture)
                                                        select new
                                                        {
                                                            configuration = configuration,
                                                            activeInstance = activeInstance
                                                        })
                                                  select new
                                                  {

                                                      // Inactive configurations get order 0 and an empty
                                                      // detail.
                                                      id = c.configuration.Id,
                                                      name = c.configuration.ConfigurationName,
                                                      active = c.activeInstance != null,
                                                      order = c.activeInstance!=null?c.activeInstance.order:0,
                                                      detail = c.activeInstance!=null?c.activeInstance.detail:"",
                                                  }
                             })
                             .Union(
                             new[]
                             { 
                                 new
                                 {
                                     // The ACTIONS entry declares the same property names and
                                     // types in the same order as the definition entries, so both
                                     // share one anonymous type and Union can join them. It is
                                     // appended even when no instance was flagged, then with an
                                     // empty list.
                                     name = "ACTIONS",
                                     unstackable = false,
                                     configurations = from activeBehaviour in activeBehaviours 
                                                      where activeBehaviour.generatedByAction == true
                                                      orderby activeBehaviour.name.ToLower(CultureInfo.InvariantCulture)
                                                      select new
                                                      {
                                                          id = activeBehaviour.id,
                                                          name = activeBehaviour.name,
                                                          active = true,
                                                          order = activeBehaviour.order,
                                                          detail = activeBehaviour != null ? activeBehaviour.detail : "",
                                                     }
                                 }
                             })
            });
        }

        /// <summary>
        /// Gets all behaviours actions which are part of the given context for the hunter identified as input parameter.
        /// </summary>
        /// <param name="hunterName">Hunter Name</param>
        /// <param name="context">The action context.</param>
        /// <returns></returns>
        public string GetJsonBehavioursActions(string hunterName, BehaviourActionContext context)
        {
            // The MyHunter context gives the named hunter's actions plus generic actions allowed
            // for MyHunter. The other three listed contexts give generic actions carrying that
            // flag, and any other value leaves behaviourAction null.
            IEnumerable<BehaviourAction> behaviourAction = null;
            switch (context)
            {
                case BehaviourActionContext.MyHunter:
                    behaviourAction = GetHunterBehavioursActions(GameBehaviourService.FindMyHunter(hunterName));
                    break;
                case BehaviourActionContext.TargetHunter:
                case BehaviourActionContext.Team:
                case BehaviourActionContext.Generic:
                    behaviourAction = GetGenericBehavioursActions(context);
                    break;
                default:
                    break;
            }
            
            // Each action's owner is looked up by exact runtime type to supply its icon, which is
            // null when no definition matches.
            return JsonConvert.SerializeObject(
                           from action in (from action in behaviourAction
                                           select new
                                           {
                                               action = action,
                                               behaviourDefinition = GetBehaviourDefinition(action.Owner.GetType())
                                           })
                           select new 
                           {
                               name = action.action.Name,
                               instanceId = action.action.Owner.InstanceId,
                               icon = action.behaviourDefinition!=null?action.behaviourDefinition.Icon : null, 
                               parameters = from prop in action.action.GetType().GetProperties(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                                             where Attribute.IsDefined(prop, typeof(BehaviourParameterAttribute))
                                             let param = (BehaviourParameterAttribute)prop.GetCustomAttributes(typeof(BehaviourParameterAttribute), false).First()
                                             select new
                                             {
                                                 // Parameters are the action's instance properties,
                                                 // public or not, that carry
                                                 // BehaviourParameterAttribute; the first such
                                                 // attribute supplies label, hint and limits. An enum
                                                 // property is reported as type "Enum" with
                                                 // name/value options, so Low = 0, High = 1 gives
                                                 // Low/0 and High/1. Cast<int> requires an int-based
                                                 // enum.
                                                 key = prop.Name, 
                                                 name = param.Label, 
                                                 description = param.Description,
                                                 type = prop.PropertyType.IsEnum? "Enum" : prop.PropertyType.Name,
                                                 options = prop.PropertyType.IsEnum? from t in Enum.GetValues(prop.PropertyType).Cast<int>()
                                                                                     select new KeyValuePair<string, int>(Enum.GetName(prop.PropertyType, t), t) : null, 
                                                 defaultValue = param.DefaultValue, 
                                                 required = param.Required,
                                                 hint = param.Hint,
                                                 maxArgLenght = param.MaxLenght, 
                                                 minValue = param.MinValue, 
                                                 maxValue = param.MaxValue,
                                                 extra = param.Extra
                                             }
                           });
        }

        #endregion
    }
}
