// A scene's music: the scene's global music player with its looping AudioSource, whose output is the settings' mixer's
// music group, and the scene's music player with its music set (a blank placeholder clip) that it hands over on Start.
using UnityEngine;
using VeldeTra.ProjectHolo.Music;

namespace ProjectHolo.Assets
{
    public static class SceneMusic
    {
        public static void Place(string clipName)
        {
            GameObject go = Editor.Object("Music");
            go.AddComponent<AudioSource>().outputAudioMixerGroup = GameInstance.GetMusicGroup();
            go.AddComponent<EHGlobalMusicPlayer>();
            go.AddComponent<EHMusicPlayer>().Set("MusicSet", new[] { new AudioClip { name = clipName } });
        }
    }
}
