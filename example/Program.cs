/*
 * Console entry point that chooses a data folder, hands it to Host, starts Shell and prints its
 * first screen, then passes each typed line to Shell.Run. The loop ends on "quit", at the end of
 * input, or once Host reports that the game quit. PlayerPrefs are saved before returning 0.
 */
using System;
using System.IO;
using UnityEngine;

namespace Example
{
    /// <summary>The start: `dotnet run --project example [-- --data DIR]`. Does Unity's part: builds
    /// the scenes, runs the frames and takes the player's typed commands.</summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "racegame");
            // Stopping at i + 1 < Length skips a trailing "--data" that has no value; if the flag
            // appears more than once, the last one wins.
            for (int i = 0; i + 1 < args.Length; i++)
                if (args[i] == "--data") data = args[i + 1];
            // A relative folder is made absolute against the current directory.
            Host.SetDataPath(Path.GetFullPath(data));
            Host.URLOpened += url => Console.WriteLine("open URL: " + url);
            Console.WriteLine("data folder: " + Application.persistentDataPath);
            Console.WriteLine(Shell.Help);
            Shell.Start();
            Console.WriteLine(Shell.Screen());
            string line;
            // QuitRequested is checked before reading, so a command that quits the game ends the
            // loop without waiting for another line.
            while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
            {
                if (line.Trim() == "quit") break;
                string output = Shell.Run(line);
                if (output != string.Empty) Console.WriteLine(output);
                Console.Out.Flush();
            }
            if (Host.QuitRequested) Console.WriteLine("the game quit");
            PlayerPrefs.Save();
            return 0;
        }
    }
}
