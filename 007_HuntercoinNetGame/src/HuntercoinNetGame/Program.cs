/*
 * Starts the game while allowing only one full copy. It sets the working directory to the
 * executable's folder and builds a mutex name from the assembly's GUID. When another copy holds
 * that mutex and a valid URI argument is given, it forwards the URI through SingleInstanceChannel
 * and exits. Otherwise StartProgram runs MainGame, and the mutex is released on the way out.
 */
namespace HuntercoinNetGame
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Threading;
    using System.Windows.Forms;

    internal static class Program
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Makes relative paths resolve next to the executable, whatever folder launched it.
            Environment.CurrentDirectory = new FileInfo(Assembly.GetExecutingAssembly().Location).Directory.FullName;
            // The assembly must carry a GuidAttribute; GetValue(0) throws when the array is empty.
            string guidstring = ((GuidAttribute) Assembly.GetExecutingAssembly().GetCustomAttributes(typeof(GuidAttribute), false).GetValue(0)).Value.ToString();
            string name = string.Format(StringTable.xd(-1916507326), guidstring);
            using (Mutex mutex = new Mutex(false, name))
            {
                try
                {
                    // A second launch with no argument, or with an argument that is not a valid
                    // URI, still starts a full program.
                    // Under Mono a named mutex is local to its process, so there a launch with an
                    // argument always offers it to a first copy, and starts one when none listens.
                    if ((!mutex.WaitOne(0, false) || Type.GetType("Mono.Runtime") != null) && (args.Length > 0))
                    {
                        Uri uri = null;
                        try
                        {
                            // The catch also covers a failed Send, so a URI that cannot be
                            // delivered still starts a full program.
                            uri = new Uri(args[0]);
                            SingleInstanceChannel<string>.Send(SingleInstanceChannel<string>.MessageKind.OpenUri, uri.ToString());
                            Environment.Exit(0);
                            return;
                        }
                        catch (Exception)
                        {
                            Console.WriteLine(StringTable.xd(-1916507281), args[0]);
                            StartProgram();
                            return;
                        }
                    }
                    StartProgram();
                }
                finally
                {
                    try
                    {
                        // ReleaseMutex throws when this thread never acquired the mutex, as after
                        // WaitOne returned false; that case is swallowed.
                        mutex.ReleaseMutex();
                    }
                    catch (Exception)
                    {
                    }
                }
            }
        }

        private static void StartProgram()
        {
            using (MainGame main = new MainGame())
            {
                try
                {
                    main.SetCursor(Cursors.WaitCursor);
                    main.Run();
                }
                catch (Exception exception)
                {
                    // Fatal errors are logged with the product version and message only when a
                    // logger exists; otherwise they are swallowed.
                    if (MainGame.Log != null)
                    {
                        string description = string.Format(StringTable.xd(-1916507273), Application.ProductVersion, exception.Message);
                        MainGame.Log.Fatal(description, exception);
                    }
                }
                finally
                {
                    // The default cursor is restored whether Run returns or throws.
                    main.SetCursor(Cursors.Default);
                }
            }
        }
    }
}
