using System.Collections;
using UnityEngine;
using chat.entity;
using chat.controller;


namespace chat.manager {

	/// <summary>
	/// Shows a single reused flag at a GPS point for 8 seconds.
	/// </summary>
	public class FlagManager {

    private GameObject flag;
		private TransformConvertorController transformConvertorController;

		public FlagManager() {}

		private void CreateFlag(GPSPoint location) {

			Object flagPrefab = Resources.Load("Flag");
			flag = Object.Instantiate(flagPrefab) as GameObject;
			// Placed without registering with the transform manager, so its position is set
			// directly.
			transformConvertorController = TransformConvertorController.AddComponentButIgnoreTransformManager(flag, location, "null", 0);

		}

		public void ShowFlag(GPSPoint location) {

			if (flag == null) {
				CreateFlag(location);
			} else {
				transformConvertorController.SetLocationButIgnoreManager(location);
			}

			// Each call starts a new timer without stopping earlier ones, so an earlier timer can
			// hide a flag shown again less than 8 seconds later.
			Singleton<RunnableManager>.Instance.Run(HideFlagAfterTime());
		}
		private IEnumerator HideFlagAfterTime() {
			flag.SetActive(true);
			yield return new WaitForSeconds(8f);
			flag.SetActive(false); 
		}
	}
}
