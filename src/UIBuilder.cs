/*
 * Builds a screen-overlay UI in code on Awake: first a scaled Canvas, then a full-screen panel
 * holding two stacked Images. The canvas sits in a static field that CreatePanel parents to, so it
 * must be created first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace chat
{
public class UIBuilder : MonoBehaviour
{
    private static Canvas canvas;
    
    private const int UILayerIndex = 5;

    void Awake()
    {
        CreateCanvas();
        CreatePanel();
    }
    
    void CreateCanvas()
    {
        // Create the canvas object and add components
        canvas = CreateUIElement<Canvas>();
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        var scaler = canvas.gameObject.AddComponent<CanvasScaler>();
        scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
        // A match value of 1 makes scaling follow screen height only, so a 1280-pixel-tall screen
        // scales the UI by 0.5.
        scaler.matchWidthOrHeight = 1;
        scaler.referenceResolution = new Vector2 (1440, 2560);

        canvas.gameObject.AddComponent<GraphicRaycaster>();

        canvas.gameObject.layer = UILayerIndex;
    }
    
    /// <summary>
    /// Creates a new GameObject named after T, adds a T component, and returns that component; for
    /// RectTransform, the object gets a RectTransform instead of a plain Transform.
    /// </summary>
    public static T CreateUIElement<T>() // generic method (type parameter after method name)
    {
        string name = typeof(T).Name;
        return new GameObject(name, new[] { typeof(T) }).GetComponent<T>();
    }
    
    void CreatePanel()
    {
        var panelRectTransform = CreateUIElement<RectTransform>();
        panelRectTransform.anchorMin = new Vector2(0,0);
        panelRectTransform.anchorMax = new Vector2(1,1);
        panelRectTransform.offsetMin = new Vector2(0,0);
        panelRectTransform.offsetMax = new Vector2(0,0);

        // UI element that comes on top
        var img = CreateUIElement<Image>();
        var layout = img.gameObject.AddComponent<LayoutElement>();
        layout.preferredHeight = 250;

        // UI element bellow the top element
        var img2 = CreateUIElement<Image>();
        

        panelRectTransform.gameObject.AddComponent<VerticalLayoutGroup>();

        img.gameObject.transform.SetParent(panelRectTransform, false);
        img2.gameObject.transform.SetParent(panelRectTransform, false);
        // Passing false keeps the zero offsets relative to the canvas, so the panel fills it.
        panelRectTransform.gameObject.transform.SetParent(canvas.transform, false);
    }
}
}
