/*
 * Shows a single flag prefab at a GPS location for eight seconds, creating it on first use and
 * moving it afterwards.
 */
using System.Collections;
using UnityEngine;
using chat.entity;
using chat.controller;


namespace chat.manager {

	public class FlagManager {

    private GameObject flag;
		private TransformConvertorController transformConvertorController;
		private int showCount;

		public FlagManager() {}

		private void CreateFlag(GPSPoint location) {

			Object flagPrefab = Resources.Load("Flag");
			flag = Object.Instantiate(flagPrefab) as GameObject;
			transformConvertorController = TransformConvertorController.AddComponentButIgnoreTransformManager(flag, location, "null", 0);

		}

		public void ShowFlag(GPSPoint location) {

			if (flag == null) {
				CreateFlag(location);
			} else {
				transformConvertorController.SetLocationButIgnoreManager(location);
			}

			// Only the timer of the latest call hides the flag.
			Singleton<RunnableManager>.Instance.Run(HideFlagAfterTime(++showCount));
		}
		private IEnumerator HideFlagAfterTime(int show) {
			flag.SetActive(true);
			yield return new WaitForSeconds(8f);
			if (show == showCount) {
				flag.SetActive(false);
			}
		}
	}
}
