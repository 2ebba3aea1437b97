// Stand-in for the Unity engine's SceneManager: scenes are builder callbacks registered by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    internal sealed class SceneData { }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> s_Pending = new List<AsyncOperation>();
        static readonly Dictionary<AsyncOperation, string> s_PendingNames = new Dictionary<AsyncOperation, string>();
        internal static SceneData s_Active = new SceneData();
        internal static SceneData s_Building;           // scene whose builder is running
        internal static readonly SceneData s_DontDestroy = new SceneData();

        internal static bool Has(string name) => name != null && s_Builders.ContainsKey(name);

        internal static void Register(string name, Action builder) => s_Builders[name] = builder;

        /// <summary>
        /// Only the by-name overload exists here; Unity also loads by build index and takes a
        /// LoadSceneMode whose additive mode keeps the current scene, which this stub never does.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName) => Queue(sceneName);

        static AsyncOperation Queue(string name)
        {
            if (!Has(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.");
                return null;
            }
            var op = new AsyncOperation();
            s_Pending.Add(op);
            s_PendingNames[op] = name;
            return op;
        }

        // end-of-frame phase: progress rises to 0.9 over ten frames, then activation when allowed
        internal static void Tick()
        {
            foreach (var op in s_Pending.ToArray())
            {
                if (!s_Pending.Contains(op)) continue;
                if (op.m_Progress >= 0.9f - 1e-4f)
                {
                    if (!op.allowSceneActivation) continue;
                    s_Pending.Remove(op);
                    string name = s_PendingNames[op];
                    s_PendingNames.Remove(op);
                    Activate(name);
                    op.m_Progress = 1f;
                    op.m_IsDone = true;
                }
                else op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.09f);
            }
        }

        // destroys the old scene (except DontDestroyOnLoad roots) and runs the builder
        internal static void Activate(string name)
        {
            Lifecycle.DestroyAllRoots(s_DontDestroy);
            var data = new SceneData();
            s_Active = data;
            s_Building = data;
            try { s_Builders[name](); }
            catch (Exception e) { Debug.LogException(e); }
            finally { s_Building = null; }
        }

        internal static void Reset()
        {
            s_Pending.Clear();
            s_PendingNames.Clear();
            s_Active = new SceneData();
            s_Building = null;
        }
    }
}
