using System;
using System.Collections.Generic;
using TelsaFen.MeldaVel.Client.Models;
using UniRx;
using UnityEngine;

namespace TelsaFen.MeldaVel.Client.Util
{
    /// <summary>
    /// Persistent player: one source for the looping background clip, one for single clips, and
    /// sound prefabs from Resources/Sounds kept after their first load.
    /// </summary>
    public class AudioPlayer : MonoBehaviour
    {
        private static AudioPlayer instance;

        private AudioSource loopSource;
        private AudioSource clipSource;
        private readonly Dictionary<string, GameObject> preloaded = new Dictionary<string, GameObject>();

        public static AudioPlayer Instance
        {
            get
            {
                if (null == instance)
                {
                    var holder = new GameObject("__mf_audio_player");
                    DontDestroyOnLoad(holder);
                    instance = holder.AddComponent<AudioPlayer>();
                    instance.loopSource = holder.AddComponent<AudioSource>();
                    instance.clipSource = holder.AddComponent<AudioSource>();
                }
                return instance;
            }
        }

        /// <summary>
        /// The clip of the background loop.
        /// </summary>
        public AudioClip CurrentClip { get { return loopSource.clip; } }

        public void Play(AudioClip clip, bool loop = false)
        {
            clipSource.clip = clip;
            clipSource.loop = loop;
            clipSource.Play();
        }

        /// <summary>
        /// Replaces the background loop; with keepIfPlaying the same clip already playing goes on
        /// without a restart.
        /// </summary>
        public void PlayLoop(AudioClip clip, bool keepIfPlaying = false)
        {
            if (keepIfPlaying && loopSource.clip == clip && loopSource.isPlaying)
                return;
            loopSource.clip = clip;
            loopSource.loop = true;
            loopSource.Play();
        }

        /// <summary>
        /// Spawns the sound prefab Sounds/{name} (its source plays on awake) and removes it after
        /// three seconds, the same as the scenes' own clip prefabs.
        /// </summary>
        public void PlayPreloaded(string name)
        {
            GameObject prefab;
            if (preloaded.TryGetValue(name, out prefab))
            {
                Spawn(prefab);
                return;
            }

            Sounds.PreloadSoundPrefab(name).Subscribe(loaded =>
            {
                preloaded[name] = loaded;
                Spawn(loaded);
            });
        }

        private static void Spawn(GameObject prefab)
        {
            if (null != prefab)
                Destroy(Instantiate(prefab), 3f);
        }
    }
}
