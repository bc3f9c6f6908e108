/*
 * On start, turns this object to a scene light's yaw, with zero pitch and roll.
 */
using UnityEngine;

namespace chat
{
	public class ShadowFaceCamera : MonoBehaviour
	{
		[SerializeField]
		private float rotation;

		private void Start() {
			rotation = FindObjectOfType<Light>().transform.eulerAngles.y;
			transform.eulerAngles = new Vector3(0, rotation, 0);
		}
	}

}
