using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays the game through the host's scenes on typed keys and reads what it prints.
public class GameTests
{
    // The title, the five intro pages and the four help pages, as the README's example plays them.
    private const string ToRoom = "wait 2; z; wait 5; z; wait 1; z; wait 1; z; wait 1; z; wait 1; z; wait 5; z; wait 1; z; wait 1; z; wait 1; z; wait 1";
    // Z that opens two pages (or reads the first of three), and Z for each of them.
    private const string TwoPages = "z; wait 1; z; wait 1; z; wait 1";
    private static readonly string[] characters = { "fluttershy", "applejack", "pinkiepie", "rarity", "rainbowdash", "derpy", "doctorhooves", "twilight" };
    private readonly List<string> printed = new List<string>();

    public GameTests()
    {
        Engine.output = printed.Add;
        UnityEngine.Random.InitState(3);
        Host.Start();
    }

    private List<string> Play(string commands)
    {
        int from = printed.Count;
        Host.Play(new StringReader(commands.Replace("; ", "\n")));
        return printed.Skip(from).ToList();
    }

    private static T Field<T>(Component component, string field)
    {
        return (T)component.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(component);
    }

    private static LineupManager Lineup
    {
        get { return GameObject.Find("LineupManager").GetComponent<LineupManager>(); }
    }

    private static Vector3 Twilight
    {
        get { return GameObject.Find("Twilight").transform.position; }
    }

    private static string[] Texts(List<string> lines)
    {
        return lines.Where(l => l.StartsWith("text DialogueText: ")).Select(l => l.Substring(19)).ToArray();
    }

    // Walks from where the game puts Twilight, (-5, 1), to line position i and faces that pony.
    private static string ToPony(int i)
    {
        return (i > 0 ? FormattableString.Invariant($"rightarrow {0.5f * i}; ") : "") + "downarrow 0.5";
    }

    private static string FromPony(int i)
    {
        return "uparrow 0.5" + (i > 0 ? FormattableString.Invariant($"; leftarrow {0.5f * i}") : "");
    }

    private static string[] Words(int character, int fake)
    {
        string[,][] horseWords = Field<string[,][]>(GameObject.Find("TextManager").GetComponent<TextManager>(), "horseWords");
        return horseWords[character, fake].Select(w => w.Replace("\n", "\\n")).ToArray();
    }

    private static bool[] Fakes
    {
        get { return Field<bool[]>(Lineup, "fakes"); }
    }

    // Draws level 7 lineups until one has a fake Twilight.
    private static void DrawAFakeTwilight()
    {
        while (Lineup.GetTwiSolved())
        {
            Lineup.ResetLineup(7);
        }
    }

    [Fact]
    public void TitleWaitsThenPlaysTheIntroAndLoadsTheRoom()
    {
        List<string> early = Play("z; wait 0.3");
        Assert.DoesNotContain("sound select", early);
        Assert.Contains("music title", Play("wait 1.7"));
        TextMeshProUGUI flasher = GameObject.Find("PressZ").GetComponent<TextMeshProUGUI>();
        bool shown = flasher.enabled;
        Play("wait 0.5");
        Assert.NotEqual(shown, flasher.enabled);

        List<string> intro = Play("z; wait 5");
        Assert.Equal(new[] { "sound select", "hide TitleObjects", "hide TitleCanvas", "show MagePicture", "music happy" }, intro.Take(5));
        Assert.Equal(new Color(1f, 1f, 1f, 1f), GameObject.Find("DialogueText").GetComponent<TextMeshProUGUI>().color);
        intro.AddRange(Play("z; wait 1; z; wait 1; z; wait 1; z; wait 1; z; wait 2"));
        Assert.Equal(5, Texts(intro).Length);
        Assert.StartsWith("The dark mage", Texts(intro)[0]);
        Assert.Equal("scene 1", intro.Last(l => l.StartsWith("scene")));
    }

    [Fact]
    public void EscapeOnTheTitleQuits()
    {
        Assert.Equal("quit", Play("wait 2; escape; wait 1").Last());
        Assert.True(Engine.quit);
    }

    [Fact]
    public void RoomStartsAtLevelOneWithTheHelpPages()
    {
        List<string> room = Play(ToRoom).SkipWhile(l => l != "scene 1").ToList();
        Assert.Contains("text LevelNumber: 1", room);
        Assert.Contains("music base", room);
        Assert.Equal(4, Texts(room).Length);
        Assert.StartsWith("(Z: Interact, X: Magic", Texts(room)[3]);
        Assert.Equal(0f, GameObject.Find("FrontDrop").GetComponent<SpriteRenderer>().color.a);
        Assert.Equal(-5f, Twilight.x);
        Assert.Equal(1f, Twilight.y);
        string[] lineup = GameObject.FindGameObjectsWithTag("LinePone").Select(p => p.GetComponent<SpriteRenderer>().sprite.name).ToArray();
        Assert.Equal(characters.Take(7).OrderBy(c => c), lineup.OrderBy(c => c));
    }

    [Fact]
    public void ArrowsAndWasdWalkAndTurnHerButNotDuringDialogue()
    {
        Play(ToRoom);
        Transform sprite = GameObject.Find("TwilightSprite").transform;
        Play("rightarrow 0.5");
        Assert.Equal(-3f, Twilight.x, 3);
        Assert.Equal(90f, sprite.localEulerAngles.z);
        Play("a 0.5");
        Assert.Equal(-5f, Twilight.x, 3);
        Assert.Equal(270f, sprite.localEulerAngles.z);
        Play("w");
        Assert.Equal(1.08f, Twilight.y, 3);
        Assert.Equal(180f, sprite.localEulerAngles.z);
        Play("z; rightarrow 0.5; s 0.5");
        Assert.Equal(-5f, Twilight.x, 3);
        Assert.Equal(1.08f, Twilight.y, 3);
        Assert.Equal(180f, sprite.localEulerAngles.z);
    }

    [Fact]
    public void ZOnEachRoomObjectShowsItsHintPages()
    {
        Play(ToRoom);
        string[] firstPages = { "(The door is locked.)", "(There's a book", "(Inside the dresser", "(It's a horse's head.)", "x log shot!", "(You see yourself!)", "z log interacted!", "(You can't climb the ladder", "(It looks like your bed" };
        Play("leftarrow 0.5; uparrow");
        foreach (string firstPage in firstPages)
        {
            if (firstPage.StartsWith("("))
            {
                List<string> hint = Play(TwoPages + "; rightarrow 0.5; uparrow");
                Assert.Equal(2, Texts(hint).Length);
                Assert.StartsWith(firstPage, Texts(hint)[0]);
                Assert.Equal("sprite Portrait: hint", hint[0]);
            }
            else
            {
                Assert.Equal(new[] { firstPage.Substring(2) }, Play(firstPage[0] + "; wait 1; rightarrow 0.5; uparrow"));
            }
        }
    }

    // The ponies are out of reach from where she starts, the book is behind her, and the left is empty.
    [Fact]
    public void ZWithNothingInReachDoesNothing()
    {
        Play(ToRoom);
        Assert.Empty(Play("z; wait 1; x; wait 1; leftarrow; z; wait 1"));
    }

    [Fact]
    public void FriendsSpeakTrueLinesAndFakesFalseOnes()
    {
        Play(ToRoom);
        bool[] fakes = Fakes;
        int[] characterIDs = Field<int[]>(Lineup, "characterIDs");
        int fake = Array.IndexOf(fakes, true);
        Assert.True(fake >= 0);
        foreach (int i in new[] { Array.IndexOf(fakes, false), fake })
        {
            List<string> said = Play(ToPony(i) + "; z; wait 1; z; wait 1; " + FromPony(i));
            Assert.Contains("sprite Portrait: " + characters[characterIDs[i]], said);
            Assert.Contains(Texts(said).Single(), Words(characterIDs[i], fakes[i] ? 1 : 0));
        }

        DrawAFakeTwilight();
        List<string> twilight = Play(ToPony(7) + "; z; wait 1; z; wait 1");
        Assert.Contains("sprite Portrait: twilight", twilight);
        Assert.Contains(Texts(twilight).Single(), Words(7, 1));
    }

    [Fact]
    public void MagicCrumblesAFakeAndABleedingFriendRestartsLevelOne()
    {
        Play(ToRoom);
        int fake = Array.IndexOf(Fakes, true);
        int friend = Array.IndexOf(Fakes, false);
        List<string> dispelled = Play(ToPony(fake) + "; x; wait 0.4");
        Assert.Equal(new Color(0.6f, 0.3f, 0.9f, 1f), GameObject.Find("FrontDrop").GetComponent<SpriteRenderer>().color);
        dispelled.AddRange(Play("wait 2"));
        Assert.Equal(new[] { "sound magic", "sprite LinePone" + (fake + 1) + ": crumble", "sound crumble" }, dispelled);
        Assert.False(GameObject.Find("LinePone" + (fake + 1)).GetComponent<BoxCollider2D>().enabled);
        Assert.Empty(Play("z; wait 1"));

        List<string> bled = Play(FromPony(fake) + "; " + ToPony(friend) + "; x; wait 2.8");
        Assert.Equal(new[] { "sound magic", "sprite LinePone" + (friend + 1) + ": blood", "sound blood" }, bled);
        AudioSource music = GameObject.Find("Music").GetComponent<AudioSource>();
        Assert.False(music.isPlaying);
        List<string> restart = Play("wait 2");
        Assert.Equal("music base", restart[0]);
        Assert.Equal(7, restart.Count(l => l.StartsWith("sprite LinePone")));
        Assert.Equal("text LevelNumber: 1", restart.Last());
        Assert.Equal(-5f, Twilight.x);

        DrawAFakeTwilight();
        List<string> bounced = Play(ToPony(7) + "; x; wait 3; z; wait 1");
        Assert.Equal("sound magic", bounced[0]);
        Assert.Contains(Texts(bounced).Single(), Words(7, 0));
        Assert.DoesNotContain(bounced, l => l.StartsWith("sprite FakeTwilight") || l.StartsWith("sound blood"));
        Assert.False(Lineup.GetTwiSolved());

        // A track played while the music still fades out plays on.
        MusicManager musicManager = music.GetComponent<MusicManager>();
        musicManager.FadeOut(1f);
        Play("wait 0.5");
        musicManager.PlayBase();
        Play("wait 1.5");
        Assert.True(music.isPlaying);
        Assert.Equal(0.9f, music.volume);
    }

    [Fact]
    public void TheMirrorDispelsAFakeTwilightElseHitsHerself()
    {
        Play(ToRoom);
        List<string> hit = Play("rightarrow 2; uparrow; x; wait 8");
        Assert.Contains("sprite TwilightSprite: blood", hit);
        Assert.Equal(new[] { "sprite TwilightSprite: twilight", "music base" }, hit.SkipWhile(l => !l.EndsWith(": twilight")).Take(2));
        Assert.Equal("text LevelNumber: 1", hit.Last());

        DrawAFakeTwilight();
        List<string> reflected = Play("rightarrow 2; uparrow; x; wait 2");
        Assert.Equal(new[] { "sound magic", "sound crumble", "sprite FakeTwilight: crumble" }, reflected);
        Assert.True(Lineup.GetTwiSolved());
    }

    // Dispels every fake on this level (the fake Twilight through the mirror) and goes through the door.
    private List<string> ClearLevel(string afterDoor)
    {
        List<string> lines = new List<string>();
        bool[] fakes = Fakes;
        for (int i = 0; i < fakes.Length; i++)
        {
            if (fakes[i])
            {
                lines.AddRange(Play(ToPony(i) + "; x; wait 2.5; " + FromPony(i)));
            }
        }
        if (!Lineup.GetTwiSolved())
        {
            lines.AddRange(Play("rightarrow 2; uparrow; x; wait 2.5; leftarrow 2"));
        }
        lines.AddRange(Play("rightarrow 1.5; uparrow; z; " + afterDoor));
        return lines;
    }

    [Fact]
    public void TheDoorLeadsUpSevenLevelsToTheGoodEnding()
    {
        Play(ToRoom);
        for (int level = 2; level <= 7; level++)
        {
            List<string> door = ClearLevel("wait 6");
            Assert.Equal("sound whoosh", door.SkipWhile(l => !l.StartsWith("sound whoosh")).First());
            Assert.Equal("text LevelNumber: " + level, door.Last());
        }
        List<string> ending = ClearLevel("wait 25; " + TwoPages + "; wait 2");
        Assert.Contains("show Mage", ending);
        Assert.Contains("hide Mage", ending);
        Assert.Contains("music ending", ending);
        Assert.Equal(3, Texts(ending).Length);
        Assert.StartsWith("(You've reached the END!)", Texts(ending)[2]);
        Assert.Equal("scene 0", ending.Last(l => l.StartsWith("scene")));
    }

    [Fact]
    public void TheDoorUnsolvedGivesTheBadEndingAndLevelOne()
    {
        Play(ToRoom);
        Assert.False(Lineup.Solved());
        List<string> ending = Play("rightarrow 1.5; uparrow; z; wait 4");
        Assert.True(GameObject.Find("MainCamera").transform.position.x > 0f);
        ending.AddRange(Play("wait 15"));
        Assert.Equal("sound whoosh", ending[0]);
        Assert.Contains("show DisguisedMage", ending);
        Assert.Contains("sound blood", ending);
        Assert.Equal("text LevelNumber: 1", ending.Last());
        Assert.Equal(0f, GameObject.Find("MainCamera").transform.position.x);
    }

    // LineupManager.Solved: every fake, and the fake Twilight when there is one.
    [Fact]
    public void SolvedNeedsEveryFakeAndAnyFakeTwilightDispelled()
    {
        Play(ToRoom);
        do
        {
            Lineup.ResetLineup(7);
        }
        while (Lineup.GetTwiSolved() || !Fakes.Contains(true));
        Assert.False(Lineup.Solved());
        for (int i = 0; i < 7; i++)
        {
            if (Fakes[i])
            {
                Lineup.PoneShoot(i);
            }
        }
        Assert.False(Lineup.Solved());
        Lineup.KillTwi();
        Assert.True(Lineup.Solved());

        do
        {
            Lineup.ResetLineup(1);
        }
        while (Fakes.Contains(true));
        Assert.True(Lineup.Solved());
    }

    // LineupManager's table: the most fakes a level can draw, and a fake Twilight from level 4 on.
    [Fact]
    public void LineupsFollowTheirLevelsTable()
    {
        Play(ToRoom);
        int[] mostFakes = { 1, 1, 2, 2, 3, 4, 5 };
        for (int level = 1; level <= 7; level++)
        {
            int most = 0;
            bool twilight = false;
            for (int draw = 0; draw < 300; draw++)
            {
                Lineup.ResetLineup(level);
                most = Math.Max(most, Fakes.Count(f => f));
                twilight |= !Lineup.GetTwiSolved();
            }
            Assert.Equal(mostFakes[level - 1], most);
            Assert.Equal(level >= 4, twilight);
        }
    }

    [Fact]
    public void EscapePausesTimeAndWalkingAndTitleLeavesForTheTitle()
    {
        Play(ToRoom);
        Color highlight = new Color(1f, 0.9f, 0.3f, 1f);
        List<string> paused = Play("uparrow; z; escape; wait 1; rightarrow 0.5");
        Assert.Equal(new[] { "sound select", "show PauseCanvas" }, paused.Skip(paused.Count - 2));
        Assert.Equal(-5f, Twilight.x);
        Assert.Equal(highlight, GameObject.Find("ResumeButton").GetComponent<Image>().color);
        Assert.Equal(new[] { "sound dialogue" }, Play("downarrow"));
        Assert.Equal(highlight, GameObject.Find("TitleButton").GetComponent<Image>().color);
        Assert.Equal(new[] { "sound select", "hide PauseCanvas", "show NextMarker" }, Play("escape; wait 1"));
        Play("z; wait 1; z; wait 1");
        Assert.Equal(new[] { "sound select", "show PauseCanvas", "sound select", "hide PauseCanvas" }, Play("escape; x; wait 1"));
        Assert.Equal(new[] { "sound select", "show PauseCanvas", "sound select", "hide PauseCanvas" }, Play("escape; z; wait 1"));
        Assert.Equal(new[] { "sound select", "show PauseCanvas", "sound dialogue", "sound select", "scene 0" }, Play("escape; uparrow; z"));
    }

    [Fact]
    public void PShowsTheHelpPagesAgain()
    {
        Play(ToRoom);
        List<string> help = Play("p; wait 1; p; wait 1; z; wait 1; z; wait 1; z; wait 1; z; wait 1");
        Assert.Equal(4, Texts(help).Length);
        Assert.StartsWith("(You (Twilight) need to destroy", Texts(help)[0]);
        Assert.Equal("hide DialogueBox", help.Last());
        Play("rightarrow 0.5");
        Assert.Equal(-3f, Twilight.x, 3);
    }
}
