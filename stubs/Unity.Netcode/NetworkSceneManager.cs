// Stand-in for Unity.Netcode (Netcode for GameObjects): NetworkSceneManager, scene loads started by the host for all peers.
// The host loads the scene and tells the clients to; each client reports when its load is done, and when every connected
// peer has, the host raises OnLoadEventCompleted. OnSynchronizeComplete is raised on the host when a client has connected.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Unity.Netcode
{
    public class NetworkSceneManager
    {
        private readonly NetworkManager Manager;

        private int LastEventId;

        private SceneEvent Loading;

        internal NetworkSceneManager(NetworkManager manager)
        {
            Manager = manager;
        }

        // Scene name, load mode, clients that completed, clients that timed out.
        public event Action<string, LoadSceneMode, List<ulong>, List<ulong>> OnLoadEventCompleted;

        public event Action<ulong> OnSynchronizeComplete;

        public SceneEventProgressStatus LoadScene(string sceneName, LoadSceneMode loadSceneMode)
        {
            if (!Manager.IsHost)
            {
                Debug.LogWarning("[Netcode] Only the host can load a network scene: " + sceneName);
                return SceneEventProgressStatus.None;
            }

            if (Loading != null)
            {
                Debug.LogWarning($"[Netcode] {Loading.SceneName} is still loading: {sceneName} is not loaded");
                return SceneEventProgressStatus.None;
            }

            AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, loadSceneMode);
            if (operation == null)
            {
                return SceneEventProgressStatus.None;
            }

            var sceneEvent = new SceneEvent
            {
                Id = ++LastEventId,
                SceneName = sceneName,
                Mode = loadSceneMode,
                Waiting = Manager.ConnectedClientIds()
            };
            Loading = sceneEvent;
            operation.completed += _ => ClientLoaded(sceneEvent.Id, NetworkManager.ServerClientId, true);
            Manager.SendSceneLoad(sceneEvent.Id, sceneName, loadSceneMode);
            return SceneEventProgressStatus.Started;
        }

        // Client: the host asked for a scene.
        internal void LoadRequested(int eventId, string sceneName, LoadSceneMode mode)
        {
            AsyncOperation operation = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync(sceneName, mode);
            if (operation == null)
            {
                Manager.SendSceneLoaded(eventId, false);
                return;
            }

            operation.completed += _ => Manager.SendSceneLoaded(eventId, true);
        }

        // Host: a peer (the host itself too) finished the load.
        internal void ClientLoaded(int eventId, ulong clientId, bool loaded)
        {
            if (Loading == null || Loading.Id != eventId || !Loading.Waiting.Remove(clientId))
            {
                return;
            }

            (loaded ? Loading.Completed : Loading.TimedOut).Add(clientId);
            CheckDone();
        }

        internal void ClientLeft(ulong clientId)
        {
            if (Loading != null && Loading.Waiting.Remove(clientId))
            {
                Loading.TimedOut.Add(clientId);
                CheckDone();
            }
        }

        internal void RaiseSynchronizeComplete(ulong clientId)
        {
            OnSynchronizeComplete?.Invoke(clientId);
        }

        internal void Clear()
        {
            Loading = null;
        }

        private void CheckDone()
        {
            if (Loading.Waiting.Count > 0)
            {
                return;
            }

            SceneEvent done = Loading;
            Loading = null;
            OnLoadEventCompleted?.Invoke(done.SceneName, done.Mode, done.Completed, done.TimedOut);
        }

        private sealed class SceneEvent
        {
            public int Id;
            public string SceneName;
            public LoadSceneMode Mode;
            public List<ulong> Waiting;
            public readonly List<ulong> Completed = new List<ulong>();
            public readonly List<ulong> TimedOut = new List<ulong>();
        }
    }

    public enum SceneEventProgressStatus
    {
        None,
        Started
    }
}
