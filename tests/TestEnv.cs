using System;
using System.IO;
using UnityEngine;
using Xunit;

// The stand-in engine is one static player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Template.Tests
{
    /// <summary>A fresh player for each test: an empty scene and an empty persistent data folder.</summary>
    public static class TestEnv
    {
        public static string Fresh()
        {
            PlayerLoop.Reset();
            Debug.logWriter = null;
            string path = Path.Combine(Path.GetTempPath(), "template-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(path);
            Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", path);
            return path;
        }
    }
}
