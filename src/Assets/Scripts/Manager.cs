/*
 * Runs the game loop: a level counter, and scripted sequences that chain fades, sounds, text and
 * camera moves. An inEvent flag disables player movement and interaction while any sequence or the
 * pause menu is active. Each public entry point checks inEvent, sets it, and starts a coroutine
 * that clears it at the end, so a request made while a sequence runs is dropped. Update handles
 * pausing by setting Time.timeScale to 0 and restores the earlier event state on resume. The door
 * continues to the next level, or starts one of two endings, and some shooting outcomes reset play
 * to level 1.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using TMPro;

public class Manager : MonoBehaviour
{
    Transform twiTrans;
    TwiMovement twiMove;
    TwiInteraction twiInt;
    /// <summary>
    /// While true, SetEvent keeps the player's movement and interaction components disabled.
    /// </summary>
    bool inEvent;
    TransitionScreen transScreen;
    /// <summary>
    /// Durations in seconds for the default fades, the flash effect and its hold.
    /// </summary>
    [SerializeField] float defFadeTime, defTwiTime, flashFadeTime, flashPauseTime;
    Transform cameraTrans;
    Vector3 defCameraPos;
    /// <summary>
    /// Camera pan durations for the outward and return moves, and the x offset of the pan target.
    /// </summary>
    [SerializeField] float cameraMoveTime, cameraReturnTime, cameraXMovement;
    Vector3 cameraTargetPos;
    GameObject pauseCanvas;
    bool paused;
    /// <summary>
    /// Holds inEvent as it was when the game paused, so resuming restores it instead of always
    /// enabling input.
    /// </summary>
    bool pausedInEvent;
    TextMeshProUGUI levelText;
    GameObject controlCanvas;
    /// <summary>
    /// Starts at 1, rises by one for each solved door, and DoorInteract treats 7 as the final
    /// level.
    /// </summary>
    int level;
    TextManager textManager;
    LineupManager lineupManager;
    MusicManager musicManager;
    PauseManager pauseManager;
    SoundManager soundManager;

    void Start()
    {
        GameObject twi = GameObject.FindWithTag("Player");
        twiTrans = twi.transform;
        twiMove = twi.GetComponent<TwiMovement>();
        twiInt = twi.GetComponent<TwiInteraction>();
        textManager = GameObject.FindWithTag("TextManager").GetComponent<TextManager>();
        lineupManager = GameObject.FindWithTag("LineupManager").GetComponent<LineupManager>();
        musicManager = GameObject.FindWithTag("Music").GetComponent<MusicManager>();
        transScreen = GameObject.FindWithTag("Curtains").GetComponent<TransitionScreen>();
        levelText = GameObject.FindWithTag("LevelNumber").GetComponent<TextMeshProUGUI>();
        soundManager = GameObject.FindWithTag("Sound").GetComponent<SoundManager>();
        controlCanvas = GameObject.FindWithTag("Control");
        level = 1;
        cameraTrans = GameObject.FindWithTag("MainCamera").transform;
        // The target is the default position moved along x only; for example, x 0 with
        // cameraXMovement 10 gives x 10.
        defCameraPos = cameraTrans.position;
        cameraTargetPos = defCameraPos;
        cameraTargetPos.x += cameraXMovement;
        pauseCanvas = GameObject.FindWithTag("PauseCanvas");
        pauseManager = pauseCanvas.GetComponent<PauseManager>();
        // Kept hidden until Escape opens it.
        pauseCanvas.SetActive(false);
        paused = false;
        // Blocks input from the first frame until FirstStart has shown the help text.
        SetEvent(true);
        StartCoroutine(FirstStart());
    }

    IEnumerator FirstStart()
    {
        // The start order of objects is not fixed, so waiting past the first frame makes sure the
        // other managers have run their own Start before this uses them.
        yield return new WaitForSeconds(0.4f);
        ResetPlayer();
        controlCanvas.SetActive(true);
        lineupManager.ResetLineup(level);
        levelText.text = level.ToString();
        musicManager.PlayBase();
        yield return transScreen.FadeIn(defFadeTime, false);
        // Input stays disabled until the help text finishes, because SetEvent(false) comes after
        // it.
        yield return textManager.Help();
        SetEvent(false);
        yield return null;
    }

    /// <summary>
    /// The common way back into play after a fade-out: it rebuilds the lineup for the current
    /// level, fades in, and only then clears inEvent.
    /// </summary>
    IEnumerator ResetLevel()
    {
        ResetPlayer();
        lineupManager.ResetLineup(level);
        controlCanvas.SetActive(true);
        levelText.text = level.ToString();
        yield return transScreen.FadeIn(defFadeTime, false);
        SetEvent(false);
        yield return null;
    }

    void Update()
    {
        // Escape toggles pause. On resume it restores the saved event state and sets timeScale
        // back to 1.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            soundManager.Select();
            if (paused)
            {
                SetEvent(pausedInEvent);
                paused = false;
                pauseCanvas.SetActive(false);
                Time.timeScale = 1;
            }
            else
            {
                // Saved before SetEvent(true) overwrites it, so a pause taken during a sequence
                // does not release input when play resumes.
                pausedInEvent = inEvent;
                SetEvent(true);
                paused = true;
                pauseCanvas.SetActive(true);
                pauseManager.ResetSelection();
                // timeScale 0 freezes WaitForSeconds and Time.time, so any running sequence or
                // camera pan waits, while Update keeps reading keys.
                Time.timeScale = 0;
            }
        }
        if (paused)
        {
            // While paused, X always resumes, and Z either resumes or leaves, depending on the
            // pause menu's selection.
            if (Input.GetKeyDown(KeyCode.X))
            {
                soundManager.Select();
                SetEvent(pausedInEvent);
                paused = false;
                pauseCanvas.SetActive(false);
                Time.timeScale = 1;
            }
            else if(Input.GetKeyDown(KeyCode.Z))
            {
                soundManager.Select();
                if (!pauseManager.GetResumeSelected())
                {
                    // Time.timeScale is global and outlives the scene load, so it is restored
                    // before going to scene 0.
                    Time.timeScale = 1;
                    SceneManager.LoadScene(0);
                }
                else
                {
                    SetEvent(pausedInEvent);
                    paused = false;
                    pauseCanvas.SetActive(false);
                    Time.timeScale = 1;
                }
            }
        }
        else
        {
            // Help is only offered outside events. The paused branch never reaches this, because
            // pausing also sets inEvent.
            if (Input.GetKeyDown(KeyCode.P) && !inEvent)
            {
                SetEvent(true);
                StartCoroutine(Helping());
            }
        }
    }

    /// <summary>
    /// The base handlers only log, and only outside events.
    /// </summary>
    public void Interact()
    {
        if (!inEvent)
        {
            Debug.Log("interacted!");
        }
    }

    public void Shoot()
    {
        if (!inEvent)
        {
            Debug.Log("shot!");
        }
    }

    /// <summary>
    /// Moves the player to the fixed spawn point (-5, 1), keeps its z, and turns it to face down.
    /// </summary>
    void ResetPlayer()
    {
        Vector3 pos = twiTrans.position;
        pos.x = -5.0f;
        pos.y = 1.0f;
        twiTrans.position = pos;
        twiMove.FaceDown();
    }

    /// <summary>
    /// The one place inEvent changes, so the flag and the player's enabled components stay in step.
    /// </summary>
    void SetEvent(bool enb)
    {
        inEvent = enb;
        twiMove.enabled = !enb;
        twiInt.enabled = !enb;
    }

    public int GetLevel()
    {
        return level;
    }

    /// <summary>
    /// Same guard as the other entry points: the first request starts the coroutine, and any
    /// request made before that coroutine clears inEvent is ignored.
    /// </summary>
    public void PonyInteract(int charID, int scriptID, bool fake)
    {
        if (!inEvent)
        {
            SetEvent(true);
            StartCoroutine(PonyInteracting(charID, scriptID, fake));
        }
    }

    IEnumerator PonyInteracting(int charID, int scriptID, bool fake)
    {
        yield return textManager.Pony(charID, scriptID, fake);
        SetEvent(false);
        yield return null;
    }

    public void PonyShoot(int lineID, bool fake, bool isTwi)
    {
        if (!inEvent)
        {
            SetEvent(true);
            StartCoroutine(PonyShooting(lineID, fake, isTwi));
        }
    }

    /// <summary>
    /// Flashes the screen and then takes one of three paths. If isTwi is set, only text is shown.
    /// If fake is set, the pony's effects are removed and play goes on. Otherwise play is reset to
    /// level 1.
    /// </summary>
    IEnumerator PonyShooting(int lineID, bool fake, bool isTwi)
    {
        soundManager.Magic();
        yield return transScreen.FadeOut(flashFadeTime, true);
        yield return new WaitForSeconds(flashPauseTime);
        // This path changes nothing in the lineup. It fades back, waits 0.3 s, shows the line's
        // text and returns input.
        if(isTwi)
        {
            yield return transScreen.FadeIn(flashFadeTime, true);
            yield return new WaitForSeconds(flashPauseTime);
            yield return transScreen.FadeIn(flashFadeTime, false);
            yield return new WaitForSeconds(0.3f);
            yield return textManager.Pony(lineID, 0, fake);
            SetEvent(false);
            yield break;
        }
        // Runs while the screen is faded out, before any fade back in.
        lineupManager.KillPoneEffects(lineID);
        if (fake)
        {
            soundManager.Crumble();
            yield return transScreen.FadeIn(flashFadeTime, true);
            yield return new WaitForSeconds(flashPauseTime);
            yield return transScreen.FadeIn(flashFadeTime, false);
            SetEvent(false);
            yield return null;
        }
        else
        {
            soundManager.Blood();
            yield return transScreen.FadeIn(flashFadeTime, true);
            yield return new WaitForSeconds(flashPauseTime);
            yield return transScreen.FadeIn(flashFadeTime, false);
            // Waits for the 1 s music fade before the screen fades out.
            musicManager.FadeOut(1.0f);
            yield return new WaitForSeconds(1.0f);
            yield return transScreen.FadeOut(1.0f, false);
            // Set back to 1 before ResetLevel, so the lineup is rebuilt for level 1. ResetLevel
            // also clears inEvent.
            level = 1;
            musicManager.PlayBase();
            yield return ResetLevel();
            yield return null;
        }
    }

    /// <summary>
    /// Each of the following text coroutines runs to completion before SetEvent(false) returns
    /// input.
    /// </summary>
    IEnumerator Helping()
    {
        yield return textManager.Help();
        SetEvent(false);
        yield return null;
    }

    public void BookInteract()
    {
        if (!inEvent)
        {
            SetEvent(true);
            StartCoroutine(BookInteracting());
        }
    }

    IEnumerator BookInteracting()
    {
        yield return textManager.Book();
        SetEvent(false);
        yield return null;
    }

    public void DresserInteract()
    {
        if (!inEvent)
        {
            SetEvent(true);
            StartCoroutine(DresserInteracting());
        }
    }

    IEnumerator DresserInteracting()
    {
        yield return textManager.Dresser();
        SetEvent(false);
        yield return null;
    }

    public void LockedDoorInteract()
    {
        if (!inEvent)
        {
            SetEvent(true);
            StartCoroutine(LockedDoorInteracting());
        }
    }

    IEnumerator LockedDoorInteracting()
    {
        yield return textManager.LockedDoor();
        SetEvent(false);
        yield return null;
    }

    public void HorseHeadInteract()
    {
        if (!inEvent)
        {
            SetEvent(true);
            StartCoroutine(HorseHeadInteracting());
        }
    }

    IEnumerator HorseHeadInteracting()
    {
        yield return textManager.HorseHead();
        SetEvent(false);
        yield return null;
    }

    public void BedInteract()
    {
        if(!inEvent)
        {
            SetEvent(true);
            StartCoroutine(BedInteracting());
        }
    }

    IEnumerator BedInteracting()
    {
        yield return textManager.Bed();
        SetEvent(false);
        yield return null;
    }

    public void LadderInteract()
    {
        if(!inEvent)
        {
            SetEvent(true);
            StartCoroutine(LadderInteracting());
        }
    }

    IEnumerator LadderInteracting()
    {
        yield return textManager.Ladder();
        SetEvent(false);
        yield return null;
    }

    public void MirrorInteract()
    {
        if (!inEvent)
        {
            SetEvent(true);
            StartCoroutine(MirrorInteracting());
        }
    }

    public void MirrorShoot()
    {
        if (!inEvent)
        {
            SetEvent(true);
            StartCoroutine(MirrorShooting());
        }
    }

    IEnumerator MirrorInteracting()
    {
        yield return textManager.Mirror();
        SetEvent(false);
        yield return null;
    }

    /// <summary>
    /// The lineup's GetTwiSolved result picks the path. When it is true, play resets to level 1;
    /// otherwise KillTwi runs and play continues at the same level.
    /// </summary>
    IEnumerator MirrorShooting()
    {
        soundManager.Magic();
        yield return transScreen.FadeOut(flashFadeTime, true);
        yield return new WaitForSeconds(flashPauseTime);
        if (lineupManager.GetTwiSolved())
        {
            soundManager.Blood();
            lineupManager.RealTwiSpriteKill();
            yield return transScreen.FadeIn(flashFadeTime, true);
            musicManager.FadeOut(1.0f);
            yield return new WaitForSeconds(1.0f);
            yield return transScreen.FadeIn(2.0f, false);
            yield return new WaitForSeconds(1f);
            
            yield return transScreen.FadeOut(1.0f, false);
            // Restored while the screen is faded out, before ResetLevel fades back in.
            lineupManager.RealTwiSpriteReset();
            level = 1;
            musicManager.PlayBase();
            yield return ResetLevel();
            yield return null;
        }
        else
        {
            soundManager.Crumble();
            lineupManager.KillTwi();
            yield return transScreen.FadeIn(flashFadeTime, true);
            yield return new WaitForSeconds(flashPauseTime);
            yield return transScreen.FadeIn(flashFadeTime, false);
            SetEvent(false);
            yield return null;
        }
    }

    /// <summary>
    /// Mode 0 continues, mode 1 is chosen when the lineup is unsolved, and mode 2 when it is solved
    /// on level 7. For example, solving level 3 gives mode 0 and moves on to level 4. An unsolved
    /// lineup gives mode 1 even on level 7.
    /// </summary>
    public void DoorInteract()
    {
        if (!inEvent)
        {
            SetEvent(true);
            int mode = 0;
            if (!lineupManager.Solved())
            {
                //locked
                mode = 1;
            }
            else if (level == 7)
            {
                //end of game
                mode = 2;
            }
            else
            {
                //continue
            }
            StartCoroutine(DoorRoutine(mode));
        }
    }

    IEnumerator DoorRoutine(int mode)
    {
        soundManager.Whoosh();
        yield return transScreen.FadeBoth(false, defFadeTime, defTwiTime);
        yield return new WaitForSeconds(1.0f);
        // The player is moved while the screen is covered, so the jump is not seen.
        ResetPlayer();
        if (mode == 0)
        {
            // The increment happens before ResetLevel, which reads level to rebuild the lineup and
            // set the level text.
            level++;
            yield return transScreen.TwiIn(defTwiTime);
            yield return ResetLevel();
        }
        else if (mode == 1)
        {
            yield return EndingSequence(mode);
        }
        else
        {
            yield return EndingSequence(mode);
        }
        yield return null;
    }

    /// <summary>
    /// Pans the camera out to cameraTargetPos and back with the controls hidden, then runs the bad
    /// or good ending depending on mode.
    /// </summary>
    IEnumerator EndingSequence(int mode)
    {
        bool inPlace = false;
        float startTime = Time.time;
        musicManager.FadeOut(2.0f);
        controlCanvas.SetActive(false);
        while(!inPlace)
        {
            // This is the fraction of the pan that has elapsed. For example, with cameraMoveTime 2
            // and 1 s passed, val is 0.5, which puts the camera halfway.
            float val = (Time.time - startTime) / cameraMoveTime;
            // Clamping to 1 makes the last frame land exactly on the target and ends the loop.
            if (val > 1.0f)
            {
                val = 1.0f;
                inPlace = true;
            }
            cameraTrans.position = Vector3.Lerp(defCameraPos, cameraTargetPos, val);
            // Yields once per frame, so the camera moves one step each frame. Because val uses
            // Time.time, the pan halts while the game is paused.
            yield return new WaitForEndOfFrame();
        }
        // Switched between the two pans, while the camera is at its farthest point.
        transScreen.EndingMode();
        inPlace = false;
        startTime = Time.time;
        while (!inPlace)
        {
            float val = (Time.time - startTime) / cameraReturnTime;
            if (val > 1.0f)
            {
                val = 1.0f;
                inPlace = true;
            }
            cameraTrans.position = Vector3.Lerp(cameraTargetPos, defCameraPos, val);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(2.0f);
        if (mode == 1)
        {
            // Reset before BadEnd, because BadEnd ends in ResetLevel, which rebuilds the lineup
            // for level 1.
            level = 1;
            yield return BadEnd();
        }
        else
        {
            yield return GoodEnd();
        }
        yield return null;
    }

    /// <summary>
    /// A scripted sequence that ends by calling transScreen.Reset and then ResetLevel, which clears
    /// inEvent and returns play at level 1.
    /// </summary>
    IEnumerator BadEnd()
    {
        //WHOOSH
        soundManager.Whoosh();
        yield return transScreen.FadeOut(flashFadeTime, false);
        transScreen.ToggleMageDisguise(true);
        yield return new WaitForSeconds(flashPauseTime);
        yield return transScreen.FadeIn(flashFadeTime, false);
        yield return new WaitForSeconds(2.0f);
        //WHOOSH
        soundManager.Whoosh();
        yield return transScreen.FadeOut(flashFadeTime, false);
        yield return new WaitForSeconds(flashPauseTime);
        yield return new WaitForSeconds(0.5f);
        //BLOOD
        soundManager.Blood();
        yield return new WaitForSeconds(0.5f);
        // Changed while the screen is faded out, so the change shows when the next fade-in
        // completes.
        transScreen.SetTwiIdle(false);
        yield return transScreen.FadeIn(defFadeTime, false);
        yield return new WaitForSeconds(1.5f);
        yield return transScreen.FadeOut(defFadeTime, false);
        yield return new WaitForSeconds(0.5f);
        transScreen.Reset();
        musicManager.PlayBase();
        yield return ResetLevel();
        yield return null;
    }

    /// <summary>
    /// A scripted sequence that never clears inEvent. It ends by loading scene 0, so input stays
    /// disabled until then.
    /// </summary>
    IEnumerator GoodEnd()
    {
        //WHOOSH
        soundManager.Whoosh();
        yield return transScreen.FadeOut(flashFadeTime, false);
        yield return new WaitForSeconds(flashPauseTime);
        yield return transScreen.FadeIn(flashFadeTime, false);
        yield return new WaitForSeconds(2.0f);
        //WHOOSH
        soundManager.Whoosh();
        yield return transScreen.FadeOut(flashFadeTime, false);
        yield return new WaitForSeconds(flashPauseTime);
        yield return transScreen.FadeIn(flashFadeTime, false);
        yield return new WaitForSeconds(3.0f);
        //MAGIC
        soundManager.Magic();
        yield return transScreen.FadeOut(flashFadeTime, true);
        yield return new WaitForSeconds(flashPauseTime);
        //CRUMBLE
        soundManager.Crumble();
        transScreen.KillMage();
        yield return transScreen.FadeIn(flashFadeTime, true);
        yield return new WaitForSeconds(1.0f);
        yield return transScreen.FadeIn(2.0f, false);
        yield return new WaitForSeconds(1.0f);
        musicManager.PlayEnding();
        transScreen.TwiStartRunning();
        bool inPlace = false;
        float startTime = Time.time;
        // The same outward pan as EndingSequence's first loop, but timed with cameraReturnTime,
        // and the camera is not moved back afterward.
        while (!inPlace)
        {
            float val = (Time.time - startTime) / cameraReturnTime;
            if (val > 1.0f)
            {
                val = 1.0f;
                inPlace = true;
            }
            cameraTrans.position = Vector3.Lerp(defCameraPos, cameraTargetPos, val);
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForSeconds(1.0f);
        // Waits for the victory text to finish before the music fades and the scene loads.
        yield return textManager.Victory();
        musicManager.FadeOut(1.0f);
        yield return new WaitForSeconds(1.0f);
        SceneManager.LoadScene(0);
        yield return null;
    }
}
