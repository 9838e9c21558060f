/*
 * Plays the game through the console's own scene and commands and checks what results. Launch
 * points the data path at a new temporary folder, can seed a record file there, captures console
 * output and builds the scene. Run feeds commands, while Open, Menu and Round walk through the
 * views. Each test then inspects the views, texts, bubbles, the Manager and the record, and reads
 * sounds and vibrations back through Played.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The start's scene and commands on a fresh data folder; one class, so the tests run one by one.
/// </summary>
public class GameTests
{
    private readonly StringWriter output = new StringWriter();
    private Manager manager;

    private static string Record => Application.persistentDataPath + "/record.dat";
    private static string View => GameObject.FindGameObjectWithTag("View").name;
    private static Text[] Texts => Engine.scene.Select(obj => obj.GetComponent<Text>()).Where(text => text != null).ToArray();
    private static GameObject[] Bubbles => Engine.scene.Where(obj => obj.tag == "Bubble").ToArray();

    private void Launch(string record = null)
    {
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        if (record != null)
        {
            File.WriteAllText(Record, record);
        }
        Console.SetOut(output);
        manager = Program.Build();
    }

    private static void Run(params string[] commands)
    {
        Array.ForEach(commands, Program.Command);
    }

    private static void Open(string view)
    {
        // Polls one frame at a time, for at most 40 frames, until the named view's clone is the
        // current view.
        for (int i = 0; i < 40 && View != view + "(Clone)"; i++)
        {
            Run("wait 1");
        }
        Assert.Equal(view + "(Clone)", View);
    }

    private static void Menu()
    {
        // Twenty frames let the launch fade finish, since taps during a fade are dropped; the tap
        // at 10 10 then opens the menu, and 20 more frames give it time to fade in.
        Run("wait 20", "click 10 10");
        Open("Menu");
        Run("wait 20");
    }

    private static void Round()
    {
        Menu();
        // The screen centre, world (0, 0), where the Play button's collider sits.
        Run("click 240 400");
        Open("Game");
    }

    private string Played()
    {
        string text = output.ToString();
        // Emptying the writer means each check sees only what was printed since the previous call.
        output.GetStringBuilder().Clear();
        return text;
    }

    private static string At(GameObject bubble) => Program.Pixel(bubble.transform.position);

    [Fact]
    public void LaunchCreatesRecordAndFadesInLogo()
    {
        Launch();
        Run("wait 1");
        Assert.Equal("0", File.ReadAllText(Record).Trim());
        Assert.Equal("Logo(Clone)", View);
        // Opaque at launch, the curtain reads 0.95 after one frame; the state stays Appear through
        // frame 19 and is None after frame 20.
        Assert.Equal(0.95, manager.curtain.GetComponent<Renderer>().material.color.a, 3);
        Run("wait 18");
        Assert.Equal(Manager.State.Appear, manager.CurState);
        Run("wait 1");
        Assert.Equal(Manager.State.None, manager.CurState);
    }

    [Fact]
    public void ViewChangesAreDroppedDuringFadeAndForOtherObjects()
    {
        Launch();
        // The tap lands on the second frame, during the fade, so the logo is still shown after 60
        // more frames.
        Run("wait 1", "click 10 10", "wait 60");
        Assert.Equal("Logo(Clone)", View);
        manager.ChangeView(new GameObject("Other"));
        Assert.Equal(Manager.State.None, manager.CurState);
    }

    [Fact]
    public void TapOnLogoOpensMenu()
    {
        Launch();
        Menu();
        Assert.Equal(new[] { "CURRENT: 0", "BEST: 0" }, Texts.Select(text => text.text));
    }

    [Fact]
    public void EscapeOnLogoSavesBestAndQuits()
    {
        Launch();
        Run("wait 1");
        manager.BestScore = 7;
        Run("esc");
        Assert.Equal("sound pop", Played().Trim());
        // Escape writes the current best, here set directly, to the first line of the record.
        Assert.Equal("7", File.ReadLines(Record).First());
        Assert.True(Engine.quit);
    }

    [Fact]
    public void PlayButtonShrinksWhilePressedAndOpensGame()
    {
        Launch();
        Menu();
        Run("press 240 400");
        Assert.Equal(0.9f, GameObject.Find("Play").transform.localScale.x);
        // Releasing off the button restores its scale but opens nothing and plays no sound.
        Run("release 10 10");
        Assert.Equal(1f, GameObject.Find("Play").transform.localScale.x);
        Assert.Equal("", Played());
        Run("click 240 400");
        Assert.Equal("sound pop", Played().Trim());
        Open("Game");
        Assert.Equal("0", Texts.Single().text);
    }

    [Fact]
    public void EscapeOnMenuOpensLogo()
    {
        Launch();
        Menu();
        Run("esc");
        Assert.Equal("sound pop", Played().Trim());
        Open("Logo");
    }

    [Fact]
    public void BubblesSpawnInsideMarginsAndOnlyHitsPop()
    {
        Launch();
        Round();
        Run("wait 29");
        Assert.Empty(Bubbles);
        Run("wait 1");
        Played();
        // A click and a touch at the corner miss every collider, so no pop is heard.
        Run("click 5 5", "touch 5 5");
        Assert.Equal("", Played());
        Run("click " + At(Bubbles.Single()));
        Assert.Equal("sound pop", Played().Trim());
        Assert.Empty(Bubbles);
        Assert.Equal("1", Texts.Single().text);
        manager.CurScore = 300;
        Run("wait 100");
        // Bounds of ±2.4 units across and -4 to 3 upward: at 80 pixels a unit, at least 48 pixels
        // from each side, 80 from the bottom and 160 from the top.
        Assert.All(Bubbles, bubble => Assert.True(Math.Abs(bubble.transform.position.x) <= 2.4f && Math.Abs(bubble.transform.position.y + 0.5f) <= 3.5f));
    }

    [Fact]
    public void SpawnIntervalFallsWithScore()
    {
        Launch();
        Round();
        // At score 150 the first bubble takes 15 frames instead of the 30 it takes at score 0.
        manager.CurScore = 150;
        Run("wait 14");
        Assert.Empty(Bubbles);
        Run("wait 1");
        Assert.Single(Bubbles);
    }

    [Fact]
    public void TouchesPopEveryBubbleTheyHit()
    {
        Launch();
        Round();
        Run("wait 60");
        Run("hold " + At(Bubbles[0]));
        Assert.Equal(0, manager.CurScore);
        // Two touches on one bubble count it once: three touches over two bubbles score 2.
        Run("touch " + At(Bubbles[0]) + " " + At(Bubbles[0]) + " " + At(Bubbles[1]));
        Assert.Equal(2, manager.CurScore);
        Assert.Empty(Bubbles);
    }

    [Fact]
    public void FullGrownBubbleEndsRoundWithOneVibration()
    {
        Launch();
        Round();
        Run("wait 30");
        // The round ends on the 261st frame after the pop, with a single vibration.
        Run("click " + At(Bubbles[0]), "wait 260");
        Assert.DoesNotContain("vibration", Played());
        Run("wait 1");
        Assert.Equal("vibration", Played().Trim());
        Open("Menu");
        Assert.DoesNotContain("vibration", Played());
        Assert.Equal(new[] { "CURRENT: 1", "BEST: 1" }, Texts.Select(text => text.text));
    }

    [Fact]
    public void EscapeInRoundKeepsBestAndOpensMenu()
    {
        Launch();
        Round();
        Run("wait 30");
        Run("click " + At(Bubbles[0]));
        Played();
        Run("esc");
        Assert.Equal("sound pop", Played().Trim());
        Open("Menu");
        Assert.Equal(1, manager.BestScore);
    }

    [Fact]
    public void RecordGivesBestScoreUnlessUnreadable()
    {
        Launch("none\n");
        Run("wait 1");
        Assert.Equal(0, manager.BestScore);
        Launch("42\n");
        Menu();
        // Texts[1] is the best text, made after the current one in Build.
        Assert.Equal("BEST: 42", Texts[1].text);
    }

    [Fact]
    public void BlinkFadesTextOutAndInAndResetsItWhenGone()
    {
        Launch();
        Run("wait 10");
        // The tap text is the logo view's only text, and its material is the one shared by every
        // Text.
        Material material = Texts.Single().material;
        float alpha = material.color.a;
        Run("wait 1");
        Assert.True(material.color.a < alpha);
        Run("wait 80");
        alpha = material.color.a;
        Run("wait 1");
        Assert.True(material.color.a > alpha);
        Menu();
        // After the menu opens, the shared material's alpha is back at 1.
        Assert.Equal(1f, material.color.a);
    }
}
