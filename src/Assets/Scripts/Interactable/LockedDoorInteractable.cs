/*
 * Finds the tagged Manager at start and sends interactions to its locked-door handler.
 */
using UnityEngine;

public class LockedDoorInteractable : Interactable
{
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }
    public override void Interact()
    {
        manager.LockedDoorInteract();
    }
}
