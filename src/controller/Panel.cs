using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// A full-screen UI panel that UIManager shows, hides and stacks for back navigation. Each
    /// panel may refuse the ways of going back.
    /// </summary>
    public class Panel : MonoBehaviour
    {
        public virtual void OnShow()
        {
        }

        public virtual void OnHide()
        {
        }

        public virtual bool CanGoBack()
        {
            return true;
        }

        public virtual bool CanBackSwipe()
        {
            return true;
        }

        public virtual bool CanAndroidButtonBack()
        {
            return true;
        }
    }
}
