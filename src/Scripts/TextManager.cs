/*
 * Holds the game's dialogue lines and shows them through the dialogue box found by tag. Start
 * fills a table of per-character lines. Each public coroutine sets the box's colour and sprite,
 * shows one or more lines through PutText, which waits for a Z press after each line, and then
 * closes the box. Callers run these with StartCoroutine or yield them from another coroutine, and
 * only after Start has run, because both the box reference and the table are set there.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TextManager : MonoBehaviour
{
    private DialogueBoxScript dialogue;
    /// <summary>
    /// Set to 5 in Start. It sizes the table's second dimension and is also the exclusive upper
    /// bound of the random line index in Pony, so it must not exceed the length of the line arrays,
    /// which hold five entries each.
    /// </summary>
    private int dialogueCount;
    /// <summary>
    /// Indexed as [charID, version][scriptID]. The first index is the charID passed to Pony, from 0
    /// to 7. The second is 0 when the pony is real and 1 when it is fake. The inner array holds the
    /// lines. Only versions 0 and 1 are filled; the other second-index slots stay null.
    /// </summary>
    private string[,][] horseWords;

    // Start is called before the first frame update
    void Start()
    {
        dialogue = GameObject.FindWithTag("Dialogue").GetComponent<DialogueBoxScript>();
        // Must be assigned before the allocation below, which reads it.
        dialogueCount = 5;

        // Eight rows, one for each charID that Pony accepts; a charID outside 0 to 7 makes the
        // lookup in Pony throw.
        horseWords = new string[8, dialogueCount][];
        // Each charID gets a pair of arrays: version 0 is read when Pony's fake argument is false,
        // and version 1 when it is true.
        horseWords[0, 0] = new string[] {
            "Oh, I hope my animals are all OK...", 
            "I bet Rainbow Dash isn't feeling very scared right now.", 
            "I hadn't seen Angel Bunny for a while before I woke up here.\nI hope he's all right...",
            "Eep!\nDid you hear something scratching in the walls!?",
            "Um, Twilight? I can fly up and get you a book, since I know you can't really use the ladder."
            };

        horseWords[0, 1] = new string[] {
            "The animals?  We have bigger things to worry about right now.",
            "A scratching noise?\nIt's probably just a friendly critter. This whole place is cozy!",
            "I hadn't seen Angel Rabbit for a while before I woke up here.\nI hope he's all right...",
            "I bet Rainbow Crash isn't feeling very scared right now.",
            "Fly up and get you a book? There's a ladder right there."
        };

        horseWords[1, 0] = new string[] {
            "What in Equestria is gonna' happen to all my apples!?", 
            "I never shoulda' left Apple Bloom all by herself...", 
            "I can't wait to get back to the farm and see Granny Smith.", 
            "I'm right worried about Sweet Apple Acres.", 
            "That there statue's always reminded me of my cousin, Cosmic Crisp.\nHe always has his head up in space."
        };

        horseWords[1, 1] = new string[]
        {
            "I can't wait to get back to the farm and see Aunty Smith.",
            "You seem tired, Twi.\nWhy don't you lie down for a spell? Probably nothin' bad'll happen.",
            "I never shoulda' left Apple Blossom all by herself...", 
            "I don't know if Sweet Apple Orchards can stay afloat in this mess.",
            "Oranges?\nOf course there ain't anypony in the Apple family named 'Orange'!"
        };

        horseWords[2, 0] = new string[] {
            "I've woken up in strange places after parties, but never anywhere like this!", 
            "Ooh!\nDo you think we'll see any other Pinkie Pies down here?", 
            "After this is over, wanna' come down to Sugarcube Corner?", 
            "How can I know you're the REAL Twilight Sparkle?", 
            "Don't tell Rarity, but I'm the one who got strawberry jam on her sweater."
        };

        horseWords[2, 1] = new string[] {
            "There's a stain on Rarity's sweater?\nDon't look at me! Talk to Applejohn over there!",
            "Get you that book up there?\nSilly Twilight! I've never heard of anything like suction cup horseshoes!",
            "After this is over, wanna' come down to Sugarcube Sweet Shoppe?", 
            "How can I know you're the REAL Twilight Twinkle?",
            "I've got sisters back on the rock farm.\nI wonder if they're both OK..."
        };

        horseWords[3, 0] = new string[] {
            "This place is just filled with dirt!\nIt's already stained my new cashmere sweater.", 
            "That window is far too reflective.\nI was using my horn to cast some light, and I nearly blinded myself with magic!", 
            "My cat, Opalescence, is such a diva.\nI hope she's doing all right.", 
            "I'm afraid the 'Element of Generosity' won't be of much use down here.",
            "Sweetie Belle is such a mischievous little filly.\nI hope she hasn't gotten herself into any trouble."
        };

        horseWords[3, 1] = new string[] {
            "A red dot on my white cashmere sweater? What are you talking about?\nYou must be feeling dizzy. Do you happen to see any other red dots?",
            "Darling!\nHello, darling.\nHave you darlinged yet, today?\nSo many darlings...", 
            "My cat, Opaline, is such a diva.\nI hope she's doing all right.", 
            "I'm afraid the 'Element of Inspiration' won't be of much use down here.",
            "Sweetie Belle is such a mischievous little colt.\nI hope he hasn't gotten himself into any trouble."
        };

        horseWords[4, 0] = new string[] {
            "Ugh!\nI need to stretch my wings without a bunch of phonies staring at me!", 
            "Twi, you gotta' stop touching me like that!\nI'm kinda' on edge, right now.", 
            "Don't tell Fluttershy, but this place gives me the creeps.", 
            "That shiny window on the wall behind us is perfect for admiring my awesome self.", 
            "I wonder how they're doing in Cloudsdale.\nHope they're alright..."
        };

        horseWords[4, 1] = new string[] {
            "I seem relaxed?\nYou know Rainbow Dash is too cool to freak out!\nIn fact, I could take a nap right about now.",
            "I wonder how they're doing in Cloudsdell.\nHope they're alright...", 
            "Don't tell Flutterguy, but this place gives me the creeps.", 
            "I'd do anything for a slice of pie and a cup of cider, right now.", 
            "Rainbow 'Crash'?\nHeheh, I guess I CAN be a little clumsy sometimes."
        };

        horseWords[5, 0] = new string[] {
            "You hear that noise too?\nI was getting worried that it's not just my ears that are broken...", 
            "I just started at the post office a little while ago.\nI used to work as a deliverymare, before they fired me...", 
            "Derpy Hooves, the original bubble butt!\nI don't know why ponies call me that.", 
            "Muffins? You have some?\nOh, you were asking ME?", 
            "What went wrong? I just don't know..."
        };

        horseWords[5, 1] = new string[] {
            "Of course I love muffins!\nMy son likes them, too!", 
            "Both my eyes are straight?\nUh, yeah.  Isn't that how all eyes are?", 
            "Ditzy Doo, at your service!\nNorth? At least it's not west!", 
            "Muffins? They used to call me that.\nWhat a great name!", 
            "What went wrong? Nothing's wrong.\nI know for certain nothing's wrong.\nWhy would anything be wrong?"
        };

        horseWords[6, 0] = new string[] {
            "Dr. Hooves, at your service.\nSome call me Time Turner.", 
            "In space, there are clouds of gas and dust of all shapes.\nAre there any which look like a head? Yes, I've visited one like that.", 
            "Time ...Twister?\nNever heard of him.", 
            "I have some VERY important time-travel experiments to get back to.", 
            "This labyrinth seems to utilise some form of spatial manipuation."
        };
        horseWords[6, 1] = new string[] {
            "What kind of doctor?\nUh, gynecologist.", 
            "Time Twister?\nSome ponies call me that, but I prefer 'Dr. Hooves'.", 
            "A time traveller? Preposterous!\nNext you'll say I'm 'referencing something'.", 
            "In space, there are clouds of gas and dust of all shapes.\nAre there any which look like a head? No, I haven't seen any like that.", 
            "'Fanon'? Dr. Whooves is totally canon!\nHe had a speaking role in S5E9 'Slice of Life'!\nI mean, uh ... I'm a real pony."
        };

        // For charID 7, Pony ignores the scriptID it is given and draws a random index, so any of
        // these five lines can appear.
        horseWords[7, 0] = new string[] {
            "Hahaha-snrk-ha-hah!\nWhat kind of a spell is that?\nIt tickles!", 
            "Princess Celestia taught me to always be careful with magic.\nIt's not hard to hurt yourself with it!", 
            "Careful where you point your horn!\nMagic will bounce off anything reflective right back at you.", 
            "That spell is only for the lowest level unicorns!\nIt'll bounce right off me.", 
            "AH! My eye!\nCareful, you nearly blinded me!"
        };
        // The fake version for charID 7 is also chosen at random, in the same way.
        horseWords[7, 1] = new string[] {
            "What a peculiar maze... I'm seeing doubles of myself.\nIs there a mirror hidden around here?", 
            "Mind if I ask you a few questions?\nNo? Suspicious...", 
            "I'm Princess Celestia will want to hear about this, but Spike's nowhere around.\nIf only I had a magic mirror...", 
            "YOU want to do an experiment on ME? That's a first for anypony.\nIt's like I'm talking to my own reflection!", 
            "You're me? But I'm me too.\nHow can there be two 'me's?\nIt's not scientifically possible. YOU are not scientifically possible!"
        };
    }

    /// <summary>
    /// Shows one line and waits for the player. It yields the box's OpenBox coroutine, so the wait
    /// for Z starts only after that finishes, and then it checks the key once per frame.
    /// </summary>
    private IEnumerator PutText(string text)
    {
        yield return dialogue.OpenBox(text);
        while (!Input.GetKeyDown(KeyCode.Z))
        {
            yield return null;
        }
        // Waiting one more frame means the caller resumes only after the frame in which Z went
        // down, so GetKeyDown no longer reports that press when the next step runs.
        yield return null;
    }

    /// <summary>
    /// The object descriptions from here through Help all follow one pattern: regular colour,
    /// sprite 8, a fixed sequence of lines that each wait for Z, then CloseBox after the last line.
    /// Because CloseBox is called only once, the box stays up between the lines of one description.
    /// </summary>
    public IEnumerator Book()
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(8);
        yield return PutText("(There's a book on time dilation and quantum mechanics on the table.)");
        yield return PutText("(You saw the doctor skimming through it earlier.)");
        dialogue.CloseBox();
        yield return null;
    }

    public IEnumerator Dresser()
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(8);
        yield return PutText("(Inside the dresser, there's a white cashmere sweater stained with a miniscule red dot.)");
        yield return PutText("(How horrid! It probably wouldn't sell for more than 85 bits.)");
        dialogue.CloseBox();
        yield return null;
    }

    public IEnumerator LockedDoor()
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(8);
        yield return PutText("(The door is locked.)");
        yield return PutText("(You hear something scratching behind it.)");
        dialogue.CloseBox();
        yield return null;
    }

    public IEnumerator Mirror()
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(8);
        yield return PutText("(You see yourself!)");
        yield return PutText("(Or, at least, something that looks a lot like you.)");
        dialogue.CloseBox();
        yield return null;
    }

    public IEnumerator HorseHead()
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(8);
        yield return PutText("(It's a horse's head.)");
        yield return PutText("(It reminds you of a nebula.)");
        dialogue.CloseBox();
        yield return null;
    }

    public IEnumerator Bed()
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(8);
        yield return PutText("(It looks like your bed, but you know better.)");
        yield return PutText("(You know better than to fall asleep in a place like this.)");
        dialogue.CloseBox();
        yield return null;
    }

    public IEnumerator Ladder()
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(8);
        yield return PutText("(You can't climb the ladder, on account of your hooves.)");
        yield return PutText("(How do earth ponies climb up walls, anyway?");
        dialogue.CloseBox();
        yield return null;
    }

    /// <summary>
    /// Shows four lines instead of two; the last one lists the controls, with its two parts on
    /// separate lines.
    /// </summary>
    public IEnumerator Help()
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(8);
        yield return PutText("(You (Twilight) need to destroy every fascimile before you move to the next floor.)");
        yield return PutText("(But be careful not to harm any of your true, true friends.)");
        yield return PutText("(Try looking around the room for hints if you're stuck.)");
        yield return PutText("(Z: Interact, X: Magic\nMake it through 7 levels to escape!)");
        dialogue.CloseBox();
        yield return null;
    }

    /// <summary>
    /// Shows a single line for one character, then closes the box. The sprite comes from charID,
    /// and the line from horseWords[charID, fake ? 1 : 0][scriptID], so charID must be from 0 to 7
    /// and scriptID from 0 to 4. For example, Pony(3, 2, true) reads horseWords[3, 1][2].
    /// </summary>
    public IEnumerator Pony(int charID, int scriptID, bool fake)
    {
        dialogue.SetRegularColour();
        dialogue.SetSprite(charID);
        int falseNum = 0;
        if (fake)
        {
            falseNum = 1;
        }
        // For charID 7, the scriptID argument is replaced by Random.Range(0, dialogueCount). With
        // dialogueCount at 5, this int overload returns 0 to 4 because it excludes its upper
        // bound.
        if (charID == 7)
        {
            scriptID = Random.Range(0, dialogueCount);
        }

        yield return PutText(horseWords[charID, falseNum][scriptID]);
        dialogue.CloseBox();
        yield return null;
    }

    /// <summary>
    /// Story opening, shown in the alternate colour over five lines. TitleManager yields this
    /// between a fade in and a fade out, so its scene load waits until the player has pressed Z
    /// past the last line.
    /// </summary>
    public IEnumerator Intro()
    {
        dialogue.SetAlternateColour();
        dialogue.SetSprite(8);
        yield return PutText(
            "The dark mage 'Graven Image' harnessed the deceitful magic of the changelings using secret rituals.");
        yield return PutText(
            "Using this terrible power, she fashioned all manner of illusory beasts which now haunt Equestria unrestrained.");
        yield return PutText(
            "Graven Image has captured Twilight Sparkle and her friends, sealing them inside a sinister labyrinth filled with false copies of themselves.");
        yield return PutText(
            "Twilight must carefully dispel the illusions to open a path to escape and save her friends.");
        yield return PutText(
            "But how can Twilight tell her true friends apart from the replicas?");
        dialogue.CloseBox();
        yield return null;
    }
    /// <summary>
    /// Ending narration in the alternate colour: two story lines and a closing notice, each waiting
    /// for Z before the box closes.
    /// </summary>
    public IEnumerator Victory()
    {
        dialogue.SetAlternateColour();
        dialogue.SetSprite(8);
        yield return PutText(
            "Twilight escapes Graven Image's deadly magic and finds the labyrinth's exit.");
        yield return PutText(
            "She and her friends step through the door unharmed, but enter an Equestria still overrun with ghastly monsters.");
        yield return PutText("(You've reached the END!)");
        dialogue.CloseBox();
        yield return null;
    }
}
