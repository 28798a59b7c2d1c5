// The host: it plays Unity's part of loading the game. It builds scene 0 (the title) and scene 1 (the
// room) as the game's scenes would hold them (no .unity files; art and audio are blank placeholders named
// after what they stand for), loads scene 0 and runs frames on the keys read from standard input.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the two scenes as methods handed to Engine.Start, then turns text commands into
/// Engine.Run calls until input ends or Engine.quit is set. Title and Room each call Shared first,
/// so both scenes hold the same sound, music, text, dialogue and curtain objects, and then add
/// their own. Every object comes from Make, which names, tags and parents it. Set fills the private
/// serialized fields through reflection, given as name-value pairs. Sprites and clips carry only a
/// name, which is what gets printed when they are shown or played.
/// </summary>
public static class Host
{
    /// <summary>
    /// Both LineupManager's characterSprites and the dialogue sprites follow this order. The
    /// dialogue list appends "hint", so it has nine entries and hint sits at index 8.
    /// </summary>
    private static readonly string[] characters = { "fluttershy", "applejack", "pinkiepie", "rarity", "rainbowdash", "derpy", "doctorhooves", "twilight" };
    private static readonly Color white = new Color(1f, 1f, 1f, 1f);
    private static readonly Color black = new Color(0f, 0f, 0f, 1f);
    private static readonly Color grey = new Color(0.5f, 0.5f, 0.5f, 1f);
    private static readonly Color yellow = new Color(1f, 0.9f, 0.3f, 1f);
    private static readonly Color purple = new Color(0.6f, 0.3f, 0.9f, 1f);

    public static void Main()
    {
        // The scenes must be registered and loaded before Play runs frames on them.
        Start();
        Play(Console.In);
    }

    public static void Start()
    {
        Engine.Start(Title, Room);
    }

    // One command a line: KEY presses it for one frame, KEY SECONDS holds it that long, wait SECONDS runs frames.
    public static void Play(TextReader commands)
    {
        string line;
        // Quit is tested before the next read, so no further line is consumed once the game has
        // quit.
        while (!Engine.quit && (line = commands.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            KeyCode key = KeyCode.None;
            // The default of one fixed step makes a bare KEY line run exactly one frame.
            float seconds = Time.fixedDeltaTime;
            if (words.Length == 0)
            {
                continue;
            }
            // The first word must be "wait" (the key stays None) or a KeyCode name, matched
            // case-insensitively. The seconds are parsed with the invariant culture, so "0.5"
            // needs a dot in any locale. Words past the second are ignored.
            if ((words[0] != "wait" && !Enum.TryParse(words[0], true, out key)) || (words.Length > 1 && !float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)))
            {
                Console.Error.WriteLine("not a command: " + line);
                continue;
            }
            // The frame count is rounded. With a 0.02 s step, "z 0.5" gives 25 frames, and
            // anything under 0.01 s gives 0 frames.
            Engine.Run((int)Math.Round(seconds / Time.fixedDeltaTime), key);
        }
    }

    private static void Title()
    {
        Shared();
        GameObject titleCanvas = Make("TitleCanvas", "TitleCanvas", null);
        GameObject flasher = Make("PressZ", "Untagged", titleCanvas);
        flasher.AddComponent<TextMeshProUGUI>().text = "Press Z";
        GameObject titleObjects = Make("TitleObjects", "Untagged", null);
        GameObject magePicture = Make("MagePicture", "Untagged", null);
        // MagePicture starts inactive; Set hands the inactive object to TitleManager.
        magePicture.SetActive(false);
        Set(Make("TitleManager", "Untagged", null).AddComponent<TitleManager>(), "flasher", flasher, "flashDelay", 0.5f, "defFadeTime", 1f,
            "baseTextColor", white, "highlightTextColour", yellow, "baseTitleObjects", titleObjects, "magePicture", magePicture);
    }

    private static void Room()
    {
        Shared();
        Make("LevelNumber", "LevelNumber", null).AddComponent<TextMeshProUGUI>();
        Make("Control", "Control", null);
        // The camera sits at z -10, behind everything else, which is at z 0.
        Make("MainCamera", "MainCamera", null).transform.position = new Vector3(0f, 0f, -10f);
        GameObject pauseCanvas = Make("PauseCanvas", "PauseCanvas", null);
        Set(pauseCanvas.AddComponent<PauseManager>(), "baseColour", grey, "highlightColour", yellow, "baseTextColour", white, "highlightTextColour", black,
            "resumeButton", Button("Resume", pauseCanvas), "titleButton", Button("Title", pauseCanvas));

        GameObject twilight = Make("Twilight", "Player", null);
        twilight.transform.position = new Vector3(-5f, 1f, 0f);
        // The sprite is a child, so TwiMovement's spriteTrans can be turned or flipped without the
        // Rigidbody2D's transform. LineupManager also gets this child as realTwiObj.
        GameObject twilightSprite = Make("TwilightSprite", "Untagged", twilight);
        twilightSprite.AddComponent<SpriteRenderer>().sprite = Art("twilight");
        twilight.AddComponent<Rigidbody2D>();
        Set(twilight.AddComponent<TwiMovement>(), "speed", 4f, "spriteTrans", twilightSprite.transform);
        // Twilight stands at y 1 and the row of objects is centred at y 2.5, with unit boxes whose
        // bottom edge is at y 2. A ray of length 1.5 straight up from her reaches that edge after
        // 1.0.
        Set(twilight.AddComponent<TwiInteraction>(), "rayDist", 1.5f);

        for (int i = 0; i < 7; i++)
        {
            // Seven ponies at x -5, -3, 1 … 7 on y -2. The tag is set after Solid, which makes
            // everything Untagged.
            Solid<PonyInteractable>("LinePone" + (i + 1), -5f + 2f * i, -2f).tag = "LinePone";
        }
        // FakeTwilight ends the row at x 9 but is not tagged LinePone, so a search for that tag
        // does not find it.
        GameObject fakeTwilight = Solid<PonyInteractable>("FakeTwilight", 9f, -2f);
        Set(Make("LineupManager", "LineupManager", null).AddComponent<LineupManager>(), "fakeTwiObject", fakeTwilight,
            "characterSprites", characters.Select(Art).ToArray(), "bloodSprite", Art("blood"), "crumbleSprite", Art("crumble"), "realTwiObj", twilightSprite);

        // Nine interactables in a row at y 2.5, from x -7 to 9 in steps of 2. Window uses the base
        // Interactable class.
        Solid<LockedDoorInteractable>("LockedDoor", -7f, 2.5f);
        Solid<BookInteractable>("Book", -5f, 2.5f);
        Solid<DresserInteractable>("Dresser", -3f, 2.5f);
        Solid<HorseHeadInteractable>("HorseHead", -1f, 2.5f);
        Solid<DoorInteractable>("Door", 1f, 2.5f);
        Solid<MirrorInteractable>("Mirror", 3f, 2.5f);
        Solid<Interactable>("Window", 5f, 2.5f);
        Solid<LadderInteractable>("Ladder", 7f, 2.5f);
        Solid<BedInteractable>("Bed", 9f, 2.5f);

        Set(Make("Manager", "Manager", null).AddComponent<Manager>(), "defFadeTime", 1f, "defTwiTime", 1f, "flashFadeTime", 0.3f, "flashPauseTime", 0.3f,
            "cameraMoveTime", 2f, "cameraReturnTime", 2f, "cameraXMovement", 20f);
    }

    // What both scenes hold: sound, music, the texts, the dialogue box and the curtains.
    private static void Shared()
    {
        GameObject sound = Make("Sound", "Sound", null);
        sound.AddComponent<AudioSource>();
        Set(sound.AddComponent<SoundManager>(), "bloodClip", Clip("blood"), "crumbleClip", Clip("crumble"), "magicClip", Clip("magic"),
            "selectClip", Clip("select"), "dialogueClip", Clip("dialogue"), "whooshClip", Clip("whoosh"));
        GameObject music = Make("Music", "Music", null);
        music.AddComponent<AudioSource>();
        Set(music.AddComponent<MusicManager>(), "tracks", new[] { Clip("title"), Clip("ending"), Clip("happy"), Clip("base") });
        Make("TextManager", "TextManager", null).AddComponent<TextManager>();

        GameObject dialogue = Make("Dialogue", "Dialogue", null);
        GameObject box = Make("DialogueBox", "Untagged", dialogue);
        box.AddComponent<Image>();
        // The box is hidden before its children are added. Text, portrait and marker are parented
        // under it, so they are also inactive in the hierarchy until it is shown.
        box.SetActive(false);
        GameObject text = Make("DialogueText", "Untagged", box);
        text.AddComponent<TextMeshProUGUI>();
        GameObject portrait = Make("Portrait", "Untagged", box);
        portrait.AddComponent<Image>();
        // nextBox, the marker, is made inline with no component of its own.
        Set(dialogue.AddComponent<DialogueBoxScript>(), "boxApparatus", box, "dialogueBox", text, "nextBox", Make("NextMarker", "Untagged", box),
            "questionMarkBox", portrait, "nextDelay", 0.3f, "regularColour", white, "altColour", black, "regularTextColour", black, "altTextColour", white,
            "sprites", characters.Append("hint").Select(Art).ToArray());

        GameObject curtains = Make("Curtains", "Curtains", null);
        // Only FrontDrop and TwilightRunning start with their renderers enabled. The other four
        // are made hidden.
        Set(curtains.AddComponent<TransitionScreen>(), "frontDrop", Drop("FrontDrop", black, true), "twiRun", Drop("TwilightRunning", white, true),
            "twiIdle", Drop("TwilightIdle", white, false), "mage", Drop("Mage", white, false), "disguisedMage", Drop("DisguisedMage", white, false),
            "midDrop", Drop("MidDrop", black, false), "purpleColour", purple);
    }

    private static GameObject Make(string name, string tag, GameObject parent)
    {
        GameObject made = new GameObject(name);
        made.tag = tag;
        // A null parent leaves the object at the root.
        made.transform.parent = parent?.transform;
        return made;
    }

    // An object Twilight can examine: on layer Interactable, with a box collider and, for ponies, a sprite.
    private static GameObject Solid<T>(string name, float x, float y) where T : Interactable, new()
    {
        GameObject made = Make(name, "Untagged", null);
        // The layer is looked up by name, so the raycast mask for "Interactable" matches it.
        made.layer = LayerMask.NameToLayer("Interactable");
        made.transform.position = new Vector3(x, y, 0f);
        made.AddComponent<BoxCollider2D>();
        made.AddComponent<T>();
        if (typeof(T) == typeof(PonyInteractable))
        {
            made.AddComponent<SpriteRenderer>();
        }
        return made;
    }

    private static GameObject Button(string name, GameObject pauseCanvas)
    {
        GameObject button = Make(name + "Button", "Untagged", pauseCanvas);
        button.AddComponent<Image>();
        Make(name + "Text", "Untagged", button).AddComponent<TextMeshProUGUI>().text = name;
        return button;
    }

    // One of the curtains' sprites: the drops, the running and idle Twilight and the mage of the endings.
    private static GameObject Drop(string name, Color colour, bool shown)
    {
        GameObject drop = Make(name, "Untagged", null);
        // Every drop starts at x 20, the same distance as the cameraXMovement passed to Manager.
        drop.transform.position = new Vector3(20f, 0f, 0f);
        SpriteRenderer spriteRenderer = drop.AddComponent<SpriteRenderer>();
        // The sprite name is lowercased, so "TwilightRunning" becomes "twilightrunning".
        spriteRenderer.sprite = Art(name.ToLowerInvariant());
        spriteRenderer.color = colour;
        spriteRenderer.enabled = shown;
        return drop;
    }

    private static Sprite Art(string name)
    {
        return new Sprite { name = name };
    }

    private static AudioClip Clip(string name)
    {
        return new AudioClip { name = name };
    }

    // Sets a component's serialized fields, as a scene file does: name, value, name, value...
    private static void Set(Component component, params object[] fields)
    {
        for (int i = 0; i < fields.Length; i += 2)
        {
            // Only non-public instance fields are found. A misspelt or public field name makes
            // GetField return null and SetValue throw. A value whose type does not fit the field
            // makes SetValue throw an ArgumentException. An odd count of arguments fails on
            // fields[i + 1].
            component.GetType().GetField((string)fields[i], BindingFlags.Instance | BindingFlags.NonPublic).SetValue(component, fields[i + 1]);
        }
    }
}
