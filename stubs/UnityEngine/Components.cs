// Stand-in for the Unity engine's built-in components: the 2D physics body and circle collider that
// Engine.cs steps, the camera, the renderers with their materials, and the speaker, which prints a line
// for each sound it plays.
using System;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public bool isKinematic;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public void MovePosition(Vector2 position) => this.position = position;
    }

    public class Collider2D : Component
    {
        public float radius = 0.5f;
        public bool isTrigger;
    }

    public class Camera : Component
    {
        public float orthographicSize = 5;
    }

    public class Material : Object
    {
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class ParticleSystemRenderer : Renderer
    {
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public float pitch = 1;

        public void Play() => PlayOneShot(clip);

        public void PlayOneShot(AudioClip clip, float volumeScale = 1) => Console.WriteLine($"[sound] {gameObject.name}: {clip.name} pitch {pitch:F2} volume {volumeScale:F2}");
    }
}
