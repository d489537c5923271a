// Stand-in for UnityEngine.Application: the project folders, named by the host through PlayerLoop.Init.
namespace UnityEngine
{
    public static partial class Application
    {
        /// <summary>The project's Assets folder.</summary>
        public static string dataPath { get; internal set; }

        public static string streamingAssetsPath => dataPath + "/StreamingAssets";
    }
}
