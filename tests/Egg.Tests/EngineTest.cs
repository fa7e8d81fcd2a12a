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

        protected EngineTest()
        {
            Directory.CreateDirectory(dataPath);
            Restart(dataPath);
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
            Engine.Reset();
            try { Directory.Delete(dataPath, true); } catch (IOException) { }
        }
    }
}
