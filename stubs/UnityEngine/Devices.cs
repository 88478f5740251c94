// Stand-in for Unity's device components: AudioSource/AudioClip, renderers, Material, Shader, TextMesh, ParticleSystem, CircleCollider2D, Camera.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public AudioClip(string name, float length) { this.name = name; this.length = length; }
        public float length { get; }
    }

    // Plays (silently, printing each Play and Stop with the clip's name) until the clip's length has passed, unless looping.
    public class AudioSource : Behaviour
    {
        bool playing;
        double started;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool isPlaying { get { return playing && clip != null && (loop || Engine.time - started < clip.length); } }
        public void Play() { Engine.Print("AudioSource.Play" + ClipName()); playing = true; started = Engine.time; }
        public void Stop() { Engine.Print("AudioSource.Stop" + ClipName()); playing = false; }
        string ClipName() { return clip != null ? " " + clip.name : ""; }
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Component
    {
        Material mat;
        // The renderer's own material instance.
        public Material material { get { return mat ??= new Material(null); } set { mat = value; } }
    }

    public class Material : Object
    {
        public Material(Shader shader) { this.shader = shader; }
        public Color color { get; set; } = Color.white;
        public Shader shader { get; set; }
    }

    public class Shader : Object { }

    public class TextMesh : Component
    {
        public Color color { get; set; } = Color.white;
    }

    // Alive for `duration` seconds after Play.
    public class ParticleSystem : Component
    {
        public float duration = 1f;
        double played = double.NaN;
        public void Play() { played = Engine.time; }
        public bool IsAlive() { return Engine.time - played < duration; }
    }

    public class CircleCollider2D : Component
    {
        public float radius { get; set; } = 0.5f;
    }

    public class Camera : Behaviour
    {
        // Pixels to world with the camera's world scale (the UI root's 2/1136).
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float s = transform.lossyScale.x;
            return transform.position + new Vector3((position.x - Screen.width / 2f) * s, (position.y - Screen.height / 2f) * s, position.z);
        }
    }
}
