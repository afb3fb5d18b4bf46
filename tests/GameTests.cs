/*
 * Plays the example headlessly through Host, as a player would, and checks what it prints, which
 * buttons it offers and what the save holds. Each test instance has its own temporary save folder.
 * Start points Application.persistentDataPath at that folder, writes an optional save, captures
 * console output in a fresh StringWriter and boots the Menu scene. Play and Host.Click click by
 * label and run frames until nothing is pending, and Saved reads the save back through the scene's
 * JsonHelper. Tests run one at a time because the engine, Host and the console writer are shared
 * static state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the example as a player does, with a save folder of its own, and clicks by label.
/// </summary>
public class GameTests
{
    /// <summary>
    /// Appended as is after the Tutorial entry in SaveOn's supervisor array, which is why it starts
    /// with a comma.
    /// </summary>
    const string CaseAOnDay5 = ",{\"Case\":\"Case A\",\"Finish\":false,\"Day\":5,\"Choises\":[]}";
    /// <summary>
    /// xUnit creates a new instance for each test, so every test gets a fresh folder.
    /// </summary>
    readonly string folder = Directory.CreateTempSubdirectory().FullName;
    StringWriter seen;

    /// <summary>
    /// The file name is read from a JsonHelper made with new, outside any scene.
    /// </summary>
    string SavePath => Path.Combine(folder, new JsonHelper().fileName);
    string Seen => seen.ToString();
    /// <summary>
    /// Needs a loaded scene because it reads through the scene's JsonHelper; both scenes have one.
    /// </summary>
    Conversations Saved => Object.FindObjectOfType<JsonHelper>().GetJsonConversation();
    List<string> Labels => Host.Buttons().Select(b => b.label).ToList();
    /// <summary>
    /// Drops the first four labels, the link buttons under Title, which come before the contact
    /// list in scene order.
    /// </summary>
    List<string> Contacts => Labels.Skip(4).ToList();

    /// <summary>
    /// Output is redirected before Boot so the first scene's prints land in seen; Boot reloads
    /// scene 0, which also clears Engine.quit left over from an earlier test.
    /// </summary>
    void Start(string save = null)
    {
        Application.persistentDataPath = folder;
        if (save != null) File.WriteAllText(SavePath, save);
        Console.SetOut(seen = new StringWriter());
        Host.Boot();
    }

    void Play(params string[] labels)
    {
        foreach (string label in labels) Host.Click(label);
    }

    // A save on the given day: the Tutorial done, Case A's earlier days (up to 4) done, day 1 with its second pick.
    static string SaveOn(int day, bool good = true, int lenguage = 0, string cases = "")
    {
        // Math.Min caps the finished days at four: SaveOn(3) writes days 1 and 2 with picks [1]
        // and [0], SaveOn(1) writes no days, and SaveOn(6) writes days 1 to 4 with Day 6.
        string days = string.Join(",", Enumerable.Range(1, Math.Min(day - 1, 4))
            .Select(d => $"{{\"Day\":{d},\"Finish\":true,\"Choises\":[{(d == 1 ? 1 : 0)}]}}"));
        return $"{{\"Lenguage\":{lenguage},\"supervisor\":[{{\"Case\":\"Tutorial\",\"Finish\":true,\"Day\":1,\"Choises\":[0]}}{cases}]," +
               $"\"conversations\":[{{\"name\":\"Case A\",\"days\":[{days}],\"isGoodEnding\":{(good ? "true" : "false")}}}],\"Day\":{day}}}";
    }

    [Fact]
    public void MenuStartMakesTheSaveAndOffersContinueOnlyWithConversations()
    {
        // No save file exists yet, so booting the menu must create it.
        Start();
        Assert.True(File.Exists(SavePath));
        Assert.DoesNotContain("Continue", Labels);
        Start(SaveOn(2));
        Assert.Contains("Continue", Labels);
    }

    [Fact]
    public void NewGameAndTouchToContinueWipeTheSaveFadeAndOpenDayOne()
    {
        // Each button gets a fresh boot on a day-3 save, because the first click wipes that save.
        foreach (string button in new[] { "New Game", "Touch to continue" })
        {
            Start(SaveOn(3));
            Image fade = Object.FindObjectOfType<MainScreenController>().Fade.GetComponent<Image>();
            Host.Click(button);
            // Host.Click has already run every pending frame, so the fade has finished at full
            // alpha.
            Assert.Equal(1, fade.color.a);
            Assert.Equal(1, SceneManager.GetActiveScene().buildIndex);
            Assert.Contains("Day:  1", Seen);
            Assert.Empty(Saved.conversations);
        }
    }

    [Fact]
    public void ContinueKeepsTheSaveAndOpensTheSavedDay()
    {
        Start(SaveOn(3));
        Host.Click("Continue");
        Assert.Contains("Day:  3", Seen);
        // SaveOn(3) wrote two days, and Continue leaves them as they are.
        Assert.Equal(2, Saved.conversations[0].days.Count);
    }

    [Fact]
    public void ExitAndEscapeQuitInBothScenes()
    {
        Start();
        Host.Click("Exit");
        Assert.True(Engine.quit);
        foreach (string[] clicks in new[] { new string[0], new[] { "New Game" } })
        {
            Start();
            Play(clicks);
            // The key reads as down only during the next frame, which Host.Run then ticks.
            Engine.PressKey(KeyCode.Escape);
            Host.Run();
            Assert.True(Engine.quit);
        }
    }

    [Fact]
    public void DayStartFadesInAndDrawsTheMostRecentContactFirstWithTheIndicator()
    {
        Start(SaveOn(3));
        Host.Click("Continue");
        Assert.False(Object.FindObjectOfType<FadeController>().Fade.activeSelf);
        Assert.Equal(new[] { "Case A", "Supervisor" }, Contacts);
        Transform list = Object.FindObjectOfType<DayController>().ContactContainer.transform;
        // Reads the indicators in the container's child order: shown for Case A, hidden for
        // Supervisor.
        Assert.Equal(new[] { true, false }, list.Cast<Transform>().Select(t => t.gameObject.GetComponent<ContactController>().NewMessageIndicator.activeSelf));
    }

    [Fact]
    public void OpeningAContactSwitchesThePanelsShowsItsHeaderAndSavesItsDay()
    {
        Start(SaveOn(2));
        Play("Continue", "Case A");
        // Find skips inactive objects, so null means the title panel was hidden.
        Assert.Null(GameObject.Find("Title"));
        GameObject header = GameObject.Find("Contact");
        Assert.Equal("Case A", header.GetComponentInChildren<TextMeshProUGUI>().text);
        // Index 1 skips the header's own Image and reads the Avatar's sprite.
        Assert.Equal("CaseA", header.GetComponentsInChildren<Image>()[1].sprite.name);
        // The day-2 save listed day 1 only, so opening the contact added day 2.
        Assert.Equal(new[] { 1, 2 }, Saved.conversations[0].days.Select(d => d.Day));
    }

    [Fact]
    public void LiveChatShowsLinesOffersOptionsAndSavesPicksAndEndings()
    {
        Start();
        Play("New Game", "Supervisor");
        Assert.Contains("People will write to you. Read them well.", Seen);
        Assert.Equal(new[] { "Understood", "I am nervous" }, Labels);
        Host.Click("I am nervous");
        Assert.Contains("I am a little nervous.", Seen);
        Assert.Equal(new[] { "Back" }, Labels);
        SupervisorConversations tutorial = Saved.supervisor.Single();
        Assert.True(tutorial.Finish);
        // The second option is saved as index 1.
        Assert.Equal(new[] { 1 }, tutorial.Choises);

        Start(SaveOn(4));
        // On a day-4 save, this pick gives Case A the bad ending and adds a supervisor case for
        // day 5.
        Play("Continue", "Case A", "Stay quiet");
        Assert.False(Saved.conversations[0].isGoodEnding);
        Assert.Contains(Saved.supervisor, s => s.Case == "Case A" && s.Day == 5);
    }

    [Fact]
    public void ReplayShowsFinishedDaysAtOnceWithTheSavedPicks()
    {
        Start(SaveOn(2));
        Host.Click("Continue");
        // Invokes the click without Host.Run, so only bubbles that are added at once, before any
        // frame runs, are read.
        Host.Buttons().First(b => b.label == "Case A").button.onClick.Invoke();
        List<string> bubbles = Object.FindObjectOfType<StoryTestInk>().conversationContainer
            .GetComponentsInChildren<TextMeshProUGUI>().Where(t => t.color.a > 0).Select(t => t.text).ToList();
        Assert.Contains("Who are you, exactly?", bubbles);
        Assert.DoesNotContain("Of course. I'm here to listen.", bubbles);
        Assert.Equal("Hi again.", bubbles.Last());
    }

    [Fact]
    public void SupervisorPlaysAStoryForEachSavedCase()
    {
        // Case A's talk waits for its day.
        Start(SaveOn(4, good: false, cases: CaseAOnDay5));
        Play("Continue", "Supervisor");
        Assert.DoesNotContain("Case A did not end well.", Seen);
        Assert.Contains("Back", Labels);
        // A case with no ending here is skipped, and the talk saves its own picks alone.
        Start(SaveOn(5, good: false, cases: CaseAOnDay5 + ",{\"Case\":\"Case B\",\"Day\":9}"));
        Play("Continue", "Supervisor");
        Assert.Contains("Welcome to the help line.", Seen);
        Assert.Contains("Learn from it and keep going.", Seen);
        // Index 1 is the Case A entry; the Tutorial is index 0.
        Assert.True(Saved.supervisor[1].Finish);
        Assert.Empty(Saved.supervisor[1].Choises);
    }

    [Fact]
    public void BackReturnsTheUnfinishedContactOnTopThenTheDayAdvancesToTheEnd()
    {
        Start();
        Play("New Game", "Supervisor", "Understood", "Back");
        Assert.Equal(new[] { "Case A", "Supervisor" }, Contacts);
        Play("Case A", "Of course", "Back");
        Assert.Equal(2, Saved.Day);
        Assert.Contains("Day:  2", Seen);

        // A day-6 save holds Case A's days 1 to 4; Back after this visit leads to the final image,
        // the Menu scene and Day 7.
        Start(SaveOn(6));
        Play("Continue", "Case A", "Back");
        Assert.Contains("I went to the police.", Seen);
        Assert.Contains("[sprite End]", Seen);
        Assert.Equal(0, SceneManager.GetActiveScene().buildIndex);
        Assert.Equal(7, Saved.Day);
    }

    [Fact]
    public void ClickingAChatImageOpensThePreviewerAndCloseHidesIt()
    {
        Start(SaveOn(2));
        Play("Continue", "Case A", "Image(Clone)");
        Previewer previewer = Object.FindObjectOfType<Previewer>();
        Assert.Equal("Photo_Street", previewer.image.sprite.name);
        Host.Click("Close");
        Assert.False(previewer.gameObject.activeSelf);
    }

    [Fact]
    public void LinkButtonsOpenTheStudioPages()
    {
        Start(SaveOn(2));
        Play("Continue", "Facebook", "Instagram", "Twitter", "Website");
        // Application.OpenURL prints one such line per call, so four buttons give four lines.
        Assert.Equal(4, Seen.Split('\n').Count(l => l.StartsWith("open URL: https://")));
    }

    [Fact]
    public void ChatScrollsTowardTheBottomAndToItAfterAReplay()
    {
        Start();
        Play("New Game", "Supervisor");
        Scrollbar scrollbar = Object.FindObjectOfType<ScrollManager>().actualScroll.verticalScrollbar;
        // After a live chat the bar sits partway, neither at the top (1) nor at the bottom (0).
        Assert.InRange(scrollbar.value, 0.01f, 0.9f);
        Start(SaveOn(2));
        Play("Continue", "Supervisor");
        Assert.Equal(0, Object.FindObjectOfType<ScrollManager>().actualScroll.verticalScrollbar.value);
    }

    [Fact]
    public void SaveRules()
    {
        Start(SaveOn(6));
        JsonHelper json = Object.FindObjectOfType<JsonHelper>();
        Assert.False(json.SendGoodEnding("Case A", 4));
        Assert.Equal(new[] { "Case A", "Supervisor" }, json.GetConversation());
        json.InsertNewDay("Case A", 6);
        Assert.True(json.SendGoodEnding("Case A", 4));
        json.ChangeEnding("Case A");
        Assert.False(json.SendGoodEnding("Case A", 4));
        json.InsertSuperConversation("Case A", 6);
        Assert.Equal(new[] { "Supervisor", "Case A" }, json.GetConversation());
        Assert.False(json.FinishedConversation("Case A", 7));
        json.CreateNewJsonFile();
        Assert.Empty(json.GetJsonConversation().supervisor);
        Assert.Empty(json.GetJsonConversation().conversations);
    }

    [Fact]
    public void DaysFiveAndSixFollowCaseAEnding()
    {
        Start(SaveOn(5));
        Host.Click("Continue");
        Assert.Contains("Day:  6", Seen);
        Assert.Equal(new[] { "Case A", "Supervisor" }, Contacts);
        Start(SaveOn(5, good: false, cases: CaseAOnDay5));
        Host.Click("Continue");
        Assert.Equal(new[] { "Supervisor", "Case A" }, Contacts);
        Start(SaveOn(6, good: false, cases: CaseAOnDay5));
        Host.Click("Continue");
        Assert.Empty(Contacts);
    }

    [Fact]
    public void SpanishSavePlaysTheSpanishStories()
    {
        Start(SaveOn(2, lenguage: 1));
        Play("Continue", "Case A");
        Assert.Contains("Alguien me siguió anoche.", Seen);
        Play("Cuéntame", "Back", "Supervisor");
        Assert.Contains("Bienvenido a la línea de ayuda.", Seen);
        // The first visit's Tutorial too.
        Start("{\"Lenguage\":1,\"supervisor\":[],\"conversations\":[{\"name\":\"Case A\",\"days\":[{\"Day\":1}]}],\"Day\":1}");
        Play("Continue", "Supervisor");
        Assert.Contains("Bienvenido a la línea de ayuda.", Seen);
    }

    [Fact]
    public void TypingDelayFollowsTheLengthAndCaseJHasItsOwnStory()
    {
        Start();
        Play("New Game", "Supervisor", "Understood", "Back");
        // Invoked directly so that no frames run yet; the loop below ticks one frame at a time to
        // time each new bubble.
        Host.Buttons().First(b => b.label == "Case A").button.onClick.Invoke();
        Transform chat = Object.FindObjectOfType<StoryTestInk>().conversationContainer.transform;
        List<float> shown = new List<float> { Time.time };
        while (shown.Count < 3)
        {
            int count = chat.Cast<Transform>().Count();
            // Each tick advances Time.time by 0.125 seconds, so gaps of 3 and 4 seconds are 24 and
            // 32 frames.
            Engine.Tick();
            if (chat.Cast<Transform>().Count() > count) shown.Add(Time.time);
        }
        // 20 characters wait 2 seconds and 21 wait 3, each then 1 more for the "continue" option.
        Assert.Equal(new[] { 3f, 4f }, new[] { shown[1] - shown[0], shown[2] - shown[1] });
        Assert.Equal(9, Object.FindObjectOfType<StoryTestInk>().CaseIndex("Case J"));
    }
}
