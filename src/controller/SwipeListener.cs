/*
 * Polls input every frame. The Escape key, which the Android back button sends, calls the back
 * handlers. For the first touch, the position is kept at Began and compared at Ended, and a
 * horizontal move of at least a fifth of the screen width calls the swipe handlers with Left or
 * Right. Handlers are multicast delegates that can only be added.
 */
using System;
using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// Turns horizontal swipes and the Android back key into calls of the handlers added here.
    /// </summary>
    public class SwipeListener : MonoBehaviour
    {
        public enum SwipeDirection { Left, Right }

        // A swipe must cross a fifth of the screen's width.
        private const float minSwipeFraction = 0.2f;

        /// <summary>
        /// Null until a handler is added, hence the null checks before each call.
        /// </summary>
        private Action<SwipeDirection> swipeHandlers;
        private Action androidBackButtonHandlers;
        private Vector2 touchStart;

        public void AddSwipeHandler(Action<SwipeDirection> handler)
        {
            swipeHandlers += handler;
        }

        public void AddAndroidBackButtonHandler(Action handler)
        {
            androidBackButtonHandlers += handler;
        }

        private void Update()
        {
            // Checked before the touch test, so the back key works with no finger on the screen.
            if (Input.GetKeyDown(KeyCode.Escape) && androidBackButtonHandlers != null)
            {
                androidBackButtonHandlers();
            }
            if (Input.touchCount == 0)
            {
                return;
            }
            Touch touch = Input.GetTouch(0);
            if (touch.phase == TouchPhase.Began)
            {
                touchStart = touch.position;
            }
            else if (touch.phase == TouchPhase.Ended)
            {
                // Only horizontal travel counts: on a 1080-pixel-wide screen a finger must move
                // 216 pixels, and a negative dx means leftwards.
                float dx = touch.position.x - touchStart.x;
                if (Mathf.Abs(dx) >= Screen.width * minSwipeFraction && swipeHandlers != null)
                {
                    swipeHandlers(dx < 0 ? SwipeDirection.Left : SwipeDirection.Right);
                }
            }
        }
    }
}
