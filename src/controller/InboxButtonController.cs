using chat.manager;
using TMPro;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// The map's inbox button, with the unread comment count of the followed messages.
    /// </summary>
    public class InboxButtonController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI unreadCountText;

        public void SetUnreadCount(int unreadCount)
        {
            unreadCountText.text = unreadCount > 0 ? unreadCount.ToString() : string.Empty;
        }

        public void OpenInbox()
        {
            ChatManagers.Instance.InboxManager.OpenInbox();
        }
    }
}
