/*
 * Toolbox slot that spawns a piece from Resources by name while uses remain. It shows the
 * remaining count, in red when it reaches zero.
 */
using UnityEngine;

public class UI_PlayerAssetSpawner : MonoBehaviour {

    public int numAvailable = 2;

    public string Piece;
    public UILabel numAvailLabel;
    public UITexture itemImage;

    void Awake()
    {
        UpdateUI();
    }

	void Update () {
        
	}

    public void SpawnPiece()
    {
        if(numAvailable > 0)
        {
            GameObject toSave = (GameObject)Instantiate(Resources.Load(Piece));
            numAvailable--;

            // The new piece is handed to the input controller as the touched item, so it is held
            // as if the player had just grabbed it.
            InputController iC = GameObject.Find("LEVEL_InputController(Clone)").GetComponent<InputController>();

            iC.TouchedItem = toSave;
            iC.TouchedController = iC.TouchedItem.GetComponent<Player_Asset_Controller>();
            UpdateUI();
        }
    }

    public void UpdateUI()
    {
        if (numAvailable == 0)
            numAvailLabel.color = new Color(1, 0, 0, 1);
        else
            numAvailLabel.color = new Color(1, 1, 1, 1);


        numAvailLabel.text = numAvailable.ToString();
    }
}
