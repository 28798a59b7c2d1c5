/*
 * Finds the tagged Manager at start and sends interactions to its book handler.
 */
using UnityEngine;

public class BookInteractable : Interactable
{
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }
    public override void Interact()
    {
        manager.BookInteract();
    }
}
