using System.Collections;
using System.Collections.Generic;
using chat.entity;
using chat.manager;
using UnityEngine;

namespace chat.controller.uiPanels
{
    /// <summary>
    /// The photos of the open thread.
    /// </summary>
    public class PhotoThreadController : Panel
    {
        [SerializeField] private MessageOSA messageOSA;

        private List<MessageBundle> photoMessages = new List<MessageBundle>();

        /// <summary>
        /// Called before the panel is shown; the list fills once it is (OnShow).
        /// </summary>
        public void SetPhotoMessages(List<MessageBundle> photoMessages)
        {
            this.photoMessages = photoMessages;
        }

        public override void OnShow()
        {
            StartCoroutine(SetPhotoMessagesTimed());
        }

        private IEnumerator SetPhotoMessagesTimed()
        {
            while (!messageOSA.IsInitialized)
            {
                yield return null;
            }
            messageOSA.SetItems(photoMessages);
        }

        public void GoBack()
        {
            ChatManagers.Instance.uiManager.GoBack();
        }
    }
}
