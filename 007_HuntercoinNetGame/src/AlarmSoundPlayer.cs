/*
 * Plays alarm sounds from game.Sounds, keyed by a fixed prefix plus the alarm's enum name.
 * PlayAlarm fires one-shot sounds filtered by the game's settings, and StartAlarm keeps one
 * stoppable instance in alarmInstance.
 */
using System;
using Mithril.Core;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

public sealed class AlarmSoundPlayer {
  /// <summary>
  /// Renaming a member changes the sound key that both play methods look up.
  /// </summary>
  public enum AlarmType : int {
    NewPlayer = 0,
    NewFriendlyPlayer = 1,
    PlayerKilled = 2,
    FriendlyPlayerKilled = 3,
    HunterKilled = 4,
    FriendlyHunterKilled = 5,
    Disaster = 6,
    Destruct = 7,
    EnemyApproaching = 8,
    DestinationReached = 9,
    ChatMessageReceived = 10,
    PendingDestruct = 11
  }

  private MainGame game;

  private SoundEffectInstance alarmInstance;

  public AlarmSoundPlayer(MainGame mainGame) {
    game = mainGame;
    // Nine names are requested up front and the results are discarded.
    game.GetSound(StringTable.xd(-1916530670));
    game.GetSound(StringTable.xd(-1916530631));
    game.GetSound(StringTable.xd(-1916530493));
    game.GetSound(StringTable.xd(-1916530459));
    game.GetSound(StringTable.xd(-1916530445));
    game.GetSound(StringTable.xd(-1916530535));
    game.GetSound(StringTable.xd(-1916530497));
    game.GetSound(StringTable.xd(-1916530849));
    game.GetSound(StringTable.xd(-1916530824));
  }

  public void PlayAlarm(AlarmType alarm) {
    try {
      bool enableSound = game.GameSettings.AlarmsSettings.EnableSound;
      // The master switch is checked first; EnableSound only gates the types that have a case
      // below.
      if (!game.GameSettings.SoundEnabled)
        return;
      // Types without a case, such as ChatMessageReceived or PendingDestruct, play whenever
      // SoundEnabled is true, even if EnableSound is false.
      switch (alarm) {
        case AlarmType.NewPlayer:
          if (!game.GameSettings.AlarmsSettings.NewPlayer || !enableSound)
            return;
          break;
        case AlarmType.PlayerKilled:
          if (!game.GameSettings.AlarmsSettings.KilledPlayer || !enableSound)
            return;
          break;
        case AlarmType.HunterKilled:
          if (!game.GameSettings.AlarmsSettings.KilledHunter || !enableSound)
            return;
          break;
        case AlarmType.Disaster:
          if (!game.GameSettings.AlarmsSettings.Disaster || !enableSound)
            return;
          break;
        case AlarmType.Destruct:
          if (!game.GameSettings.AlarmsSettings.Destruct || !enableSound)
            return;
          break;
        case AlarmType.EnemyApproaching:
          if (!game.GameSettings.AlarmsSettings.EnemyApproaching || !enableSound)
            return;
          break;
        case AlarmType.DestinationReached:
          if (!game.GameSettings.AlarmsSettings.DestinationReached || !enableSound)
            return;
          break;
      }
      // A missing key or a failed Play lands in the empty catch, so a failed alarm makes no sound
      // and raises nothing.
      game.Sounds[StringTable.xd(-1916530915) + alarm.ToString()].Play();
    } catch (Exception) { }
  }

  /// <summary>
  /// Any running instance is always stopped first; passing true for stopOnly only stops it without
  /// starting a new one.
  /// </summary>
  public void StartAlarm(AlarmType alarm, bool stopOnly) {
    try {
      if (!object.ReferenceEquals(alarmInstance, null))
        alarmInstance.Stop();
      if (stopOnly)
        return;
      // CreateInstance gives a handle that the next call can stop, unlike the one-shot Play in
      // PlayAlarm.
      alarmInstance = game.Sounds[StringTable.xd(-1916530915) + alarm.ToString()].CreateInstance();
      alarmInstance.Play();
    } catch (Exception) { }
  }
}
