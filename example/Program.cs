// The host's part: does what the Unity player does. Sets the product name and version, builds the scene
// (Scene.cs), starts it and runs the text screen on standard input and output until quit, the end of the input or
// Application.Quit(). Option --server URL plays online against the game server (offline mode off, credential login).
using System;
using UnityEngine;

namespace Template.Host
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            string serverUrl = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--server" && i + 1 < args.Length) serverUrl = args[++i];
                else
                {
                    Console.Error.WriteLine("usage: Host [--server URL]");
                    return 2;
                }
            }

            Application.productName = "Template Bullying";
            Application.version = "1.0.0";

            Scene.Build(serverUrl != null, serverUrl);
            TextScreen.Run(Console.In, Console.Out);
            return 0;
        }
    }
}
