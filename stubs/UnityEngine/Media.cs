// Stand-in for the engine's (Unity's) art, sound and effects: Sprite (size read from a PNG
// header), AudioClip, AudioSource (PlayClipAtPoint logs "play NAME"), Animator, ParticleSystem and
// the renderers. They keep their values; nothing is drawn or heard.
using System;
using System.IO;

namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; private set; }

        internal static Sprite FromPng(string file)
        {
            var header = new byte[24];
            using (var stream = File.OpenRead(file)) stream.ReadExactly(header, 0, header.Length);
            int width = header[16] << 24 | header[17] << 16 | header[18] << 8 | header[19];
            int height = header[20] << 24 | header[21] << 16 | header[22] << 8 | header[23];
            return new Sprite { name = Path.GetFileNameWithoutExtension(file), rect = new Rect(0, 0, width, height) };
        }
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public bool mute { get; set; }

        public AudioClip clip { get; set; }

        /// <summary>
        /// Only logs the clip's name, where Unity spawns a temporary audio source at the position
        /// to play the clip.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Debug.Log("play " + clip?.name);
    }

    public class Animator : Behaviour
    {
        string trigger;

        /// <summary>
        /// Only stores the name, where Unity's Animator fires a transition with it.
        /// </summary>
        public void SetTrigger(string name) => trigger = name;
    }

    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            public float duration;
        }

        public class TextureSheetAnimationModule
        {
            Sprite sprite;

            public void SetSprite(int index, Sprite sprite) => this.sprite = sprite;
        }

        public MainModule main;

        public TextureSheetAnimationModule textureSheetAnimation { get; } = new TextureSheetAnimationModule();
    }

    public class Renderer : Component
    {
        public int sortingOrder { get; set; }
    }

    public class ParticleSystemRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; }

        public Gradient colorGradient { get; set; }
    }
}
