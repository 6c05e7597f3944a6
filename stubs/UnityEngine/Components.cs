// Stand-in for the Unity engine, written from how the game's scripts call it: colliders and the
// overlap test, sound sources that record what plays (there is no sound device), fonts and the
// attributes the scripts carry.
using System;
using System.Linq;

namespace UnityEngine
{
    public class Collider2D : Component { }

    public struct LayerMask
    {
        private int value;

        public static implicit operator int(LayerMask mask) => mask.value;

        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Physics2D
    {
        /// <summary>
        /// One live collider on an active object whose position lies inside the box and whose layer
        /// is in the mask, else null. The scripts pass no angle but 0.
        /// </summary>
        public static Collider2D OverlapBox(Vector2 point, Vector2 size, float angle, int layerMask = ~0) =>
            Object.FindObjectsOfType<Collider2D>().FirstOrDefault(c => (layerMask & 1 << c.gameObject.layer) != 0
                && Math.Abs(c.transform.position.x - point.x) <= size.x / 2 && Math.Abs(c.transform.position.y - point.y) <= size.y / 2);
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public int timesPlayed { get; private set; }

        public void Play()
        {
            isPlaying = true;
            timesPlayed++;
        }

        public void Stop() => isPlaying = false;
    }

    public enum FilterMode { Point, Bilinear }

    public class Texture : Object
    {
        public FilterMode filterMode = FilterMode.Bilinear;
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class Font : Object
    {
        public Material material;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
