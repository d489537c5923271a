// Stand-in for UnityEngine.Application: the project folders, named by the host through PlayerLoop.Init,
// and the platform, which is the machine's own unless the host says otherwise.
using System;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXPlayer,
        WindowsPlayer,
        WindowsEditor,
        LinuxPlayer,
    }

    public static partial class Application
    {
        /// <summary>The project's Assets folder.</summary>
        public static string dataPath { get; internal set; }

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";

        /// <summary>The host may set it to run as on another platform.</summary>
        public static RuntimePlatform platform { get; set; } =
            OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer;
    }
}
