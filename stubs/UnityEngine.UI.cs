// Stand-in for Unity's renderers, UI, event system, audio and Addressables: they hold what the game
// sets, Engine.Draw prints it, and sound is printed as a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class SpriteRenderer : Behaviour
    {
        public Color color = Color.white;
    }

    public class LineRenderer : Behaviour
    {
        private Vector3[] positions = new Vector3[0];

        public float startWidth;

        public float endWidth;

        public int positionCount
        {
            get => positions.Length;
            set => Array.Resize(ref positions, value);
        }

        public void SetPosition(int index, Vector3 position) => positions[index] = position;

        public Vector3 GetPosition(int index) => positions[index];
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public void PlayOneShot(AudioClip clip) => Console.WriteLine($"sound: {clip.name}");
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }

    /// <summary>Takes UI raycasts over its screen rect, in pixels.</summary>
    public class Image : Behaviour
    {
        public Rect rect;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public EventSystem() => current = this;

        public static EventSystem current { get; private set; }

        /// <summary>
        /// True whenever a live Image's rect holds the mouse, unlike Unity, which needs a raycaster
        /// and a raycast-target graphic.
        /// </summary>
        public bool IsPointerOverGameObject() => Hits(Input.mousePosition).Any();

        /// <summary>Topmost first: the Image made last.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults) =>
            raycastResults.AddRange(Hits(eventData.position).Select(image => new RaycastResult { gameObject = image.gameObject }));

        private static IEnumerable<UI.Image> Hits(Vector2 position) =>
            Engine.Live<UI.Image>().Where(image => image.rect.Contains(position)).Reverse();
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem) { }

        public Vector2 position;
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
    }
}

namespace UnityEngine.AddressableAssets
{
    /// <summary>Reads Addressables/KEY.json beside the program into a new T.</summary>
    public static class Addressables
    {
        private static readonly JsonSerializerOptions options = new() { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

        /// <summary>
        /// Read at once into a finished Task, unlike Addressables, which loads in the background
        /// and returns an AsyncOperationHandle.
        /// </summary>
        public static Task<T> LoadAssetAsync<T>(object key) =>
            Task.FromResult(JsonSerializer.Deserialize<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Addressables", $"{key}.json")), options));
    }
}
