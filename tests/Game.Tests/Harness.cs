using System;
using System.IO;
using System.Linq;
using Cards;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    /// <summary>Starts the host's game on a fresh engine with empty prefs and types commands into it; deletes the prefs file at the end.</summary>
    public abstract class Harness : IDisposable
    {
        protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), $"game-tests-{Guid.NewGuid():N}.json");

        protected Harness() => Scenes.Boot(PrefsFile);

        public void Dispose() => File.Delete(PrefsFile);

        /// <summary>Runs host commands and returns what they printed.</summary>
        protected static string Run(params string[] commands)
        {
            var output = new StringWriter();
            foreach (var command in commands) Commands.Run(command, output);
            return output.ToString();
        }

        protected static GameObject Find(string name) => Commands.Find(name);

        protected static T Get<T>(string name) => Find(name).GetComponent<T>();

        /// <summary>The symbols in the speech bubble of that window, in order.</summary>
        protected static string[] Bubble(string window) =>
            Find(window + "/Box/Symbols").GetComponentsInChildren<SymbolView>().Select(s => s.Id).ToArray();

        /// <summary>Quits as the host does and starts again with the same prefs, as a second run with the same HOME.</summary>
        protected void Restart()
        {
            Engine.Shutdown();
            Scenes.Boot(PrefsFile);
        }
    }
}
