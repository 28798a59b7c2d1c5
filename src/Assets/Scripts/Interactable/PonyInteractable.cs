/*
 * A lineup figure that forwards interact and shoot to the tagged LineupManager, passing along its
 * assigned id, and exposes setters for its sprite, visibility, collider and draw order.
 */
using UnityEngine;

public class PonyInteractable : Interactable
{
    int id;
    LineupManager lineup;
    SpriteRenderer thisSprite;
    BoxCollider2D thisBox;
    int defSortOrder;

    /// <summary>
    /// Because Awake runs before any Start, the setters work even when another object calls them
    /// from its own Start.
    /// </summary>
    private void Awake()
    {
        lineup = GameObject.FindWithTag("LineupManager").GetComponent<LineupManager>();
        // Every pony reports id 0 until SetID assigns one.
        id = 0;
        thisSprite = gameObject.GetComponent<SpriteRenderer>();
        thisBox = gameObject.GetComponent<BoxCollider2D>();
        // The baseline is captured once, so SetLowerRenderOrder only ever switches between it and
        // one below it, for example 5 and 4, and never drifts.
        defSortOrder = thisSprite.sortingOrder;
    }
    void Start()
    {

    }

    public override void Interact()
    {
        lineup.PoneInteract(id);
    }

    public override void Shoot()
    {
        lineup.PoneShoot(id);
    }

    public void SetID(int newId)
    {
        id = newId;
    }

    public int GetID()
    {
        return id;
    }

    public void SetSprite(Sprite newSprite)
    {
        thisSprite.sprite = newSprite;
    }

    public void SetSpriteActive(bool active)
    {
        thisSprite.enabled = active;
    }

    public void SetBoxActive(bool active)
    {
        thisBox.enabled = active;
    }

    public void SetLowerRenderOrder(bool active)
    {
        if(active)
        {
            thisSprite.sortingOrder = defSortOrder - 1;
        }
        else
        {
            thisSprite.sortingOrder = defSortOrder;
        }
    }
}
