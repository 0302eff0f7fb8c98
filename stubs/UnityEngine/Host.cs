// Stand-in for the Unity engine (the host): the devices, screen, clock and renderer that the host feeds,
// with only the members CalriZa's scripts call and what the host sets.
using System.Collections.Generic;
using StbImageSharp;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Alpha1, Alpha2, Alpha3, Alpha4, LeftShift, Mouse0, Mouse1
    }

    // The host holds key and button names (KeyCode names, and "Left", "Right", "Jump") in held.
    public static class Input
    {
        public static readonly HashSet<string> held = new HashSet<string>();
        private static readonly HashSet<string> heldLastFrame = new HashSet<string>();

        public static Vector3 mousePosition;

        public static bool GetKey(KeyCode key) => held.Contains(key.ToString());
        public static bool GetKeyDown(KeyCode key) => GetButtonDown(key.ToString());
        public static bool GetButton(string buttonName) => held.Contains(buttonName);
        public static bool GetButtonDown(string buttonName) => held.Contains(buttonName) && !heldLastFrame.Contains(buttonName);
        public static bool GetMouseButton(int button) => GetKey(KeyCode.Mouse0 + button);

        internal static void EndFrame()
        {
            heldLastFrame.Clear();
            heldLastFrame.UnionWith(held);
        }
    }

    public static class Screen
    {
        public static int width = 800, height = 400;
    }

    public static class Time
    {
        public static float deltaTime = 1 / 60f;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
    }

    // An orthographic camera: orthographicSize is half the height of its view in world units.
    public class Camera : Component
    {
        public float orthographicSize = 5;

        public static Camera main => FindObjectOfType<Camera>();

        private Vector2 HalfView => new Vector2(orthographicSize * Screen.width / Screen.height, orthographicSize);

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            var at = transform.position;
            return new Vector3(at.x + (2 * position.x / Screen.width - 1) * HalfView.x, at.y + (2 * position.y / Screen.height - 1) * HalfView.y, at.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var at = transform.position;
            return new Vector3(((position.x - at.x) / HalfView.x + 1) * Screen.width / 2, ((position.y - at.y) / HalfView.y + 1) * Screen.height / 2, position.z - at.z);
        }
    }

    // Keeps its pixels on the CPU side only: Color pixels (bottom row first) and the raw bytes of SetPixelData.
    public class Texture2D : Object
    {
        private Color[] pixels;
        private byte[] rawData;

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            pixels = new Color[width * height];
            rawData = new byte[width * height];
        }

        public int width { get; private set; }
        public int height { get; private set; }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors) => pixels = (Color[])colors.Clone();
        public void SetPixelData(byte[] data, int mipLevel) => rawData = (byte[])data.Clone();
        public byte[] GetRawTextureData() => rawData;

        public void Apply()
        {
        }

        public bool LoadImage(byte[] data)
        {
            var image = ImageResult.FromMemory(data, ColorComponents.RedGreenBlueAlpha);
            width = image.Width;
            height = image.Height;
            pixels = new Color[width * height];
            for (int i = 0; i < pixels.Length; i++)
            {
                // The image's rows run from the top, a texture's from the bottom.
                var at = ((height - 1 - i / width) * width + i % width) * 4;
                pixels[i] = new Color(image.Data[at] / 255f, image.Data[at + 1] / 255f, image.Data[at + 2] / 255f, image.Data[at + 3] / 255f);
            }
            return true;
        }
    }

    public class Sprite : Object
    {
    }

    // The area the renderer draws its sprite over, in world space.
    public class SpriteRenderer : Component
    {
        public Bounds bounds;
    }
}

namespace UnityEngine.UI
{
    public class Image : MonoBehaviour
    {
        public Sprite sprite;
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        public bool pointerOverUI;

        public static EventSystem current => FindObjectOfType<EventSystem>();

        public bool IsPointerOverGameObject() => pointerOverUI;
    }
}
