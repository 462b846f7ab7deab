using System;
using System.Diagnostics;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.Serialization;

#region FileHelpers
/// <summary>
/// Helpers for file system control
/// </summary>
public static class FileHelpers
{
	public static void SaveToFile<T>(MainGame game, string path, T value)
	{
		try
		{
			using (FileStream fileStream = new FileStream(path, FileMode.Create))
			{
				// FileMode.Create truncates an existing file. Failures are logged and reported but
				// never rethrown, so callers cannot detect them.
				DataContractSerializer contractSerializer = new DataContractSerializer(typeof(T));
				contractSerializer.WriteObject(fileStream, value);

				game.LogDebug(string.Format(StringTable.GetString(-1916507044), path));
			}
		}
		catch (Exception ex)
		{
			game.LogMessageExceptionWithReport(StringTable.GetString(-1916507040), ex, true);
		}
	}

	public static T LoadFromFile<T>(MainGame game, string path) where T : class, SettingsBase
	{
		try
		{
			// Both a missing file and any read or deserialization error return null.
			if (File.Exists(path))
			{
				using (FileStream fileStream = new FileStream(path, FileMode.Open))
				{
					DataContractSerializer contractSerializer = new DataContractSerializer(typeof(T));
					game.LogDebug(string.Format(StringTable.GetString(-1916507132), path));
					return (T)contractSerializer.ReadObject(fileStream);
				}
			}
			else
			{
				return null;
			}			
		}
		catch (Exception ex)
		{
			game.LogMessageExceptionWithReport(StringTable.GetString(-1916507093), ex, true);
			return default(T);
		}
	}

	public static IsolatedStorageFile GetUserStore()
	{
		return IsolatedStorageFile.GetUserStoreForDomain();
	}

	/// <summary>
	/// Open current directory in Explorer
	/// </summary>
	public static void OpenCurrentDirectory()
	{
	    try
        {
            // Passing a directory path to Process.Start opens it in the shell. Errors are logged
            // only if the logger exists.
            Process.Start(Directory.GetCurrentDirectory());
        }
        catch (Exception e)
        {
            if(MainGame.Log != null)
                MainGame.Log.Error(StringTable.GetString(-1916506936), e);
        }
	}
}
#endregion
