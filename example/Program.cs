using System;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Example
{
    /// <summary>
    /// The start: loads the scene named on the command line ("main" by default), then plays the
    /// player's commands from standard input until it ends or the game quits.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            bool quit = false;
            Application.quitting += () => quit = true;
            Scenes.Register();
            SceneManager.LoadSceneAsync(args.Length > 0 ? args[0] : "main");
            Engine.Step();
            Engine.Step();
            Console.WriteLine(Player.Show());

            string line;
            while (!quit && (line = Console.ReadLine()) != null)
            {
                try
                {
                    Console.WriteLine(Player.Do(line));
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
            }
        }
    }
}
