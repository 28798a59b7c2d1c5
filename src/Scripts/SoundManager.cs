/*
 * Plays short sound effects through one AudioSource on the same object, which Start caches. Each
 * public method plays one fixed clip with PlayOneShot at a fixed volume scale, so calls that
 * overlap add their sounds together instead of cutting each other off.
 */
using UnityEngine;

public class SoundManager : MonoBehaviour
{
    private AudioSource thisSource;
    [SerializeField] private AudioClip bloodClip;
    [SerializeField] private AudioClip crumbleClip;
    [SerializeField] private AudioClip magicClip;
    [SerializeField] private AudioClip selectClip;
    [SerializeField] private AudioClip dialogueClip;
    [SerializeField] private AudioClip whooshClip;

    // Start is called before the first frame update
    void Start()
    {
        // Every play method below uses this reference, so none of them can be called before Start
        // has run.
        thisSource = gameObject.GetComponent<AudioSource>();
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void Blood()
    {
        thisSource.PlayOneShot(bloodClip, 1f);
    }
    public void Crumble()
    {
        thisSource.PlayOneShot(crumbleClip, 0.8f);
    }
    public void Magic()
    {
        thisSource.PlayOneShot(magicClip, 0.6f);
    }
    public void Select()
    {
        thisSource.PlayOneShot(selectClip, 1f);
    }
    public void Dialogue()
    {
        thisSource.PlayOneShot(dialogueClip, 1f);
    }
    public void Whoosh()
    {
        thisSource.PlayOneShot(whooshClip, 1f);
    }
}
