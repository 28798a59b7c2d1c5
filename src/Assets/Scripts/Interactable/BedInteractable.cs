/*
 * Finds the tagged Manager at start and sends interactions to its bed handler.
 */
using UnityEngine;

public class BedInteractable : Interactable
{
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }
    public override void Interact()
    {
        manager.BedInteract();
    }
}
