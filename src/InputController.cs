/*
 * Turns FingerGestures touch events into level actions. Taps and drag starts raycast into the
 * scene to select a "Player_Asset" object and its Player_Asset_Controller. A drag then moves that
 * item, turns it by its "PA_ROTATOR" handle, or pans the camera when nothing is selected. Pinches
 * zoom the camera along z, and a double tap sends the item back to the toolbox. All handlers share
 * TouchedItem, TouchedController, TouchedItemRotator and touchedOffsetAmt, which ResetTouched
 * clears. disabledbyToolbox stops drag-move, drag-end and pinch handling, but not taps or drag
 * starts.
 */
using UnityEngine;

public class InputController : MonoBehaviour
{
	// Use this for initialization
	private void Awake()
	{
		Application.targetFrameRate = 30;
		// Camera panning divides by camStartingZ, so the camera must start at a nonzero z.
		levelCamera = Camera.main;
		camStartingZ = levelCamera.transform.position.z;
		TouchedItem = null;
		TouchedController = null;
		// LandingController renames its sound object to exactly "SoundManager" so this lookup
		// finds it.
		SoundManager = GameObject.Find ("SoundManager").GetComponent<EN_SoundManager>();
	}
	
	private void OnEnable()
	{
		// subscribe to events
		FingerGestures.OnPinchBegin += FingerGestures_OnPinchBegin;
		FingerGestures.OnPinchMove += FingerGestures_OnPinchMove;
		FingerGestures.OnTap += FingerGestures_OnTap;
		FingerGestures.OnDoubleTap += FingerGestures_OnDoubleTap;
		FingerGestures.OnFingerDragBegin += FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove += FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd += FingerGestures_OnFingerDragEnd;
	}
	
	private void OnDisable()
	{
		// unsubscribe events
		FingerGestures.OnPinchBegin -= FingerGestures_OnPinchBegin;
		FingerGestures.OnPinchMove -= FingerGestures_OnPinchMove;
		FingerGestures.OnTap -= FingerGestures_OnTap;
		FingerGestures.OnDoubleTap -= FingerGestures_OnDoubleTap;
		FingerGestures.OnFingerDragBegin -= FingerGestures_OnFingerDragBegin;
		FingerGestures.OnFingerDragMove -= FingerGestures_OnFingerDragMove;
		FingerGestures.OnFingerDragEnd -= FingerGestures_OnFingerDragEnd;
	}
	
	void FingerGestures_OnFingerDragBegin (int fingerIndex, Vector2 fingerPos, Vector2 startPos )
	{
		RaycastHit hit = new RaycastHit();
		
		// The ray and every offset below use Input.mousePosition, not the fingerPos argument.
		Ray ray = levelCamera.ScreenPointToRay(Input.mousePosition);
		
		if (Physics.Raycast(ray, out hit, 1000))
		{
			if(hit.collider.gameObject.tag == "Player_Asset")
			{
				// Grabbing the handle puts the selected item into rotate mode, so drag moves turn
				// it instead of moving it.
				if(hit.collider.gameObject.name == "PA_ROTATOR")
				{
					// A rotator grabbed while no item is selected turns nothing; the drag pans
					// instead.
					if(TouchedController == null)
					{
						this.ResetTouched();
						return;
					}
					TouchedController.RotateMode = true;
					TouchedItemRotator = hit.collider.gameObject;
                    SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.ItemDrag, false);

					// Setting z to the object's depth from the camera makes ScreenToWorldPoint
					// land on the object's plane. The offset is the touch point minus the object's
					// position, so the object keeps its grip instead of snapping to the finger.
					// For example, a touch at world (2,1) on an object at (1.5,1) gives an offset
					// of (0.5,0,0); a later touch at (3,1) places it at (2.5,1).
					Vector3 T = TouchedItemRotator.transform.position;
			    	T.x = Input.mousePosition.x;
			    	T.y = Input.mousePosition.y;
			    	T.z = TouchedItemRotator.transform.position.z - levelCamera.transform.position.z;

			    	T = levelCamera.ScreenToWorldPoint(T);

					this.touchedOffsetAmt = (T - TouchedItemRotator.transform.position);
				}
				else
				{
					// Picking a different item first returns the old one to normal mode; touching
					// the same item again keeps its state.
					if(hit.collider.gameObject != TouchedItem)
					{
						this.ResetTouched();
					}
					
					TouchedItem = hit.collider.gameObject;
					
					TouchedController = TouchedItem.GetComponent<Player_Asset_Controller>();
					
					// As on a tap, an item without the controller is dragged without rotate setup.
					if(TouchedController != null)
						TouchedController.SetToRotate();
									
					Vector3 T = TouchedItem.transform.position;
			    	T.x = Input.mousePosition.x;
			    	T.y = Input.mousePosition.y;
			    	T.z = TouchedItem.transform.position.z - levelCamera.transform.position.z;

			    	T = levelCamera.ScreenToWorldPoint(T);

					this.touchedOffsetAmt = (T - TouchedItem.transform.position);
				}
				
			}
			else
			{
				// Anything untagged clears the selection, so the drag pans the camera.
				this.ResetTouched();
			}
		}
		else
		{
			this.ResetTouched();
		}
	}
	
	void FingerGestures_OnFingerDragMove (int fingerIndex, Vector2 fingerPos, Vector2 delta )
	{
		if(disabledbyToolbox)
		{
			return; // doing other operation
		}
		
		// one finger gesture has no current item; use it to drag the level camera
		if(TouchedItem == null)
		{
			// The camera moves against the finger, scaled by sensitivity and by z / camStartingZ,
			// so pans grow as you zoom out. With sensitivity 0.01, delta.x 100, z -20 and a start
			// of -10, x moves by -2.
			Vector3 targetPosition = levelCamera.transform.position;

			// here we use sensitivity as a multiplier
			targetPosition.x -= delta.x * sensitivity * (targetPosition.z / camStartingZ);
			targetPosition.y -= delta.y * sensitivity * (targetPosition.z / camStartingZ);
			
			levelCamera.transform.position = targetPosition;
			this.touchedOffsetAmt = Vector3.zero;
		}
		// one finger gesture on something else; an item without the controller is only moved
		else if(TouchedController != null && TouchedController.RotateMode)
		{
            if (TouchedItemRotator == null) {
                return;
            }

            // The item's z angle comes from atan2 of the vector from the item to the touch point
            // minus the offset. It is converted to degrees and shifted by -90, so a point straight
            // to the right gives -90.
            SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.Item_Rotate, true);
			// rotate the object
			
			// mouse point in relation to parent -- need to subtract

		    Vector3 v3_pos = Camera.main.ScreenToWorldPoint (
		    	new Vector3 (
		    		Input.mousePosition.x, //your x mouse position 
		    		Input.mousePosition.y, //your y mouse position 
		    		Input.mousePosition.z - Camera.main.transform.position.z //z chosen, negative - position = positive 
		    	)
		    ) - touchedOffsetAmt;
	
		    // turn the item to face the touch point
		    this.TouchedItem.transform.eulerAngles = new Vector3(0,0,Mathf.Atan2((v3_pos.y - TouchedItem.transform.position.y),(v3_pos.x - TouchedItem.transform.position.x)) * (180/Mathf.PI) - 90);
		    
		    // The handle follows the finger minus its grab offset, so it stays under the same
		    // point while the item turns.
		    Vector3 T = TouchedItemRotator.transform.position;
    		T.x = Input.mousePosition.x;
    		T.y = Input.mousePosition.y;
    		T.z = TouchedItemRotator.transform.position.z - levelCamera.transform.position.z;

    		T = levelCamera.ScreenToWorldPoint(T);

			this.TouchedItemRotator.transform.position = (T - touchedOffsetAmt);
		}
		else
		{
			// move the item
			Vector3 T = TouchedItem.transform.position;
	    	T.x = Input.mousePosition.x;
	    	T.y = Input.mousePosition.y;
	    	T.z = TouchedItem.transform.position.z - levelCamera.transform.position.z;

	    	// Subtracting the grab offset keeps the grabbed point under the finger.
	    	T = levelCamera.ScreenToWorldPoint(T);
	    	TouchedItem.transform.position = (T - touchedOffsetAmt);
			
		}
	}
	
	void FingerGestures_OnFingerDragEnd (int fingerIndex, Vector2 fingerPos )
	{
		if(disabledbyToolbox)
		{
			return; // doing other operation
		}
		
		// The selection is kept; only rotate mode and the handle are reset, so a later drag on the
		// item moves it.
		if(TouchedController != null)
		{
			TouchedController.RotateMode = false;
			TouchedController.ResetRotator();
		}
		
		this.touchedOffsetAmt = Vector3.zero;
	}
	
	void FingerGestures_OnPinchBegin (Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if(disabledbyToolbox)
		{
			return; // doing other operation
		}
		
		// A pinch drops any selection, so the next one-finger drag pans.
		this.touchedOffsetAmt = Vector3.zero;
		this.ResetTouched();
	}
	
	void FingerGestures_OnPinchMove (Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		if(disabledbyToolbox)
		{
			return; // doing other operation
		}
		
		// Zoom adds delta * sensitivity to z, then clamps it to camMinZ..camMaxZ. For example, z
		// -10 with delta 200 becomes -8, which is clamped to -9.
		Vector3 targetPosition = levelCamera.transform.position;

		// here we use sensitivity as a multiplier
		targetPosition.z += delta * sensitivity;

		// do not zoom in or out too far
		targetPosition.z = Mathf.Clamp(targetPosition.z, camMinZ, camMaxZ);
		
		levelCamera.transform.position = targetPosition;
	}
	
	void FingerGestures_OnTap(Vector2 fingerPos)
	{
		RaycastHit hit = new RaycastHit();

        if (levelCamera == null) {
            return;
        }
		
		Ray ray = levelCamera.ScreenPointToRay(Input.mousePosition);
		
		if (Physics.Raycast(ray, out hit, 1000))
		{
			if(hit.collider.gameObject.tag == "Player_Asset")
			{
				if(hit.collider.gameObject != TouchedItem)
				{
					this.ResetTouched();
				}
				
				TouchedItem = hit.collider.gameObject;
				
				TouchedController = TouchedItem.GetComponent<Player_Asset_Controller>();
				if(TouchedController != null)
                    TouchedController.SetToRotate();
			}
			else
			{
				this.ResetTouched();
			}
		}
		else
		{
			this.ResetTouched();
		}
	}
	
	void FingerGestures_OnDoubleTap(Vector2 fingerPos)
	{
		// Only a selected item with a controller is sent back. ResetTouched then calls
		// SetToNormalMode on that same controller.
		if(TouchedController != null)
		{
			TouchedController.ResetToToolbox();
			
			this.ResetTouched();

            SoundManager.PlaySound(Sound_Type.Type_Input, SoundManager.Item_Reset, false);
		}
		
		this.touchedOffsetAmt = Vector3.zero;
	}
	
	private void ResetTouched()
	{
		// SetToNormalMode must run before the controller reference is cleared. The item itself is
		// cleared even when it has no controller.
		if(TouchedController != null)
		{
			TouchedController.SetToNormalMode();
			TouchedItemRotator = null;
			TouchedController = null;
		}
		
		if(TouchedItem != null)
		{
			TouchedItem = null;
		}
	}
	
	/// <summary>
	/// A null TouchedItem makes one-finger drags pan the camera.
	/// </summary>
	public GameObject TouchedItem;
	public Player_Asset_Controller TouchedController;
	public Vector3 touchedOffsetAmt;
    public float LastTapTime;
	
	public EN_SoundManager SoundManager;
	
	private GameObject TouchedItemRotator;
	
	/// <summary>
	/// While true, drag-move, drag-end and pinch handlers return immediately.
	/// </summary>
	public bool disabledbyToolbox = false;
	
	public Camera levelCamera;
	public Rect cameraBounds;	
	public float camStartingZ;
	public float camMinZ = -20f;
	public float camMaxZ = -9f;
	
	/// <summary>
	/// Multiplies both pan deltas and pinch deltas.
	/// </summary>
	public float sensitivity = .01f;
}
