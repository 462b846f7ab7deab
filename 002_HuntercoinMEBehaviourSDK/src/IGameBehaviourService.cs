using System;
using System.Collections.Generic;
using HuntercoinME.Behaviour.SDK.Model;

namespace HuntercoinME.Behaviour.SDK
{
    /// <summary>
    /// What the game offers to the behaviours manager and to behaviours.
    /// </summary>
    public interface IGameBehaviourService
    {
        void LogDebug(string format, params object[] parameters);
        void LogError(string message, Exception exception, params object[] messageParams);

        bool HasPendingTransactions(string teamName);
        bool HasQueuedMove(string hunterName);
        void ClearQueuedMove(string hunterName);
        bool Destroy(string hunterName);
        void SendTeamUpdates(string teamName);

        bool MoveTo(string hunterName, Coordinate coordinate);
        bool MoveTo(string hunterName, Coordinate coordinate, bool insert);
        bool MoveTo(string hunterName, List<Coordinate> coordinates, bool insert = false);

        MyHunter FindMyHunter(string hunterName);
        /// <summary>
        /// Searches the enemy teams of the given state, or of the current one when it is null.
        /// </summary>
        Hunter FindHunter(GameState gameState, string hunterName);

        HunterBehaviour AssignBehaviour(string hunterName, BehaviourConfiguration behaviourConfiguration, bool saveConfigurationInFile = false);
        BehaviourConfiguration GetConfiguration(Guid id);
        bool RemoveAllAssignedBehaviours(string hunterName);
        int RemoveAssignedBehaviours(string hunterName, string behaviourName);
        bool RemoveAssignedBehaviour(string hunterName, Guid instanceId);

        Path ComputePath(Coordinate start, Coordinate end);
        Path ComputePath(List<Coordinate> coordinates);
        Path GetHunterPath(string hunterName);
        List<Coordinate> GetHunterQueuedPath(string hunterName);

        void ShowGUIMessage(GUIMessageType type, string message, params object[] parameters);
        void ShowDataGrid(DataGridConfiguration configuration);
        void ShowMapCellAt(Coordinate coordinate);
        void SendHunterChatMessage(string hunterName, string message);
    }

    /// <summary>
    /// Logging with the block, team, hunter and behaviour the message is about.
    /// </summary>
    public interface IExplicitLogger
    {
        void LogDebugExplicit(int blockHeight, string team, string hunter, string behaviour, string message, params object[] args);
        void LogErrorExplicit(int blockHeight = 0, string team = null, string hunter = null, string logSubject = null, Exception exceptionAsInnerDetails = null, string message = null, params object[] args);
    }

    /// <summary>
    /// Where an action can be run. The names that share a value stand for the same context.
    /// </summary>
    [Flags]
    public enum BehaviourActionContext
    {
        None = 0,
        MyHunter = 1,
        TargetHunter = 2,
        Team = 4,
        Generic = 8,
        CurrentHunter = MyHunter,
        MyHunters = MyHunter,
        ScopedToMyHunter = MyHunter,
        EnemyHunter = TargetHunter,
        CurrentGame = Generic,
        Players = Generic
    }

    /// <summary>
    /// Kind of a message shown to the player. Info, Notice and Bottom are Information.
    /// </summary>
    public enum GUIMessageType
    {
        Information,
        Success,
        Warning,
        Error,
        Info = Information,
        Notice = Information,
        Bottom = Information
    }
}
