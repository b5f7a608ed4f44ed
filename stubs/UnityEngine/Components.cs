// Stand-in for Unity's built-in components: 2D physics bodies and colliders (no simulation: the
// caller states contacts through Engine), Animator, AudioSource and the renderers' state.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public bool isKinematic { get; set; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public Vector2 worldCenterOfMass { get { return transform.position; } }
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
    }

    public class BoxCollider2D : Collider2D { }

    public class PolygonCollider2D : Collider2D { }

    public struct ContactPoint2D
    {
        public Vector2 point;
    }

    public class Collision2D
    {
        public Collision2D(Collider2D other, Vector2 relativeVelocity, Vector2 point)
        {
            collider = other;
            this.relativeVelocity = relativeVelocity;
            contacts = new[] { new ContactPoint2D { point = point } };
        }

        public Collider2D collider { get; private set; }
        public GameObject gameObject { get { return collider.gameObject; } }
        public Vector2 relativeVelocity { get; private set; }
        public ContactPoint2D[] contacts { get; private set; }
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, (string method, float length)> clipEvents = new Dictionary<string, (string, float)>();

        [System.NonSerialized]
        public List<string> triggers = new List<string>();

        /// <summary>Stand-in only: the clip that a trigger plays sends this message to the object's
        /// scripts when it ends, as the clip's animation event would.</summary>
        public void SetClipEvent(string trigger, string method, float length) { clipEvents[trigger] = (method, length); }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (clipEvents.TryGetValue(name, out var clip))
            {
                Engine.Schedule(this, clip.length, -1f, () => { if (gameObject.activeInHierarchy) gameObject.SendMessage(clip.method); });
            }
        }
    }

    public class AudioSource : Behaviour
    {
        private bool playing;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        /// <summary>Clips are silent placeholders: a source plays until stopped or deactivated.</summary>
        public bool isPlaying { get { return playing && gameObject.activeInHierarchy; } }

        public void Play() { playing = true; }
        public void Stop() { playing = false; }
    }

    public class SpriteRenderer : Component
    {
        public Color color { get; set; } = Color.white;
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; }
        public Color startColor { get; set; } = Color.white;
    }
}
