/*
 * Drives the sprites shown between scenes. A front backdrop fades over the view, the twiRun sprite
 * fades on top of it, and other sprites appear only in the ending. Start caches each renderer and
 * the opaque and transparent versions of the two fading colours, then Reset returns everything to
 * a covered screen. The public fades share one inTransition flag. The frontUp and twiUp flags
 * record whether each layer is shown, so a fade toward a state that is already reached finishes at
 * once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TransitionScreen : MonoBehaviour
{
    [SerializeField] private GameObject frontDrop;
    [SerializeField] private GameObject twiRun;
    [SerializeField] private GameObject twiIdle;
    [SerializeField] private GameObject mage;
    [SerializeField] private GameObject disguisedMage;
    [SerializeField] private GameObject midDrop;
    private SpriteRenderer frontSprite;
    private SpriteRenderer twiSprite;
    private SpriteRenderer twiIdleSprite;
    private SpriteRenderer mageSprite;
    private SpriteRenderer disguisedSprite;
    private SpriteRenderer midSprite;
    private Color frontOrig;
    private Color frontTransp;
    private Color twiOrig;
    private Color twiTransp;
    /// <summary>
    /// True while the front backdrop counts as covering the view. The fade loops run until this
    /// flag flips, so it must match the backdrop's real state.
    /// </summary>
    private bool frontUp;
    private bool twiUp;
    /// <summary>
    /// Set while any public fade is running. A call made during that time does nothing except wait
    /// one frame, so overlapping requests are dropped rather than queued.
    /// </summary>
    private bool inTransition;
    [SerializeField] private Color purpleColour;
    private Vector3 twiRunPos;
    private Vector3 twiIdlePos;

    // Start is called before the first frame update
    void Start()
    {
        frontSprite = frontDrop.GetComponent<SpriteRenderer>();
        twiSprite = twiRun.GetComponent<SpriteRenderer>();
        twiRunPos = twiRun.transform.position;
        twiIdleSprite = twiIdle.GetComponent<SpriteRenderer>();
        twiIdlePos = twiIdle.transform.position;
        mageSprite = mage.GetComponent<SpriteRenderer>();
        midSprite = midDrop.GetComponent<SpriteRenderer>();
        disguisedSprite = disguisedMage.GetComponent<SpriteRenderer>();

        frontOrig = frontSprite.color;
        frontTransp = frontOrig;
        // The same colour at zero alpha, so lerping between the two changes only the opacity.
        frontTransp.a = 0f;

        twiOrig = twiSprite.color;
        twiTransp = twiOrig;
        twiTransp.a = 0f;

        Reset();
    }

    /// <summary>
    /// Restores the covered state: opaque front, hidden twiRun sprite back at its starting
    /// position, and the ending-only sprites off. It reads values cached in Start, so calling it
    /// before Start would throw.
    /// </summary>
    public void Reset()
    {
        frontSprite.color = frontOrig;
        twiSprite.color = twiTransp;
        twiRun.transform.position = twiRunPos;
        frontUp = true;
        twiUp = false;
        inTransition = false;
        twiIdleSprite.enabled = false;
        mageSprite.enabled = false;
        disguisedSprite.enabled = false;
        midSprite.enabled = false;
    }

    public IEnumerator FadeIn(float fadeTime, bool purple)
    {
        if (!inTransition)
        {
            inTransition = true;
            yield return FrontDisappear(fadeTime, purple);
            inTransition = false;
        }

        yield return null;
    }

    public IEnumerator FadeOut(float fadeTime, bool purple)
    {
        if (!inTransition)
        {
            inTransition = true;
            yield return FrontAppear(fadeTime, purple);
            inTransition = false;
        }

        yield return null;
    }

    public IEnumerator TwiIn(float twiTime)
    {
        if (!inTransition)
        {
            inTransition = true;
            yield return TwiDisappear(twiTime);
            inTransition = false;
        }

        yield return null;
    }

    public IEnumerator TwiOut(float twiTime)
    {
        if (!inTransition)
        {
            inTransition = true;
            yield return TwiAppear(twiTime);
            inTransition = false;
        }

        yield return null;
    }

    /// <summary>
    /// Going in fades the twiRun sprite out first and then the front; going out reverses that, so
    /// the twiRun sprite appears only once the front is opaque.
    /// </summary>
    public IEnumerator FadeBoth(bool goingIn, float fadeTime, float twiTime)
    {
        if (!inTransition)
        {
            inTransition = true;
            if (goingIn)
            {
                yield return TwiDisappear(twiTime);
                yield return FrontDisappear(fadeTime, false);
            }
            else
            {
                yield return FrontAppear(fadeTime, false);
                yield return TwiAppear(twiTime);
            }
            inTransition = false;
        }

        yield return null;
    }

    /// <summary>
    /// t is elapsed time divided by fadeTime, capped at 1. For example, with fadeTime 2 and one
    /// second gone, t is 0.5 and the colour is halfway. Once t passes 1, the target is painted and
    /// the loop ends. With purple set, the fade runs from purpleColour back to the opaque original
    /// instead of to clear.
    /// </summary>
    private IEnumerator FrontDisappear(float fadeTime, bool purple)
    {
        float startTime = Time.time;
        float t;
        Color startColour = frontOrig;
        Color targetColour = frontTransp;
        if (purple)
        {
            startColour = purpleColour;
            targetColour = frontOrig;
        }

        while (frontUp)
        {
            t = (Time.time - startTime) / fadeTime;
            if (t > 1f)
            {
                t = 1f;
                frontUp = false;
            }
            frontSprite.color = Color.Lerp(startColour, targetColour, t);
            yield return new WaitForEndOfFrame();
        }
        // A purple fade ends on the opaque original, so the front is still up. Setting frontUp to
        // purple keeps the flag true in that case and false otherwise.
        frontUp = purple;
        // This also sets the right colour when frontUp was already false and the loop never ran.
        frontSprite.color = targetColour;

        yield return null;
    }

    private IEnumerator FrontAppear(float fadeTime, bool purple)
    {
        float startTime = Time.time;
        float t;
        Color targetColour = frontOrig;
        if (purple)
        {
            targetColour = purpleColour;
        }

        // The loop runs only while the front is hidden; if it is already up, the colour just snaps
        // to the target below.
        while (!frontUp)
        {
            t = (Time.time - startTime) / fadeTime;
            if (t > 1f)
            {
                t = 1f;
                frontUp = true;
            }
            // Always starts from fully transparent, whatever the colour was before.
            frontSprite.color = Color.Lerp(frontTransp, targetColour, t);
            yield return new WaitForEndOfFrame();
        }
        frontSprite.color = targetColour;

        yield return null;
    }

    private IEnumerator TwiDisappear(float twiTime)
    {
        float startTime = Time.time;
        float t;

        while (twiUp)
        {
            t = (Time.time - startTime) / twiTime;
            if (t > 1f)
            {
                t = 1f;
                twiUp = false;
            }
            twiSprite.color = Color.Lerp(twiOrig, twiTransp, t);
            yield return new WaitForEndOfFrame();
        }
        twiSprite.color = twiTransp;

        yield return null;
    }

    private IEnumerator TwiAppear(float twiTime)
    {
        float startTime = Time.time;
        float t;

        while (!twiUp)
        {
            t = (Time.time - startTime) / twiTime;
            if (t > 1f)
            {
                t = 1f;
                twiUp = true;
            }
            twiSprite.color = Color.Lerp(twiTransp, twiOrig, t);
            yield return new WaitForEndOfFrame();
        }
        twiSprite.color = twiOrig;

        yield return null;
    }

    /// <summary>
    /// Sets the ending layout at once, without fading. Both fading layers are cleared and flagged
    /// down, the idle and middle sprites are shown, and the mage appears undisguised.
    /// </summary>
    public void EndingMode()
    {
        twiSprite.color = twiTransp;
        frontSprite.color = frontTransp;
        twiUp = false;
        frontUp = false;
        twiIdleSprite.enabled = true;
        midSprite.enabled = true;
        ToggleMageDisguise(false);
    }

    public void SetTwiIdle(bool enable)
    {
        twiIdleSprite.enabled = enable;
    }

    public void KillMage()
    {
        mageSprite.enabled = false;
        disguisedSprite.enabled = false;
    }

    public void ToggleMageDisguise(bool disguised)
    {
        mageSprite.enabled = !disguised;
        disguisedSprite.enabled = disguised;
    }

    /// <summary>
    /// Moves the twiRun sprite to where the idle sprite stood and replaces the idle one with it at
    /// full opacity, so the hand-off happens in place.
    /// </summary>
    public void TwiStartRunning()
    {
        twiRun.transform.position = twiIdlePos;
        twiIdleSprite.enabled = false;
        twiSprite.color = twiOrig;
    }
}
