using UnityEngine;

namespace chat.controller
{
    /// <summary>
    /// Created beside the device avatar; it has no behaviour of its own yet.
    /// </summary>
    public class ScaleClosestBalloonController : MonoBehaviour
    {
    }
}
