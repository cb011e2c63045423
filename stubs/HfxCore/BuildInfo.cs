// Replacement for the maker's HfxCore BuildInfo: the build's version, configuration and changelist, read from buildinfo.json in the streaming assets.
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace HfxCore
{
    /// <summary>
    /// Describes the running build. The values come from "buildinfo.json" in
    /// Application.streamingAssetsPath, e.g. { "version": "1.0", "buildConfig": "Development",
    /// "changelistNumber": 0 }. Instance is null when the file is not there.
    /// </summary>
    public class BuildInfo
    {
        const string k_FileName = "buildinfo.json";

        static BuildInfo s_Instance;
        static bool s_Loaded;

        /// <summary>The application version, e.g. "1.4".</summary>
        public string version;
        /// <summary>The build configuration, e.g. "Debug" or "Submission".</summary>
        public string buildConfig;
        /// <summary>The source changelist the build was made from.</summary>
        public int changelistNumber;

        /// <summary>The running build's information, read on first use.</summary>
        public static BuildInfo Instance
        {
            get
            {
                if (!s_Loaded)
                {
                    s_Loaded = true;
                    string path = Path.Combine(Application.streamingAssetsPath, k_FileName);
                    if (File.Exists(path))
                    {
                        var options = new JsonSerializerOptions { IncludeFields = true };
                        s_Instance = JsonSerializer.Deserialize<BuildInfo>(File.ReadAllText(path), options);
                    }
                }
                return s_Instance;
            }
        }
    }
}
