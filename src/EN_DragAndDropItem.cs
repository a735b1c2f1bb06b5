using UnityEngine;

/// <summary>
/// A toolbox item: hidden until the level gives it stock. Pressing it spawns its piece under the finger
/// on the level's plane, as a child of the level, so the drag that follows moves the piece.
/// </summary>
public class EN_DragAndDropItem : UI_PlayerAssetSpawner
{
	public PLAYERASSET_TYPE AssetType;
	public InputController gameInputController;

	public int NumAvailable
	{
		get { return numAvailable; }
		set { numAvailable = value; }
	}

	public void Show()
	{
		foreach (UIWidget widget in GetComponentsInChildren<UIWidget>())
			widget.enabled = true;

		collider.enabled = true;
	}

	public void UpdateState()
	{
		UpdateUI();
	}

	void OnPress(bool pressed)
	{
		if (!pressed || NumAvailable <= 0)
			return;

		SpawnPiece();

		GameObject piece = gameInputController.TouchedItem;
		piece.GetComponent<Player_Asset_Controller>().Spawner = this;

		Transform level = gameInputController.transform.parent;
		Camera cam = gameInputController.levelCamera;
		Vector3 finger = Input.mousePosition;
		finger.z = level.position.z - cam.transform.position.z;
		piece.transform.parent = level;
		piece.transform.position = cam.ScreenToWorldPoint(finger);
	}
}
