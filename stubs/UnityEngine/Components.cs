// Stand-in for the Unity engine: camera, 2D ray hits, renderers, text, animator, audio and the
// editor attributes. Nothing is drawn or played; each keeps the state the scripts set, to be read back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Its screen is measured in world units, with the camera's position at its origin.</summary>
    public class Camera : Component
    {
        /// <summary>
        /// Picks the first camera on any active object, in creation order, with no tag check,
        /// unlike Unity, which returns the first enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.all.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);

        public Vector3 ScreenToWorldPoint(Vector3 position) => transform.position + position;

        public Ray ScreenPointToRay(Vector3 position) => new Ray(ScreenToWorldPoint(position), Vector3.forward);
    }

    public struct Ray
    {
        public Vector3 origin, direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction;
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>Hits the active circle collider that the ray's point falls in.</summary>
        public static RaycastHit2D GetRayIntersection(Ray ray) => new RaycastHit2D
        {
            collider = GameObject.all.Where(g => g.activeInHierarchy).Select(g => g.GetComponent<CircleCollider2D>())
                .FirstOrDefault(c => c != null && Vector2.Distance(c.transform.position, ray.origin) <= c.radius)
        };
    }

    public class Collider2D : Component { }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public class Material : Object
    {
        public Color color = Color.white;
        public Vector2 mainTextureScale;
    }

    public class Renderer : Component
    {
        public bool enabled = true;
        public string sortingLayerName;
        /// <summary>
        /// Every read returns this one shared array, whereas Unity's materials getter returns a new
        /// array of copies belonging to that renderer.
        /// </summary>
        public Material[] materials = { new Material() };
    }

    public class SpriteRenderer : Renderer { }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];
        public float startWidth, endWidth;
        public bool useWorldSpace = true;

        public int positionCount
        {
            get => points.Length;
            set => Array.Resize(ref points, value);
        }

        public void SetPosition(int index, Vector3 position) => points[index] = position;
        public Vector3 GetPosition(int index) => points[index];
    }

    public class TextMesh : Component
    {
        public string text;
        public Color color = Color.white;
    }

    public class Animator : Component
    {
        Dictionary<string, float> floats = new Dictionary<string, float>();
        public float speed = 1;

        /// <summary>The state last played.</summary>
        public string playing { get; private set; }

        public void SetFloat(string name, float value) => floats[name] = value;
        public float GetFloat(string name) => floats.TryGetValue(name, out var value) ? value : 0;
        public void Play(string stateName) => playing = stateName;
    }

    public class AudioClip : Object { }

    public class AudioSource : Component
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public void Play() { }
    }

    public class SerializeField : Attribute { }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
    }
}
