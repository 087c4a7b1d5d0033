// One test for each job the game offers, played through the scene that example/ builds and its
// commands, with what a player sees or what is saved checked. Each launch starts from an empty world
// with this test's own PlayerPrefs file; a relaunch keeps the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// xUnit builds a new instance for each test, so every test gets its own prefs path, output buffer
/// and scene, and each Launch replaces the scene.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// A fresh GUID name means the first launch of a test finds no saved file.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".prefs");
    readonly StringWriter output = new StringWriter();
    Scene scene;

    public GameTests()
    {
        // This variable and Console.Out are shared by the whole process, which is why the assembly
        // attribute above turns off parallel test runs.
        Environment.SetEnvironmentVariable("PLAYERPREFS", prefs);
        Console.SetOut(output);
    }

    public void Dispose()
    {
        // File.Delete does nothing when no launch ever wrote the file.
        File.Delete(prefs);
    }

    /// <summary>
    /// A launch; the given key=value lines, when there are any, replace the saved file first.
    /// </summary>
    void Launch(params string[] saved)
    {
        // With no lines, the file the previous launch left is kept, which is how a choice is
        // checked across a relaunch.
        if (saved.Length > 0)
        {
            File.WriteAllLines(prefs, saved);
        }
        scene = Scene.Launch();
    }

    void Run(params string[] commands)
    {
        foreach (var command in commands)
        {
            scene.Run(command);
        }
    }

    string Saved(string key)
    {
        // Reads the file rather than memory, so it checks what was really written; Single throws
        // when the key is missing or listed twice, and the substring drops the key and its equals
        // sign, so "CURRENTHINT=7" gives "7".
        return File.ReadAllLines(prefs).Single(l => l.StartsWith(key + "=")).Substring(key.Length + 1);
    }

    string Shown(string name)
    {
        var go = scene.Find(name);
        // A plain Text is tried before TextMeshPro; an object with neither throws.
        return go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>().text;
    }

    bool On(string name)
    {
        // An active object under an inactive parent reads false here.
        return scene.Find(name).activeInHierarchy;
    }

    static Level Level => LevelController.instance.currentLevel;

    static List<Vector2> Positions(DragPanel piece)
    {
        // The cast to Vector2 drops z, and Vector2 equality allows a gap under 1e-5, so these
        // lists compare equal through small float rounding.
        return piece.tiles.Select(t => (Vector2)t.transform.position).ToList();
    }

    static List<Vector2> Slots(DragPanel piece)
    {
        // Lines up index by index with Positions of the same piece, giving the board slot each
        // tile belongs on.
        return piece.tiles.Select(t => (Vector2)t.GetComponent<DragTile>().CorrectTile.transform.position).ToList();
    }

    /// <summary>
    /// Drags the piece by its first tile so that this tile lands on the point; a dragged piece is
    /// held one unit above the finger.
    /// </summary>
    void Drag(DragPanel piece, Vector2 point)
    {
        var from = piece.tiles[0].transform.position;
        // R keeps each float exact through the text, and Invariant keeps the decimal point a dot;
        // to land the tile on (0.55, 1.1) the finger ends at (0.55, 0.1).
        scene.Run(FormattableString.Invariant($"drag {from.x:R} {from.y:R} {point.x:R} {point.y - 1:R}"));
    }

    void Solve()
    {
        // The loop walks a copy of dragPanels and drags each piece's first tile onto its first
        // slot.
        foreach (var piece in Level.dragPanels.ToList())
        {
            Drag(piece, Slots(piece)[0]);
        }
    }

    int Count(string line)
    {
        // Only whole lines count; Trim removes the carriage return that a Windows line end leaves
        // after the split.
        return output.ToString().Split('\n').Count(l => l.Trim() == line);
    }

    [Fact]
    public void LaunchOpensMainMenuWithSavedOrFirstProgressAndBanner()
    {
        // No file exists yet, so the 0 and 5 read next are what the game saved at launch.
        Launch();
        Assert.True(On("MainMenu"));
        Assert.Equal("0", Saved(GameManager.KEY_CURRENTLEVEL));
        Assert.Equal("5", Saved(GameManager.KEY_CURRENTHINT));
        Assert.Equal(1, Count("[ad] banner Banner at BOTTOM_CENTER"));
        Run("tap Play");
        // With no level completed only Level1 opens; with CURRENTLEVEL 3 below, Level4 is the last
        // open one, so the saved count plus one is the highest open level.
        Assert.True(scene.Find("Level1").GetComponent<Button>().interactable);
        Assert.False(scene.Find("Level2").GetComponent<Button>().interactable);

        Launch("CURRENTLEVEL=3", "CURRENTHINT=7");
        Run("tap Play", "tap NextPage");
        Assert.True(scene.Find("Level4").GetComponent<Button>().interactable);
        Assert.False(scene.Find("Level5").GetComponent<Button>().interactable);
        Run("tap Level4");
        Assert.Equal("7", Shown("HintCount"));
    }

    [Fact]
    public void DailyRewardStepsResetsAndWrapsTheStreak()
    {
        // LASTSTARTEDDATE holds DateTime.ToBinary of now minus the span, so each case sets the
        // streak and the time since the last start.
        string[] Streak(int combo, TimeSpan ago) => new[] { "CURRENTLEVEL=0", "CURRENTHINT=5", "DAILYCOMBO=" + combo, "LASTSTARTEDDATE=" + DateTime.Now.Subtract(ago).ToBinary() };
        // Color defines no Equals of its own, so the default struct comparison checks all four
        // channels.
        string[] Green() => scene.Find("DailyReward").GetComponent<DailyReward>().dayImages.Where(i => i.color.Equals(Color.green)).Select(i => i.gameObject.name).ToArray();

        // A streak of 3 resumed a day and five hours later marks Day4, and claiming raises hints
        // from 5 to 7.
        Launch(Streak(3, new TimeSpan(1, 5, 0, 0)));
        Assert.True(On("DailyReward"));
        Assert.Equal(new[] { "Day4" }, Green());
        Run("tap Claim");
        Assert.Equal("7", Saved(GameManager.KEY_CURRENTHINT));
        Assert.True(On("MainMenu"));

        Launch();
        Assert.False(On("DailyReward"));
        Assert.True(On("MainMenu"));

        // Three days away starts the streak over at Day1.
        Launch(Streak(3, TimeSpan.FromDays(3)));
        Assert.Equal(new[] { "Day1" }, Green());

        // A streak of 5 resumed a day later wraps to Day1 and saves 1.
        Launch(Streak(5, TimeSpan.FromDays(1)));
        Assert.Equal(new[] { "Day1" }, Green());
        Assert.Equal("1", Saved(GameManager.KEY_DAILYCOMBO));
    }

    [Fact]
    public void LevelSelectionLocksTurnsWrapsSwipesAndOpensLevels()
    {
        Launch();
        // Level2 is locked, so the tap is refused with a line on standard output.
        Run("tap Play", "tap Level2");
        Assert.Equal(1, Count("Level2 can't be tapped now"));
        Assert.True(On("LevelSelection"));
        Assert.Equal("1 - 2", Shown("PageLabel"));

        Run("tap NextPage");
        Assert.Equal("2 - 2", Shown("PageLabel"));
        Assert.True(On("Page2"));
        Assert.False(On("Page1"));
        Run("tap NextPage");
        Assert.Equal("1 - 2", Shown("PageLabel"));
        // A right-to-left drag moves to the next page and a left-to-right one back, both wrapping.
        Run("drag 1 0 -1 0");
        Assert.Equal("2 - 2", Shown("PageLabel"));
        Run("drag -1 0 1 0");
        Assert.Equal("1 - 2", Shown("PageLabel"));

        Run("tap Level1");
        Assert.True(On("InGame"));
        Assert.Equal("1", Shown("LevelNumber"));
        Assert.True(On("Board1"));
    }

    [Fact]
    public void PiecesSnapOnFreeSlotsOrGoBackAndACompletedLevelUnlocksTheNext()
    {
        Launch();
        Run("tap Play", "tap Level1");
        var first = Level.dragPanels[0];
        var second = Level.dragPanels[1];
        var tray = Positions(first);
        var secondTray = Positions(second);

        // (2.5, -4) is no slot, so the piece returns exactly to its tray.
        Drag(first, new Vector2(2.5f, -4f));
        Assert.Equal(tray, Positions(first));
        Assert.False(first.CheckIfPlacedInCorrectSpot());

        Drag(first, Slots(first)[0]);
        Assert.Equal(Slots(first), Positions(first));
        // A slot the first piece already covers sends the second one back.
        Drag(second, Slots(first)[0]);
        Assert.Equal(secondTray, Positions(second));
        Assert.False(second.CheckIfPlacedInCorrectSpot());

        Solve();
        Assert.True(On("LevelCompleted"));
        Assert.Equal("Level 1 completed", Shown("CompletedText"));
        Assert.Contains(Shown("Line"), scene.Find("Line").GetComponent<RandomText>().RandomTexts);
        Assert.Equal("1", Saved(GameManager.KEY_CURRENTLEVEL));

        // Solving level 1 again leaves the saved progress at 1.
        Run("tap Replay");
        Solve();
        Assert.Equal("Level 1 completed", Shown("CompletedText"));
        Assert.Equal("1", Saved(GameManager.KEY_CURRENTLEVEL));
    }

    [Fact]
    public void HintsPlacePiecesUntilNoneAreLeftThenOfferAVideo()
    {
        // The one hint places the first piece and is spent.
        Launch("CURRENTLEVEL=0", "CURRENTHINT=1");
        Run("tap Play", "tap Level1", "tap Hint");
        Assert.Equal(Slots(Level.dragPanels[0]), Positions(Level.dragPanels[0]));
        Assert.Equal("0", Saved(GameManager.KEY_CURRENTHINT));
        Assert.Equal("0", Shown("HintCount"));

        // At zero hints the tap opens the video offer, and while it is open a drag leaves the
        // piece in its tray.
        Run("tap Hint");
        Assert.True(On("VideoOffer"));
        var second = Level.dragPanels[1];
        var tray = Positions(second);
        Drag(second, Slots(second)[0]);
        Assert.Equal(tray, Positions(second));

        // After No, the space key places the next piece without spending a hint.
        Run("tap No", "key space");
        Assert.False(On("VideoOffer"));
        Assert.Equal(Slots(second), Positions(second));
        Assert.Equal("0", Saved(GameManager.KEY_CURRENTHINT));

        // Decreasing at zero leaves the hints at 0 in memory and in the file.
        GameManager.instance.DecreaseCurrentHint();
        Assert.Equal(0, GameManager.instance.PlayerHint);
        Assert.Equal("0", Saved(GameManager.KEY_CURRENTHINT));
    }

    [Fact]
    public void HintSendsBackAPieceThatSitsOnItsSlots()
    {
        Launch();
        Run("tap Play", "tap Level1");
        var first = Level.dragPanels[0];
        var free = Level.tiles.Where(t => t.Visible).Select(t => (Vector2)t.transform.position).ToList();
        // Finds another piece and a slot of the first piece such that, with that piece's first
        // tile on the slot, all its tiles land on visible slots: each of its slots is shifted by
        // the slot minus its own first slot.
        var (other, target) = (from piece in Level.dragPanels.Skip(1)
                               from slot in Slots(first)
                               where Slots(piece).All(s => free.Contains(s + slot - Slots(piece)[0]))
                               select (piece, slot)).First();
        var tray = Positions(other);
        Drag(other, target);
        Assert.True(other.CheckIfPlacedInCorrectSpot());

        // The hint places the first piece and sends the piece sitting on its slots back to the
        // tray.
        Run("tap Hint");
        Assert.Equal(Slots(first), Positions(first));
        Assert.Equal(tray, Positions(other));
        Assert.False(other.CheckIfPlacedInCorrectSpot());
    }

    [Fact]
    public void WatchedVideoGivesAHintAndANoticeThatHidesItself()
    {
        Launch("CURRENTLEVEL=0", "CURRENTHINT=0");
        Run("tap Play", "tap Level1", "tap Hint", "tap Watch");
        Assert.Equal(1, Count("[ad] rewarded video"));
        Assert.True(On("HintReceived"));
        Assert.False(On("VideoOffer"));
        Assert.Equal("1", Saved(GameManager.KEY_CURRENTHINT));
        Assert.Equal("1", Shown("HintCount"));

        // The notice is off after the scene's wait 3 command.
        Run("wait 3");
        Assert.False(On("HintReceived"));
    }

    [Fact]
    public void LeavingALevelLeavesItInItsStartingState()
    {
        Launch();
        Run("tap Play", "tap Level1");
        // The level object is kept, so later checks look at the same board after it is left and
        // reopened.
        var level = Level;
        var trays = level.dragPanels.Select(Positions).ToList();
        Drag(level.dragPanels[0], Slots(level.dragPanels[0])[0]);
        // Restart returns every piece to its tray and unsnaps every slot.
        Run("tap Restart");
        Assert.Equal(trays, level.dragPanels.Select(Positions).ToList());
        Assert.All(level.tiles, slot => Assert.False(slot.IsSnapped));

        Drag(level.dragPanels[0], Slots(level.dragPanels[0])[0]);
        // Home from a level goes to the selection, hides the board and resets its pieces.
        Run("tap Home");
        Assert.False(On("Board1"));
        Assert.True(On("LevelSelection"));
        Assert.Equal(trays, level.dragPanels.Select(Positions).ToList());

        Run("tap Level1");
        Solve();
        Run("tap NextLevel");
        Assert.True(On("Board2"));
        Assert.False(On("Board1"));
        Assert.Equal("2", Shown("LevelNumber"));

        trays = Level.dragPanels.Select(Positions).ToList();
        Solve();
        Run("tap Replay");
        Assert.True(On("Board2"));
        Assert.Equal(trays, Level.dragPanels.Select(Positions).ToList());
        Assert.All(Level.tiles, slot => Assert.False(slot.IsSnapped));

        Solve();
        // Home from the completed panel goes to the main menu instead.
        Run("tap Home");
        Assert.True(On("MainMenu"));
        Assert.False(On("Board2"));
    }

    [Fact]
    public void InterstitialComesWithEveryFifthCompletedLevel()
    {
        Launch();
        Run("tap Play", "tap Level1");
        for (int completed = 1; completed <= 10; completed++)
        {
            // Each space press places one piece, so pressing until the completed panel shows
            // finishes the level.
            while (!On("LevelCompleted"))
            {
                Run("key space");
            }
            // Integer division gives the count: none for 1 to 4 completions, one for 5 to 9, two
            // at 10; replays count too.
            Assert.Equal(completed / 5, Count("[ad] interstitial"));
            Run("tap Replay");
        }
    }

    [Fact]
    public void SoundsPlayUntilMutedAndTheChoiceLastsAcrossLaunches()
    {
        Launch();
        Run("tap Play", "tap Level1", "key space");
        Drag(Level.dragPanels[1], Slots(Level.dragPanels[1])[0]);
        // The clicks come from the Play and Level1 taps and the Hint sound from the space key.
        Assert.Equal(2, Count("[sound] ButtonClick"));
        Assert.Equal(1, Count("[sound] Hint"));
        Assert.Equal(2, Count("[sound] PickUpTile"));

        Run("tap Home", "tap Back", "tap Mute");
        Assert.Equal("Muted", scene.Find("Mute").GetComponent<Image>().sprite.name);
        // After clearing, the buffer holds only what was written while muted.
        output.GetStringBuilder().Clear();
        Run("tap Play", "tap Level1", "key space");
        Drag(Level.dragPanels[1], Slots(Level.dragPanels[1])[0]);
        Assert.DoesNotContain("[sound]", output.ToString());

        Launch();
        Launch();
        Assert.Equal("Muted", scene.Find("Mute").GetComponent<Image>().sprite.name);
        Run("tap Play");
        Assert.DoesNotContain("[sound]", output.ToString());

        Run("tap Back", "tap Mute");
        Launch();
        Run("tap Play");
        Assert.Equal("NotMuted", scene.Find("Mute").GetComponent<Image>().sprite.name);
        // Only one click since the clear means the taps made while muted stayed silent.
        Assert.Equal(1, Count("[sound] ButtonClick"));

        // A mute button that is on when the scene loads wakes before any Start has run.
        Run("tap Back", "tap Mute");
        // An empty world holding just these two objects must already have its only AudioSource
        // muted, from the choice saved by the tap above.
        World.Launch();
        World.Load(() =>
        {
            new GameObject("SoundManager", typeof(SoundManager));
            new GameObject("Mute", typeof(Image), typeof(MuteButton));
        });
        Assert.True(Object.FindObjectsOfType<AudioSource>(true).Single().mute);
    }

    [Fact]
    public void PanelsSlideInFromTheirSideAndOverlaysSwitchOffTheGameButtons()
    {
        Launch("CURRENTLEVEL=0", "CURRENTHINT=0");
        Run("tap Play");
        var first = scene.Find("Page1").GetComponent<RectTransform>();
        var second = scene.Find("Page2").GetComponent<RectTransform>();
        // Passing false leaves the slide unfinished, so one frame in, Page2 is still more than 800
        // units to the left; after Settle it rests at zero.
        scene.Run("tap PreviousPage", false);
        World.Frame();
        Assert.True(second.anchoredPosition.x < -800);
        scene.Settle();
        Assert.Equal(Vector2.zero, second.anchoredPosition);
        // NextPage wraps to Page1, which enters from the right.
        scene.Run("tap NextPage", false);
        World.Frame();
        Assert.True(first.anchoredPosition.x > 800);
        scene.Settle();
        Assert.Equal(Vector2.zero, first.anchoredPosition);

        Run("tap Level1");
        Assert.Equal("0", Shown("HintCount"));
        var buttons = new[] { "Hint", "Restart", "Home" }.Select(n => scene.Find(n).GetComponent<Button>()).ToList();
        // The video offer switches the Hint, Restart and Home buttons off until No closes it.
        Run("tap Hint");
        Assert.All(buttons, b => Assert.False(b.interactable));
        Run("tap No");
        Assert.All(buttons, b => Assert.True(b.interactable));
    }

    [Fact]
    public void CloudsDriftFifteenUnitsRightAndVanish()
    {
        Launch();
        var cloud = Object.FindObjectsOfType<CloudMover>(false).Single();
        var start = scene.Find("CloudSpawner").transform.position;
        var last = cloud.transform.position;
        // At most 4800 frames; the loop stops once the cloud is gone even from the list that
        // includes inactive objects.
        for (int frame = 0; frame < 80 * 60 && Object.FindObjectsOfType<CloudMover>(true).Contains(cloud); frame++)
        {
            Assert.True(cloud.transform.position.x >= last.x);
            last = cloud.transform.position;
            World.Frame();
        }
        Assert.DoesNotContain(cloud, Object.FindObjectsOfType<CloudMover>(true));
        // The last position seen before removal is 15 units right of the spawner, to three
        // decimals.
        Assert.Equal(start.x + 15, last.x, 3);
    }

    [Fact]
    public void LevelGeneratorLaysOutHidesSplitsAndClears()
    {
        Launch();
        var generator = scene.Generator;
        var board = new GameObject("TestBoard", typeof(Level));
        var pieces = new GameObject("TestPieces");
        // Fresh objects keep the game's own boards untouched.
        generator.level = board;
        generator.panels = pieces;
        generator.xLenght = 4;
        generator.yLenght = 3;
        Random.InitState(2);
        generator.Generate();
        var slots = board.GetComponent<Level>().tiles;
        void EachVisibleSlotHasOnePieceTile()
        {
            var pieceTiles = board.GetComponent<Level>().dragPanels.SelectMany(p => p.tiles).Select(t => t.GetComponent<DragTile>().CorrectTile).ToList();
            Assert.All(slots, slot => Assert.Equal(slot.Visible ? 1 : 0, pieceTiles.Count(t => t == slot)));
        }
        // A 4 by 3 grid gives 12 slots; the index is x times 3 plus y, so index 5 is x 1, y 2, at
        // 0.55 units a step.
        Assert.Equal(12, board.transform.childCount);
        Assert.Equal(new Vector3(1 * .55f, 2 * .55f, 0), slots[1 * 3 + 2].transform.position);

        slots[0].Visible = false;
        // A hidden slot loses its renderer and reads as snapped.
        generator.UpdateTiles();
        Assert.False(slots[0].GetComponent<SpriteRenderer>().enabled);
        Assert.True(slots[0].IsSnapped);
        Assert.True(slots[1].GetComponent<SpriteRenderer>().enabled);

        generator.BuildBlocks();
        EachVisibleSlotHasOnePieceTile();
        Assert.Equal(pieces.transform.childCount, board.GetComponent<Level>().dragPanels.Count);

        // Seed 1 starts the first piece on the hidden slot; with seed 0 it runs into a corner short
        // of its size.
        foreach (var (seed, min, max) in new[] { (1, 2, 4), (0, 4, 8) })
        {
            generator.ClearAllValues();
            (generator.MinTile, generator.MaxTile) = (min, max);
            Random.InitState(seed);
            generator.Generate();
            slots[0].Visible = false;
            generator.UpdateTiles();
            generator.BuildBlocks();
            EachVisibleSlotHasOnePieceTile();
        }

        generator.ClearAllValues();
        Assert.Equal(0, board.transform.childCount);
        Assert.Equal(0, pieces.transform.childCount);
        // slots is the list read after the first Generate, so it is empty only if ClearAllValues
        // empties that same list, the one the loop above refilled.
        Assert.Empty(slots);
    }
}
