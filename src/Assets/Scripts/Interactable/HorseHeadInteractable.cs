/*
 * Finds the tagged Manager at start and sends interactions to its horse-head handler.
 */
using UnityEngine;

public class HorseHeadInteractable : Interactable
{
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }
    public override void Interact()
    {
        manager.HorseHeadInteract();
    }
}
