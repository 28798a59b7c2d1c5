/*
 * Finds the tagged Manager at start and sends interactions to its ladder handler.
 */
using UnityEngine;

public class LadderInteractable : Interactable
{
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }
    public override void Interact()
    {
        manager.LadderInteract();
    }
}
