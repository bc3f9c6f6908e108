/*
 * Main map screen panel that holds references to its child controllers and passes values on to
 * them. The online user count goes to one controller and the unread count goes to the inbox
 * button. The topic filter and camera tracking controllers are handed out through getters. Back
 * navigation is refused, and a developer feedback panel can be opened from here.
 */
using chat.manager;
using UnityEngine;

namespace chat.controller.uiPanels
{
    public class MapViewController : Panel
    {
        [SerializeField] private OnlineUserCountController onlineUserCountController;
        [SerializeField] private TopicFilterController topicFilterController;
        [SerializeField] private CameraTrackingController cameraTrackingController;
        [SerializeField] private TopicFilterSwipeController topicFilterSwipeController;
        [SerializeField] private InboxButtonController inboxButtonController;
        /// <summary>
        /// Closing goes through the swipe controller rather than the filter controller itself.
        /// </summary>
        public void CloseFilterPanel()
        {
            topicFilterSwipeController.ClosePanel();
        }
        public TopicFilterController GetTopicFilterController()
        {
            return topicFilterController;
        }
        public CameraTrackingController GetCameraTrackingController() {
            return cameraTrackingController;
        }
        /// <summary>
        /// The count is passed straight through; no range check is made here.
        /// </summary>
        public void SetOnlineUserCount(int count)
        {
            onlineUserCountController.SetOnlineUserCount(count);
        }   
        public void SetUnreadCount(int unreadCount)
        {
            inboxButtonController.SetUnreadCount(unreadCount);
        }
        public override bool CanGoBack()
        {
            return false;
        }
        /// <summary>
        /// Opens the feedback panel through the UI manager's generic ShowPanel.
        /// </summary>
        public void ShowDeveloloperFeedback()
        {
            ChatManagers.Instance.uiManager.ShowPanel<DeveloperFeedbackController>();
        }
    }
}
