/*
 * Shows a dialogue panel with the given text, plays a sound, and reveals a "next" indicator only
 * after a delay. OpenBox is a coroutine that callers run or yield on, and its inRoutine flag makes
 * a second OpenBox exit at once and makes CloseBox ignore requests until the delay ends. Start
 * must run before the other methods, since it caches the image, text and sound references they
 * use.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DialogueBoxScript : MonoBehaviour
{
    [SerializeField] GameObject boxApparatus;
    [SerializeField] GameObject dialogueBox;
    [SerializeField] GameObject nextBox;
    [SerializeField] GameObject questionMarkBox;
    [SerializeField] float nextDelay;
    /// <summary>
    /// Start applies only regularColour to the box; the text keeps its own colour until one of the
    /// colour setters runs.
    /// </summary>
    [SerializeField] Color regularColour, altColour, regularTextColour, altTextColour;
    /// <summary>
    /// SetSprite indexes this directly, so an index outside its length throws.
    /// </summary>
    [SerializeField] Sprite[] sprites;
    Image boxImage;
    TextMeshProUGUI dialogueText;
    Image questionImg;
    bool active;
    /// <summary>
    /// True from the moment OpenBox sets the text until the next indicator appears.
    /// </summary>
    bool inRoutine;
    SoundManager soundManager;

    void Start()
    {
        soundManager = GameObject.FindWithTag("Sound").GetComponent<SoundManager>();
        boxImage = boxApparatus.GetComponent<Image>();
        questionImg = questionMarkBox.GetComponent<Image>();
        boxImage.color = regularColour;
        boxApparatus.SetActive(false);
        active = false;
        inRoutine = false;
        dialogueText = dialogueBox.GetComponent<TextMeshProUGUI>();
    }

    public IEnumerator OpenBox(string givenText)
    {
        // A second call made during the wait is dropped, so its text is never shown.
        if (inRoutine)
        {
            yield break;
        }
        inRoutine = true;
        if (!active)
        {
            active = true;
            boxApparatus.SetActive(true);
        }
        soundManager.Dialogue();
        // Hidden so it reappears only after nextDelay, for example 0.5 s after the text changes.
        nextBox.SetActive(false);
        dialogueText.text = givenText;
        // WaitForSeconds uses scaled time, so this wait stalls while Time.timeScale is 0.
        yield return new WaitForSeconds(nextDelay);
        nextBox.SetActive(true);
        inRoutine = false;
        yield return null;
    }
    public void SetRegularColour()
    {
        boxImage.color = regularColour;
        dialogueText.color = regularTextColour;
    }
    public void SetAlternateColour()
    {
        boxImage.color = altColour;
        dialogueText.color = altTextColour;
    }
    public void CloseBox()
    {
        // A close request during the wait is ignored, not queued, so the box stays open.
        if (!inRoutine)
        {
            soundManager.Dialogue();
            active = false;
            boxApparatus.SetActive(false);
        }
    }

    public void SetSprite(int i)
    {
        questionImg.sprite = sprites[i];
    }
}
