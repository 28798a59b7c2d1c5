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
    private const string TwoPages = "z; wait 1; z; wait 1; z; wait 1";
    private static readonly string[] characters = { "fluttershy", "applejack", "pinkiepie", "rarity", "rainbowdash", "derpy", "doctorhooves", "twilight" };
    private readonly List<string> printed = new List<string>();

    public GameTests()
    {
        Engine.output = printed.Add;
        Random.InitState(3);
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
        return (i > 0 ? "rightarrow " + 0.5f * i + "; " : "") + "downarrow 0.5";
    }

    private static string FromPony(int i)
    {
        return "uparrow 0.5" + (i > 0 ? "; leftarrow " + 0.5f * i : "");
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

    // Job 1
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

    // Job 1
    [Fact]
    public void EscapeOnTheTitleQuits()
    {
        Assert.Equal("quit", Play("wait 2; escape; wait 1").Last());
        Assert.True(Engine.quit);
    }

    // Job 2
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
}
