/*
 * The console entry point: it boots the scenes and takes one engine step, then reads commands line
 * by line, and Command turns each into engine input followed by stepping or running the engine.
 * The loop stops on quit, at end of input or when the game requests quitting, and player prefs are
 * saved before returning 0.
 */
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Start
{
    /// <summary>
    /// Does Unity's part: registers the scene builders, loads the first scene and runs the engine loop,
    /// handing the input lines it reads to the engine.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            Scenes.Boot();
            Engine.Step();

            string line;
            while (!Application.quitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped, so words[0] always exists
                // when Command runs. The echo marks where each command's output begins.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                Console.WriteLine("> " + line);
                if (!Command(line.Split(' ', StringSplitOptions.RemoveEmptyEntries))) break;
            }
            PlayerPrefs.Save();
            return 0;
        }

        private static float Seconds(string[] words, int index, float fallback)
        {
            // Parsed with the invariant culture, so "0.5" means half a second under any system
            // locale; a missing word gives the fallback.
            return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : fallback;
        }

        private static Vector2 Side(string side)
        {
            // Only "left" picks the left quarter of the screen; any other word, "right" included,
            // picks three quarters across, both at half height. On a 1280 by 720 screen that is
            // (320, 360) or (960, 360).
            return new Vector2(side == "left" ? Screen.width * 0.25f : Screen.width * 0.75f, Screen.height * 0.5f);
        }

        /// <summary>Runs one input line; false ends the program.</summary>
        public static bool Command(string[] words)
        {
            switch (words[0])
            {
                case "tap":
                    Engine.Touch(0, Side(words[1]), true);
                    // The touch stays down for the given seconds, 0.1 by default, then lifts at
                    // the same point.
                    Engine.Run(Seconds(words, 2, 0.1f));
                    Engine.Touch(0, Side(words[1]), false);
                    Engine.Step();
                    break;
                case "hold":
                    Engine.Touch(0, Side(words[1]), true);
                    Engine.Step();
                    break;
                case "release":
                    Engine.Touch(0, Vector2.zero, false);
                    Engine.Step();
                    break;
                case "click":
                    // The rest of the line is joined back with single spaces, so objects whose
                    // names contain spaces can be clicked.
                    string name = string.Join(" ", words.Skip(1));
                    GameObject target = GameObject.Find(name);
                    if (target == null) Console.WriteLine("no active object named " + name);
                    else { Engine.Click(target); Engine.Step(); }
                    break;
                case "key":
                    // Parsed ignoring case, so "space" matches KeyCode.Space, and the press and
                    // the release each get a step of their own.
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), words[1], true);
                    Engine.Key(key, true);
                    Engine.Step();
                    Engine.Key(key, false);
                    Engine.Step();
                    break;
                case "wait":
                    Engine.Run(Seconds(words, 1, 1f));
                    break;
                case "look":
                    Look.Print();
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("unknown command: " + words[0]);
                    break;
            }
            return true;
        }
    }
}
