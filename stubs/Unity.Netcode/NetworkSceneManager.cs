// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkSceneManager, scene loads started by the host for all peers.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkSceneManager
    {
        internal NetworkSceneManager()
        {
        }

        // Scene name, load mode, clients that completed, clients that timed out.
        public event Action<string, LoadSceneMode, List<ulong>, List<ulong>> OnLoadEventCompleted;

        public event Action<ulong> OnSynchronizeComplete;

        public SceneEventProgressStatus LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            return SceneEventProgressStatus.Started;
        }
    }

    public enum SceneEventProgressStatus
    {
        None,
        Started
    }
}
