/*
 * Changes how many items per line the assigned grids show when given a new orientation string.
 */
using UnityEngine;

public class LayoutController : MonoBehaviour 
{
	
	public UIGrid[] grids;
	public UIPanel[] panels;
	
	public Vector2[] gridLayouts_Landscape;
	public Vector2[] gridLayouts_Portrait;
	
	
	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	public void UpdateOrientation(string orientation)
	{
		for(int i = 0; i < grids.Length; i++) {
			// "1" or "2" sets three per line and "3" or "4" sets five, each also setting the
			// grid's repositionNow flag; any other string changes nothing.
			if(orientation == "1" || orientation == "2") {
				grids[i].maxPerLine = 3;
				grids[i].repositionNow = true;	
			}
			if(orientation == "3" || orientation == "4") {
				grids[i].maxPerLine = 5;
				grids[i].repositionNow = true;	
			}
		}
	}
}
