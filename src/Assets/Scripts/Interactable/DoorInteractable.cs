/*
 * Finds the tagged Manager at start and sends interactions to its door handler.
 */
using UnityEngine;

public class DoorInteractable : Interactable
{
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }
    public override void Interact()
    {
        manager.DoorInteract();
    }
}
