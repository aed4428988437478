// Stand-in for FMOD for Unity, the sound device, which no registry serves: each sound or music
// change prints as one console line.
using System;
using UnityEngine;

namespace FMODUnity
{
    public static class RuntimeManager
    {
        public static void PlayOneShot(string path, Vector3 position) => Console.WriteLine("Sound: " + path);
    }

    public class StudioEventEmitter : MonoBehaviour
    {
        public bool playOnStart;

        void Start()
        {
            if (playOnStart) { Play(); }
        }

        public void Play() => Console.WriteLine("Music on: " + name);

        public void Stop() => Console.WriteLine("Music off: " + name);
    }
}
