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

        public void SetPhotoMessages(List<MessageBundle> photoMessages)
        {
            StartCoroutine(SetPhotoMessagesTimed(photoMessages));
        }

        private IEnumerator SetPhotoMessagesTimed(List<MessageBundle> photoMessages)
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
