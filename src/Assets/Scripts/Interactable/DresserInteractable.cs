/*
 * Finds the tagged Manager at start and sends interactions to its dresser handler.
 */
using UnityEngine;

public class DresserInteractable : Interactable
{
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }
    public override void Interact()
    {
        manager.DresserInteract();
    }
}
