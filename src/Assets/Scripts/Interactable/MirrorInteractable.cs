/*
 * Finds the tagged Manager at start and sends both interaction and shooting to its mirror-specific
 * handlers instead of the base ones.
 */
using UnityEngine;

public class MirrorInteractable : Interactable
{
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }

    public override void Interact()
    {
        manager.MirrorInteract();
    }

    public override void Shoot()
    {
        manager.MirrorShoot();
    }
}
