/*
 * Displays one texture full screen. ShowPanel wraps the whole texture in a sprite pivoted at its
 * centre and then asks the UI manager to show this panel. GoBack returns through the UI manager.
 */
using chat.manager;
using UnityEngine;
using UnityEngine.UI;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// One photo, full screen.
    /// </summary>
    public class ZoomPanelController : Panel
    {
        [SerializeField] private Image photoImage;

        public void ShowPanel(Texture2D photo)
        {
            photoImage.sprite = Sprite.Create(photo, new Rect(0, 0, photo.width, photo.height), new Vector2(0.5f, 0.5f));
            ChatManagers.Instance.uiManager.ShowPanel<ZoomPanelController>();
        }

        public void GoBack()
        {
            ChatManagers.Instance.uiManager.GoBack();
        }
    }
}
