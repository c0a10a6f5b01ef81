// Stand-in for the engine's player: the host that builds the scenes and prefabs in code, runs the frames and delivers typed input.
using System;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The start: builds scene 0 and runs frames while it reads commands from standard input, one
    /// a line; end of input quits like `quit`.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            Scenes.Boot(PlayerPrefs.DefaultFile);
            string line;
            while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
                Commands.Run(line, Console.Out);
            Engine.Shutdown();
        }
    }
}
