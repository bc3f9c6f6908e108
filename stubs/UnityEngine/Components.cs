// Stand-in for the Unity engine (Camera, Light, Renderer, LineRenderer, Canvas): components that
// hold the settings the app writes; nothing is drawn. LineRenderer keeps its two positions.
namespace UnityEngine
{
    /// <summary>
    /// Holds only the settings the app writes; LineRenderer keeps exactly two positions, unlike
    /// Unity, where positionCount can change that number.
    /// </summary>
    public class Camera : Behaviour
    {
    }

    public enum LightType
    {
        Directional = 1,
        Point = 2
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
    }

    public class Renderer : Component
    {
    }

    public class LineRenderer : Renderer
    {
        private readonly Vector3[] positions = new Vector3[2];

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return positions[index];
        }
    }

    public enum RenderMode
    {
        ScreenSpaceOverlay = 0
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
    }
}
