using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>A fresh engine stand-in and game state for each test: no objects, no scenes, an
    /// empty data folder, and the game's statics back at their start values.</summary>
    public abstract class World : IDisposable
    {
        protected readonly string DataDir = Path.Combine(Path.GetTempPath(), "racetests", Guid.NewGuid().ToString("N"));

        static readonly Type[] stateful = { typeof(ApplicationData), typeof(PunyPlane) };
        static readonly Dictionary<FieldInfo, object> start_values = stateful
            .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            .Where(f => !f.IsLiteral && !f.IsInitOnly)
            .ToDictionary(f => f, f => f.GetValue(null));

        protected World() { Restart(); }

        /// <summary>A new start of the game: the world is empty and PlayerPrefs are read back from
        /// the data folder.</summary>
        protected void Restart()
        {
            Host.Reset();
            Host.SetDataPath(DataDir);
            foreach (KeyValuePair<FieldInfo, object> field in start_values)
                field.Key.SetValue(null, field.Value is IList list ? Activator.CreateInstance(list.GetType()) : field.Value);
        }

        /// <summary>What a player types past the splash: its first second, then a key into the main menu.</summary>
        internal static readonly string[] PastSplash = { "frames 50", "key space", "frames 1" };

        /// <summary>The example's start as a player goes on from it.</summary>
        protected static void StartGame()
        {
            Example.Shell.Start();
            foreach (string line in PastSplash) Assert.Equal(string.Empty, Example.Shell.Run(line));
        }

        public virtual void Dispose()
        {
            Host.Reset();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
