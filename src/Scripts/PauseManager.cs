/*
 * Highlights one of two pause-menu buttons and lets the arrow keys move between them. Start caches
 * each button's Image and child text, then paints the first state. Update flips the single
 * resumeSelected flag on Up or Down, plays the dialogue sound and repaints. Other code can read
 * the flag or reset it to the resume button.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class PauseManager : MonoBehaviour
{
    [SerializeField] private Color baseColour;
    [SerializeField] private Color highlightColour;
    [SerializeField] private Color baseTextColour;
    [SerializeField] private Color highlightTextColour;
    [SerializeField] private GameObject resumeButton;
    [SerializeField] private GameObject titleButton;
    private Image resumeImage;
    private Image titleImage;
    private TextMeshProUGUI resumeText;
    private TextMeshProUGUI titleText;
    private SoundManager soundManager;
    /// <summary>
    /// True when the resume button is highlighted and false when the title button is; UpdateColours
    /// sets the colours of both buttons from this flag alone.
    /// </summary>
    private bool resumeSelected;

    void Start()
    {
        soundManager = GameObject.FindWithTag("Sound").GetComponent<SoundManager>();
        resumeSelected = true;
        resumeImage = resumeButton.GetComponent<Image>();
        titleImage = titleButton.GetComponent<Image>();
        // Passing true also finds a TextMeshProUGUI on an inactive child.
        resumeText = resumeButton.GetComponentInChildren<TextMeshProUGUI>(true);
        titleText = titleButton.GetComponentInChildren<TextMeshProUGUI>(true);
        UpdateColours();
    }

    void Update()
    {
        // With only two buttons, Up and Down both just toggle, so either key moves the highlight
        // to the other button.
        if (Input.GetKeyDown(KeyCode.UpArrow))
        {
            resumeSelected = !resumeSelected;
            soundManager.Dialogue();
            UpdateColours();
        }
        else if (Input.GetKeyDown(KeyCode.DownArrow))
        {
            resumeSelected = !resumeSelected;
            soundManager.Dialogue();
            UpdateColours();
        }
    }

    private void UpdateColours()
    {
        if (resumeSelected)
        {
            resumeImage.color = highlightColour;
            resumeText.color = highlightTextColour;

            titleImage.color = baseColour;
            titleText.color = baseTextColour;
        }
        else
        {
            resumeImage.color = baseColour;
            resumeText.color = baseTextColour;

            titleImage.color = highlightColour;
            titleText.color = highlightTextColour;
        }
        
    }

    public bool GetResumeSelected()
    {
        return resumeSelected;
    }
    public void ResetSelection()
    {
        resumeSelected = true;
        UpdateColours();
    }
}
