/*
 * Shows the number of online users as text, for example "12 online".
 */
using TMPro;
using UnityEngine;

namespace chat.controller
{
    public class OnlineUserCountController : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI countText;

        public void SetOnlineUserCount(int count)
        {
            countText.text = string.Format("{0} online", count);
        }
    }
}
