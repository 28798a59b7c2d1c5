/*
 * Base for interactive objects: finds the tagged Manager at start and forwards Interact and Shoot
 * to it, and subclasses override either.
 */
using UnityEngine;

public class Interactable : MonoBehaviour
{
    protected Manager manager;
    private void Start()
    {
        manager = GameObject.FindWithTag("Manager").GetComponent<Manager>();
    }
    public virtual void Interact()
    {
        manager.Interact();
    }
    public virtual void Shoot()
    {
        manager.Shoot();
    }
}
