/*
 * Manages screen panels on a single overlay canvas. Panels are loaded on first use from Resources
 * under "UI/<type name>", parented inactive under the canvas and cached by type name, while a
 * stack of type names records navigation. ShowPanel<T> hides every other active panel, pushes the
 * requested one and shows it; GoBack pops and slides the old panel away. Left swipes and the
 * Android back button both route into GoBack. After each stack change, OptimizeCameras turns 3D
 * graphics on or off based on the top panel, and coroutines run through RunnableManager because
 * this class is not a MonoBehaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using chat.controller;
using chat.controller.uiPanels;
using chat.entity;

using TMPro;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace chat.manager {
    public class UIManager {

        // Put all our UI elements into a layer so all cameras don't render them
        private Canvas canvas;

        // some constants
        private const int screenHeight = 2560;
        /// <summary>
        /// screenWidth and screenHeight form the canvas reference resolution, a 1440 by 2560
        /// portrait layout. screenWidth also sets how far a panel slides in AnimateGoBack.
        /// </summary>
        private const int screenWidth = 1440;
        private const int iPhoneXHeight = 2436;
        private const int iPhoneXWidth = 1125;

        /// <summary>
        /// Keyed by the panel's type name, which is also its resource path, so each panel type is
        /// loaded at most once.
        /// </summary>
        private Dictionary<string, Panel> uiRegistry = new Dictionary<string, Panel>();

        /// <summary>
        /// Holds type names, not panels, and a name can appear more than once. Showing A, then B,
        /// then A again gives A, B, A, because only a repeat of the top entry is skipped.
        /// </summary>
        private Stack<string> panelStack;

        private SwipeListener swipeListener;

        private const float matchWidth = 0.0f;
        private const float matchHeight = 1.0f;

        private const int UILayerIndex = 5;
        private const string UIPanelRootDir = "UI";

        private const float animateDuration = 0.3f;
        private const float notificationDuration = 5f;

        public UIManager() {
            CreateCanvas();
            panelStack = new Stack<string>();

            GameObject canvasEventListener = new GameObject(typeof(SwipeListener).Name);
            swipeListener = canvasEventListener.AddComponent<SwipeListener>();
            swipeListener.AddSwipeHandler(BackSwipe);
            swipeListener.AddAndroidBackButtonHandler(AndroidBackButton);

        }

        private void BackSwipe(SwipeListener.SwipeDirection direction) {
            if (direction.Equals(SwipeListener.SwipeDirection.Left)) {
                // At least two entries are needed, so the root panel is never swiped away; the top
                // panel can also refuse through CanBackSwipe.
                if (panelStack.Count >= 2) {
                    Panel currentPanel = uiRegistry[SafePeek()];
                    if (currentPanel.CanBackSwipe()) {
                        GoBack();
                    }
                }
            }
        }

        private float GetGanvasMatch() {
            float ratio = Screen.width / (float)Screen.height;
            Debug.LogFormat("width {0} / height {1}  is ratio {2}", Screen.width, Screen.height, ratio);
            // Ratios above 0.5 match height and others match width. A 1080 by 1920 screen (0.5625)
            // gives 1, and a 1125 by 2436 screen (about 0.46) gives 0.
            return (ratio > 0.5f) ? 1f : 0f;
        }

        private void AndroidBackButton() {
            // Only one entry is required here, but GoBack itself does nothing below two, so the
            // root panel stays.
            if (panelStack.Count > 0 && uiRegistry[SafePeek()].CanAndroidButtonBack()) {
                GoBack();
            }
        }

        private string SafePeek() {
            if (panelStack.Count > 0) {
                return panelStack.Peek();
            }
            // Callers compare a type name against this result with Equals, which is false for
            // null, so an empty stack matches no panel.
            return null;
        }

        private void CreateCanvas() {
            if (!canvas) {
                canvas = UIBuilder.CreateUIElement<Canvas>();
                canvas.renderMode = RenderMode.ScreenSpaceOverlay;
                CanvasScaler canvasScaler = canvas.gameObject.AddComponent<CanvasScaler>();
                // ScaleWithScreenSize scales every panel from the reference resolution, weighted
                // toward width or height by GetGanvasMatch.
                canvasScaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
                canvasScaler.matchWidthOrHeight = GetGanvasMatch();
                canvasScaler.referenceResolution = new Vector2(screenWidth, screenHeight);
                canvas.gameObject.AddComponent<GraphicRaycaster>();

                // The idea is that our camera can choose to ignore this layer and save on performance
                canvas.gameObject.layer = UILayerIndex;
            }
        }

        public bool IsMessageThreadDisplayed() {
            string controllerName = typeof(MessageThreadController).Name;
            // Only the top of the stack counts. Panels shown without a push, such as the hashtag
            // preview, are never reported here.
            if (controllerName.Equals(SafePeek())) {
                return true;
            }
            return false;
        }

        public bool IsPhotoThreadDisplayed() {
            string controllerName = typeof(PhotoThreadController).Name;
            if (controllerName.Equals(SafePeek())) {
                return true;
            }
            return false;
        }

        public bool IsCommentThreadDisplayed() {
            string controllerName = typeof(CommentThreadController).Name;
            if (controllerName.Equals(SafePeek())) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Shows a push that arrived while the app is open over every panel for a few seconds.
        /// </summary>
        public void ShowNotification(string title, string body)
        {
            TextMeshProUGUI notification = UIBuilder.CreateUIElement<TextMeshProUGUI>();
            notification.gameObject.name = "Notification";
            notification.text = string.Format("{0}\n{1}", title, body);
            notification.transform.SetParent(GetCanvas().transform, false);
            // Being the last sibling draws the text above every panel currently under the canvas.
            notification.transform.SetAsLastSibling();
            // The notification object is destroyed notificationDuration (5 seconds) later by a
            // coroutine run through RunnableManager.
            Singleton<RunnableManager>.Instance.Run(HideNotificationAfterTime(notification.gameObject));
        }

        private IEnumerator HideNotificationAfterTime(GameObject notification) {
            yield return new WaitForSeconds(notificationDuration);
            UnityEngine.Object.Destroy(notification);
        }

        public Canvas GetCanvas() {
            return canvas;
        }

        public CameraTrackingController GetCameraTrackingController() {
            // Somewhat of a hack for Swipe Switch
            MapViewController mapViewController = GetUIController<MapViewController>();
            return mapViewController.GetCameraTrackingController();
        }

        /// <summary>
        /// Reuses the existing object or creates a new one if it doesn't already exist
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public T GetUIController<T>() where T : Panel {
            // See if this controller already exists
            string typeName = typeof(T).Name;
            if (uiRegistry.ContainsKey(typeName)) {
                return uiRegistry[typeName].GetComponent<T>();
            }

            string loadLocation = Path.Combine(UIPanelRootDir, typeof(T).Name);
            // Resources.Load returns null for a missing prefab, and Instantiate then throws, so
            // every Panel type needs a prefab named after its class in the UI resources folder.
            GameObject toLoad = Resources.Load<GameObject>(loadLocation);

            // The newly-created thing will obey all physics
            GameObject instance = UnityEngine.Object.Instantiate(toLoad);
            // Starting inactive keeps the new panel hidden, and out of ShowPanel<T>'s hide loop,
            // until it is shown.
            instance.SetActive(false);

            // We must turn panels into children of Canvas, probably
            // so stuff shows up.  Also we must stop all of this craziness with z-coordinates
            instance.transform.SetParent(GetCanvas().transform, false);

            T asType = instance.GetComponent<T>();
            // This now exists in the registry for later
            uiRegistry.Add(typeName, asType);
            return asType;
        }

        public void ShowHashtagPreview(TMP_InputField inputField) {
            HashtagPreviewController hashtagPreviewController = GetUIController<HashtagPreviewController>();
            // Each call adds another listener, while HideHashtagPreview clears them all, so show
            // and hide are meant to be called in pairs.
            inputField.onValueChanged.AddListener(hashtagPreviewController.OnValueChanged);
            hashtagPreviewController.StartListening();

            // The preview is drawn above its siblings and shown without pushing onto the stack, so
            // back navigation and the top-panel checks ignore it.
            hashtagPreviewController.transform.SetAsLastSibling();
            ShowPanel(hashtagPreviewController);
        }

        public void HideHashtagPreview(TMP_InputField inputField) {
            HashtagPreviewController hashtagPreviewController = GetUIController<HashtagPreviewController>();
            // This removes every listener added in code to the field, not only the preview's.
            inputField.onValueChanged.RemoveAllListeners();
            hashtagPreviewController.StopListening();
            HidePanel(hashtagPreviewController);
        }

        public TopicFilterController GetTopicFilterController() {
            // Somewhat of a hack for Swipe Switch
            MapViewController mapViewController = GetUIController<MapViewController>();
            return mapViewController.GetTopicFilterController();
        }

        public void SetOnlineUserCount(int count) {
            // Somewhat of a hack for Swipe Switch
            MapViewController mapViewController = GetUIController<MapViewController>();
            mapViewController.SetOnlineUserCount(count);
        }

        public void SetUnreadCount(int unreadCount) {
            // Somewhat of a hack for Swipe Switch
            MapViewController mapViewController = GetUIController<MapViewController>();
            mapViewController.SetUnreadCount(unreadCount);
        }

        public void ShowLocationConsent() {
            ShowPanel<LocationConsentController>();
        }

        public void ShowMapView() {
            ShowPanel<MapViewController>();
        }

        public void ShowZoomPhotoPanel(Texture2D photo) {
            ZoomPanelController zoomPanelController = GetUIController<ZoomPanelController>();
            zoomPanelController.ShowPanel(photo);
        }

        public void ShowPostPhotoPanel(Texture2D photo) {
            PostPhotoController postPhotoController = GetUIController<PostPhotoController>();
            // The photo reaches the controller before the panel is shown. ShowInbox and ShowThread
            // instead fill their panels after ShowPanel has activated them and run OnShow.
            postPhotoController.ShowPostPhotoPanel(photo);
            ShowPanel<PostPhotoController>();
        }

        public void ShowPhotoThreadPanel(List<MessageBundle> photoMessages) {
            PhotoThreadController controller = GetUIController<PhotoThreadController>();
            controller.SetPhotoMessages(photoMessages);
            ShowPanel<PhotoThreadController>();
        }

        public void ShowEmailSignUp() {
            ShowPanel<EmailSignUpController>();
        }

        public void ShowInbox(List<MessageBundle> messageBundles) {
            InboxController inboxController = GetUIController<InboxController>();
            ShowPanel<InboxController>();
            inboxController.SetThreadMessages(messageBundles);
        }

        public void ShowThread(List<MessageBundle> messageBundles, GPSPoint nodeCenter, string messageNodeIndex) {
            MessageThreadController messageThreadController = GetUIController<MessageThreadController>();
            ShowPanel<MessageThreadController>();
            messageThreadController.SetThreadMessages(messageBundles, nodeCenter, messageNodeIndex);
        }

        public void ShowPanel<T>() where T : Panel {
            string toShow = typeof(T).Name;
            // If we're at the top of stack, don't need to show anything, return
            if (toShow.Equals(SafePeek())) {
                return;
            }

            // Loaded before the hide loop, so a newly created panel is already in the registry; it
            // is inactive, so the loop skips it.
            T instanceToShow = GetUIController<T>();

            // Hide all other panels
            foreach (KeyValuePair <string, Panel> entry in uiRegistry) {
                if (!entry.Key.Equals(toShow)) {
                    if (entry.Value.gameObject.active) {
                        HidePanel(entry.Value);
                    }
                }
            }

            panelStack.Push(toShow);
            ShowPanel(instanceToShow);
            OptimizeCameras();

        }

        private void OptimizeCameras() {
            // Only these four panels show the 3D scene. For example, pushing the inbox over the
            // map view disables 3D graphics, and going back re-enables them.
            if (IsMapViewOnTop() || IsLocationConsentOnTop() || IsChangeSkinOnTop() || IsDeveloperFeedbackOnTop()) {
                Singleton<ChatManagers>.Instance.cameraAndMapManager.Enable3DGraphics();
            } else {
                Singleton<ChatManagers>.Instance.cameraAndMapManager.Disable3DGraphics();
            }
        }

        public bool IsMapViewOnTop() {
            string topPanelName = SafePeek();
            string mapViewName = typeof(MapViewController).Name;
            return mapViewName.Equals(topPanelName);
        }

        public bool IsLocationConsentOnTop() {
            string topPanelName = SafePeek();
            string locationConsentName = typeof(LocationConsentController).Name;
            return locationConsentName.Equals(topPanelName);
        }

        public bool IsChangeSkinOnTop() {
            string topPanelName = SafePeek();
            string changeSkinName = typeof(ChangeSkinController).Name;
            return changeSkinName.Equals(topPanelName);
        }

        public bool IsDeveloperFeedbackOnTop() {
            string topPanelName = SafePeek();
            string developerFeedbackName = typeof(DeveloperFeedbackController).Name;
            return developerFeedbackName.Equals(topPanelName);
        }

        public void GoBack() {
            if (panelStack.Count >= 2) {
                Panel currentPanel = uiRegistry[panelStack.Peek()];
                // The top panel can refuse to leave. When it allows it, the pop and the camera
                // update happen at once, before the slide animation runs over the following
                // frames.
                if (currentPanel.CanGoBack()) {
                    panelStack.Pop();
                    Panel panelToShow = uiRegistry[panelStack.Peek()];
                    OptimizeCameras();

                    Singleton<RunnableManager>.Instance.Run(AnimateGoBack(panelToShow, currentPanel));
                }

            }
        }

        // show the new panel sliding in from the left while the old panel slides out to the right
        private IEnumerator AnimateGoBack(Panel panelToReShow, Panel panelToHide) {
            // The outgoing panel moves to the end of the sibling order so it draws over the
            // re-shown panel while it slides.
            panelToHide.transform.SetAsLastSibling();
            ShowPanel(panelToReShow);
            RectTransform hideRectTransform = panelToHide.GetComponent<RectTransform>();
            float cur = 0;
            while (cur < animateDuration) {
                cur += Time.deltaTime;
                // The outgoing panel slides left by x reference units, from 0 to 1440 over 0.3
                // seconds; at cur = 0.15, x is 720. Lerp clamps its factor at 1, so the last frame
                // lands at exactly 1440 even when cur overshoots.
                float x = Mathf.Lerp(0, screenWidth, cur / animateDuration);
                hideRectTransform.offsetMin = new Vector2(-x, 0f);
                hideRectTransform.offsetMax = new Vector2(-x, 0f);
                yield return null;
            }
            // The shifted offsets stay in place; ShowPanel(Panel) resets them to zero the next
            // time this panel is shown.
            HidePanel(panelToHide);

        }

        private void ShowPanel(Panel panel) {
            // Stretches the panel across the whole canvas and undoes any offset left by an
            // animation, then activates it before calling OnShow.
            RectTransform panelRect = panel.GetComponent<RectTransform>();
            panelRect.anchorMin = new Vector2(0, 0);
            panelRect.anchorMax = new Vector2(1, 1);
            panelRect.offsetMin = new Vector2(0, 0);
            panelRect.offsetMax = new Vector2(0, 0);
            panel.gameObject.SetActive(true);
            panel.OnShow();
        }

        private void HidePanel(Panel panel) {
            panel.gameObject.SetActive(false);
            panel.OnHide();
        }
    }
}
