/*
 * A map element for one progression gate. Awake hides the gate marker and the island car.
 * ProgressionGateManager shows or hides both together through ShowGateOnMap and HideGateOnMap, and
 * activates the leaving car when the gate is completed. A click opens the gate popup only when the
 * profile's active gate id equals this Id.
 */
using UnityEngine;
using System.Collections.Generic;

public class ProgressionGate : MapElement {

	public string Id;

	public GameObject MapGate;
	public Transform PlayerIconTransform;

	public string LinkedLevelNumber;

	public GameObject CarOnIsland;
	public GameObject CarLeaving;
	
	public List<Level> SpecialLevels = new List<Level>();

	void Awake() {
		MapGate.SetActive(false);
		this.CarOnIsland.SetActive(false);
	}

	public override Transform GetPlayerIconTransform() {
		return PlayerIconTransform;
	}

	public void ShowProgressionGateCompletedAnimation() {
		this.CarLeaving.SetActive(true);
	}

	public override void PerformClick() {
		ShowProgressionGatePopup();
	}

	public void ShowProgressionGatePopup() {
		// Both checks are needed, because an unlock sets ProgressionGate to false and also clears
		// the stored id to empty.
		if (HomePlayerProfile.Progression.ProgressionGate && HomePlayerProfile.Progression.ProgressionGateId == this.Id)
			ViewManager.Instance.ShowView("ProgressionGatePopupNoFBRequest", null);
	}

	public void ShowGateOnMap() {
		MapGate.SetActive(true);
		this.CarOnIsland.SetActive(true);
	}

	public void HideGateOnMap() {
		MapGate.SetActive(false);
		this.CarOnIsland.SetActive(false);
	}
}
