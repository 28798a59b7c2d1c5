/*
 * Casts a 2D ray from this object along the direction given by TwiMovement, limited to rayDist and
 * to the Interactable layer. Z calls Interact on the object hit and X calls Shoot. If both keys go
 * down in the same frame, only Z is handled.
 */
using UnityEngine;

public class TwiInteraction : MonoBehaviour
{
    private LayerMask interactMask;
    [SerializeField] private float rayDist;
    private TwiMovement twiMove;
    private Transform thisTrans;
    private int interactLayer;

    // Start is called before the first frame update
    void Start()
    {
        interactMask = LayerMask.GetMask("Interactable");
        interactLayer = LayerMask.NameToLayer("Interactable");
        twiMove = gameObject.GetComponent<TwiMovement>();
        thisTrans = gameObject.transform;
    }

    // Update is called once per frame
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Z))
        {
            RayC(false);
        }
        else if (Input.GetKeyDown(KeyCode.X))
        {
            RayC(true);
        }
    }

    private void RayC(bool shoot)
    {
        RaycastHit2D hit;
        // The mask makes the ray ignore every other layer, so the hit is the nearest Interactable
        // collider within rayDist.
        hit = Physics2D.Raycast(thisTrans.position, twiMove.GetDir(), rayDist, interactMask);
        if (hit)
        {
            // An interactable object is right in front of Twilight
            GameObject interactItem = hit.collider.gameObject;
            if (interactItem.layer == interactLayer)
            {
                Interactable interactScript = interactItem.GetComponent<Interactable>();
                if (!shoot)
                    interactScript.Interact();
                else
                    interactScript.Shoot();
            }
        }
    }
}
