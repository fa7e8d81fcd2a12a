using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Egg.Tests
{
    /// <summary>Each test starts from a reset engine and a fresh save folder.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "egg-tests", Guid.NewGuid().ToString("N"));
        private readonly TextWriter console = Console.Out;
        private readonly StringWriter printed = new StringWriter();

        protected EngineTest()
        {
            Directory.CreateDirectory(dataPath);
            Restart(dataPath);
            Console.SetOut(printed);
        }

        /// <summary>The lines the game printed since the test began, as the program shows them.</summary>
        protected string[] Printed { get { return printed.ToString().Split(Environment.NewLine); } }

        /// <summary>The rest of the last printed line that starts with the text, else null.</summary>
        protected string LastPrinted(string start)
        {
            string line = Array.FindLast(Printed, l => l.StartsWith(start));
            return line?.Substring(start.Length);
        }

        /// <summary>A new launch of the program on the same device.</summary>
        internal static void Restart(string dataPath)
        {
            Engine.Reset();
            Engine.DataPath = dataPath;
            GameStatics.Reset();
        }

        public virtual void Dispose()
        {
            Console.SetOut(console);
            Engine.Reset();
            try { Directory.Delete(dataPath, true); } catch (IOException) { }
        }
    }
}
