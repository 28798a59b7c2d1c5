/*
 * Runs the title screen. After a short delay it starts the title music and fades the curtain in,
 * while a prompt blinks. Pressing Z freezes the prompt in its highlight colour and plays a
 * scripted sequence: fade out, show the mage picture with darker music, play the intro text, fade
 * out again and load scene 1. Escape quits. The inEvent flag blocks key input while any of this
 * runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TMPro;

public class TitleManager : MonoBehaviour
{
    private GameObject titleCanvas;
    private MusicManager musicManager;
    private TextManager textManager;
    private SoundManager soundManager;
    private TransitionScreen transScreen;
    [SerializeField] private GameObject flasher;
    private TextMeshProUGUI titleFlashingText;
    private Coroutine flashRoutine;
    [SerializeField] private float flashDelay;
    [SerializeField] private float defFadeTime;
    [SerializeField] private Color baseTextColor;
    [SerializeField] private Color highlightTextColour;
    [SerializeField] private GameObject baseTitleObjects;
    [SerializeField] private GameObject magePicture;
    /// <summary>
    /// True during the startup fade and from the moment Z is pressed. Update ignores all keys while
    /// it is set, and TitleSequence never clears it, so input stays off until the scene changes.
    /// </summary>
    private bool inEvent;

    // Start is called before the first frame update
    void Start()
    {
        titleCanvas = GameObject.FindWithTag("TitleCanvas");
        musicManager = GameObject.FindWithTag("Music").GetComponent<MusicManager>();
        textManager = GameObject.FindWithTag("TextManager").GetComponent<TextManager>();
        transScreen = GameObject.FindWithTag("Curtains").GetComponent<TransitionScreen>();
        soundManager = GameObject.FindWithTag("Sound").GetComponent<SoundManager>();

        titleFlashingText = flasher.GetComponent<TextMeshProUGUI>();
        titleFlashingText.color = baseTextColor;
        // Kept so that Update can stop this endless coroutine when Z is pressed.
        flashRoutine = StartCoroutine(TitleFlash());
        baseTitleObjects.SetActive(true);
        magePicture.SetActive(false);

        inEvent = true;
        StartCoroutine(Startup());
    }

    private IEnumerator Startup()
    {
        yield return new WaitForSeconds(0.4f);
        musicManager.PlayTitle();
        yield return transScreen.FadeIn(defFadeTime, false);
        inEvent = false;
        yield return null;
    }

    // Update is called once per frame
    void Update()
    {
        if (!inEvent)
        {
            if (Input.GetKeyDown(KeyCode.Z))
            {
                inEvent = true;
                soundManager.Select();
                StopCoroutine(flashRoutine);
                // The blink may have stopped on a hidden frame, so the text is re-enabled before
                // it is recoloured.
                titleFlashingText.enabled = true;
                titleFlashingText.color = highlightTextColour;
                StartCoroutine(TitleSequence());
            }
            else if (Input.GetKeyDown(KeyCode.Escape))
            {
                Application.Quit();
            }
        }
    }

    private IEnumerator TitleFlash()
    {
        // Starts true and flips before the first wait, so the prompt is hidden for the first
        // flashDelay seconds, then shown for the next, and so on.
        bool flashOn = true;
        while (true)
        {
            flashOn = !flashOn;
            titleFlashingText.enabled = flashOn;
            yield return new WaitForSeconds(flashDelay);
        }
    }

    private IEnumerator TitleSequence()
    {
        // The music fade is not yielded, so it runs at the same time as the curtain fade.
        musicManager.FadeOut(defFadeTime);
        yield return transScreen.FadeOut(defFadeTime, false);
        baseTitleObjects.SetActive(false);
        titleCanvas.SetActive(false);
        magePicture.SetActive(true);
        yield return new WaitForSeconds(0.5f);
        musicManager.PlayDark();
        yield return transScreen.FadeIn(defFadeTime, false);
        yield return new WaitForSeconds(1f);

        // Waits here until the player has clicked through every intro line.
        yield return textManager.Intro();

        musicManager.FadeOut(defFadeTime);
        yield return transScreen.FadeOut(defFadeTime, false);
        yield return new WaitForSeconds(0.5f);
        SceneManager.LoadScene(1);
        yield return null;
    }

}
