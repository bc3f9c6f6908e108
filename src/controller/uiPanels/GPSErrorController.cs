/*
 * Shows a GPS error panel that dismisses itself by stepping the UI back three seconds after
 * OnShow. The Android back button and back swipe are refused, so neither gesture closes it.
 */
using chat.manager;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace chat.controller.uiPanels
{
    public class GPSErrorController : Panel
    {
        public override void OnShow()
        {
            StartCoroutine(TimedShow());
        }
        IEnumerator TimedShow() {
            yield return new WaitForSeconds(3f);
            ChatManagers.Instance.uiManager.GoBack();
        }

        public override bool CanAndroidButtonBack()
        {
            return false;
        }

        public override bool CanBackSwipe()
        {
            return false;
        }
    }
}
