using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using Autofac;
using RalvoRo.LabFramework;
using RalvoRo.LabFramework.Device;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VLabGeneralAbility.Tests
{
    /// <summary>The host's part: names the repo's Assets folder once, steps frames and reads the log.</summary>
    static class Lab
    {
        public static readonly string Root = FindRoot();

        [ModuleInitializer]
        internal static void Start() => PlayerLoop.Init(Path.Combine(Root, "Assets"));

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "ProjectSettings", "TagManager.txt"))) dir = dir.Parent;
            return dir.FullName;
        }

        /// <summary>The lab's own settings store, from the program's container.</summary>
        public static IGlobalSetting Settings => DependencyInjection.Container.Resolve<IGlobalSetting>();

        /// <summary>Runs act as the host of a build that ships no assets: an empty Assets folder beside the project's settings.</summary>
        public static void InAnEmptyBuild(Action act)
        {
            string project = Directory.CreateTempSubdirectory("build").FullName;
            Directory.CreateDirectory(Path.Combine(project, "Assets"));
            Directory.CreateDirectory(Path.Combine(project, "ProjectSettings"));
            File.Copy(Path.Combine(Root, "ProjectSettings", "TagManager.txt"), Path.Combine(project, "ProjectSettings", "TagManager.txt"));
            PlayerLoop.Init(Path.Combine(project, "Assets"));
            try
            {
                act();
            }
            finally
            {
                PlayerLoop.Init(Path.Combine(Root, "Assets"));
                Directory.Delete(project, true);
            }
        }

        /// <summary>Runs act as the lab on PSVR, then sets it back to PC.</summary>
        public static void OnPsvr(Action act)
        {
            IVLabCommon common = DependencyInjection.Container.Resolve<IVLabCommon>();
            common.ApplicationType = ApplicationType.PSVR;
            try
            {
                act();
            }
            finally
            {
                common.ApplicationType = ApplicationType.PC;
            }
        }

        /// <summary>The scene's main camera "eye", placed and turned.</summary>
        public static Camera MainCamera(Vector3 position = default, Vector3 euler = default)
        {
            var eye = new GameObject("eye", typeof(Camera)) { tag = "MainCamera" };
            eye.transform.position = position;
            eye.transform.eulerAngles = euler;
            return eye.GetComponent<Camera>();
        }

        public static void Step(int frames = 1, float deltaTime = 0.02f)
        {
            for (int i = 0; i < frames; i++) PlayerLoop.Step(deltaTime);
        }

        /// <summary>Unity's approximate vector equality.</summary>
        public static void Near(Vector3 expected, Vector3 actual) => Assert.True(expected == actual, $"expected {expected}, got {actual}");
    }

    /// <summary>Collects what Debug logs while it is open.</summary>
    sealed class LogCapture : IDisposable
    {
        public readonly List<(LogType type, string text)> Entries = new List<(LogType, string)>();

        public LogCapture() { Application.logMessageReceived += OnLog; }

        void OnLog(string condition, string stackTrace, LogType type) => Entries.Add((type, condition));

        public bool Has(LogType type, string text) => Entries.Exists(e => e.type == type && e.text.Contains(text));

        public void Dispose() { Application.logMessageReceived -= OnLog; }
    }
}
