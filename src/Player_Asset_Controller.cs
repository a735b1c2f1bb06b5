/*
 * Drives a placeable piece with a rotator handle. A connector is stretched along its local y to
 * span the piece-to-handle distance, and rotate mode shows the handle. Returning the piece to the
 * toolbox gives a use back to its spawner and destroys the piece.
 */
using UnityEngine;

public class Player_Asset_Controller : MonoBehaviour {

    public Renderer[] RotateRenderer;
    public GameObject Connector, Rotator, RotatorStartPoint;

    private float RotatorStartingDistance;
    private float StartingScaleVal;
    public float ConnectorScaleCorrect = 1.25f;

    public Collider RotatorCollider;

    public EN_DragAndDropItem Spawner;

    public bool RotateMode;

    public ParticleSystem InteractionParticle;

	// Use this for initialization
	void Start ()
    {
        // Measured before ResetRotator moves the handle, so these starting values set the baseline
        // for all later scaling.
        RotatorStartingDistance = (Rotator.transform.position - gameObject.transform.position).magnitude;
        StartingScaleVal = Connector.transform.localScale.y;
        InteractionParticle.Play();

        ResetRotator();
	}
	
	// Update is called once per frame
	void Update () {
        if (!RotateMode)
            return;

        UpdateConnectorScale();
	}

    public void SetToRotate()
    {
        for (int i = 0; i < RotateRenderer.Length; i++)
        {
            RotateRenderer[i].enabled = true;
        }
        

        RotatorCollider.enabled = true;

        InteractionParticle.Emit(1);
    }

    public void SetToNormalMode()
    {
        for (int i = 0; i < RotateRenderer.Length; i++)
        {
            RotateRenderer[i].enabled = false;
        }
        
        RotatorCollider.enabled = false;
    }

    public void ResetRotator()
    {
        // iTween calls UpdateConnectorScale by name on each frame of the half-second elastic move.
        // This keeps the connector following the handle even outside rotate mode.
        iTween.MoveTo(Rotator, iTween.Hash("position", RotatorStartPoint.transform.position, "time", .5f, "onUpdate", "UpdateConnectorScale", "onUpdateTarget", gameObject, "easeType", iTween.EaseType.easeOutElastic));       
    }

    public void ResetToToolbox()
    {
        InteractionParticle.Play();
        Spawner.NumAvailable++;
        Spawner.UpdateState();

        Destroy(gameObject);
    }

    void UpdateConnectorScale()
    {
        Vector3 tempV = Connector.transform.localScale;
        
        // y = current distance / starting distance * starting y * correction. For example, with a
        // starting distance of 2, a starting y of 1 and the handle now 3 away: 3/2 * 1 * 1.25 =
        // 1.875.
        tempV.y = ((Rotator.transform.position - gameObject.transform.position).magnitude / RotatorStartingDistance) * StartingScaleVal * ConnectorScaleCorrect;

        Connector.transform.localScale = tempV;
        
    }
}
