/*
 * Maps each Folders value to a named subfolder of the application's base directory. The static
 * constructor creates every one of these folders on disk the first time the class is used.
 */
using System;
using System.IO;

internal static class AppFolders
{
	private static string s_BaseDir;

	static AppFolders()
    {
        s_BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        // The loop walks the enum, so GetFolderPath must return a path for every member. A null
        // path would make CreateDirectory throw inside the static constructor.
        foreach (Folders folder in Enum.GetValues(typeof(Folders)))
        {
            Directory.CreateDirectory(AppFolders.GetFolderPath(folder));
        }
    }

	public static string GetFolderPath(Folders folder)
    {
        switch (folder)
        {
			case Folders.Data:
                return Path.Combine(s_BaseDir, "StaticData");
            case Folders.Log:
                return Path.Combine(s_BaseDir, "Log");
            case Folders.Behaviours:
                return Path.Combine(s_BaseDir, "Behaviours");
            case Folders.Chat:
                return Path.Combine(s_BaseDir, "Chat");
            case Folders.Players:
                return Path.Combine(s_BaseDir, "Account");
            case Folders.ScreenShots:
                return Path.Combine(s_BaseDir, "ScreenShots");
        }

		// Reached only for values outside the enum, such as (Folders)6.
		return null;
    }

	internal enum Folders : int
    {
        Data = 0,
        Log = 1,
        Behaviours = 2,
        Chat = 3,
        Players = 4,
        ScreenShots = 5,
    }
}
