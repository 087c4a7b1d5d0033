// The host's part, which the engine and the game's scene file do in the real build: it creates the
// scene's objects, sets their fields and wires every button to the scripts, builds the levels with
// LevelGenerator as the level designer does in the editor, runs the frames, turns the player's
// commands into taps, touches and keys, and prints the screen. Art is blank: sprites and clips are
// empty placeholders with names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Everything is created inside World.Load, so every field and listener is set before any Awake or
/// OnEnable runs. After that, Run turns each command into button clicks, touches, keys and frames,
/// and Show reads the resulting state back as text.
/// </summary>
public class Scene
{
    /// <summary>
    /// Width, height and the slots (index x * height + y) a level hides.
    /// </summary>
    static readonly (int width, int height, int[] hidden)[] LevelSizes =
    {
        (3, 3, new int[0]), (3, 4, new int[0]), (4, 4, new[] { 0 }), (4, 5, new int[0]), (5, 5, new[] { 0, 24 }), (5, 6, new int[0])
    };
    /// <summary>
    /// With six levels this gives two pages: levels 1 to 3 on Page1 and levels 4 to 6 on Page2.
    /// </summary>
    const int ButtonsPerPage = 3;
    /// <summary>
    /// Used only to place things. A board's root is moved left by (width - 1) * Spacing / 2, so
    /// width 4 gives -0.825. The piece tray is moved down by height * Spacing + .75, so height 3
    /// gives 2.4.
    /// </summary>
    const float Spacing = .55f;

    /// <summary>
    /// Filled by AddScreen in creation order. Show lists the active screens in this order.
    /// </summary>
    readonly List<GameObject> screens = new List<GameObject>();
    /// <summary>
    /// Must be set before the first Button call, because Button adds sound.PlayButtonClick to every
    /// click.
    /// </summary>
    SoundManager sound;

    /// <summary>
    /// The same generator builds all six levels. After Build it still holds the last level's sizes,
    /// board and tray.
    /// </summary>
    public LevelGenerator Generator { get; private set; }

    /// <summary>
    /// A new launch: an empty world, the scene loaded, and its first frames run.
    /// </summary>
    public static Scene Launch()
    {
        // Clears the objects and static references left by any earlier launch and reloads
        // PlayerPrefs, so a second Launch starts fresh.
        World.Launch();
        var scene = new Scene();
        // Build runs while World.loading is true. Components added here get no Awake until the
        // whole scene is wired.
        World.Load(scene.Build);
        // Lets every Start run and the opening slides finish before the first Show.
        scene.Settle();
        return scene;
    }

    void Build()
    {
        Make("Main Camera", null, typeof(Camera)).transform.position = new Vector3(0, 0, -10);

        // This comes ahead of the screens because every Button created below needs sound.
        sound = Make("SoundManager", null, typeof(SoundManager)).GetComponent<SoundManager>();
        sound.ButtonClick = new AudioClip { name = "ButtonClick" };
        sound.PickUpTile = new AudioClip { name = "PickUpTile" };
        sound.Hint = new AudioClip { name = "Hint" };
        var ads = Make("AdManager", null, typeof(AdManager)).GetComponent<AdManager>();
        var menu = Make("MenuManager", null, typeof(MenuManager)).GetComponent<MenuManager>();
        var game = Make("GameManager", null, typeof(GameManager)).GetComponent<GameManager>();
        var controller = Make("LevelController", null, typeof(LevelController)).GetComponent<LevelController>();

        var canvas = Make("Canvas", null, typeof(RectTransform));
        var mainMenu = AddScreen("MainMenu", canvas);
        Slide(mainMenu, MovePanel.MoveFrom.UP);
        var daily = AddScreen("DailyReward", canvas, typeof(DailyReward));
        Slide(daily, MovePanel.MoveFrom.DOWN);
        var selection = AddScreen("LevelSelection", canvas, typeof(LevelSelection)).GetComponent<LevelSelection>();
        var inGame = AddScreen("InGame", canvas);
        var completed = AddScreen("LevelCompleted", canvas);
        Slide(completed, MovePanel.MoveFrom.UP).ComeFromRandomSide = true;
        var videoOffer = AddScreen("VideoOffer", canvas, typeof(DisableTopPanel));
        var hintReceived = AddScreen("HintReceived", canvas, typeof(NewHint));

        // These are plain field assignments. They work because no script has woken yet.
        menu.MainMenu = mainMenu;
        menu.InGamePanel = inGame;
        menu.LevelCompletedPanel = completed;
        menu.WantToWatchVideoPanel = videoOffer;
        menu.ReceiveHintPanel = hintReceived;
        game.lvlSelection = selection;
        game.dailyRewardPanel = daily;

        // Listeners run in the order they were added, so each button plays the click sound first,
        // then its actions left to right.
        Button("Play", mainMenu, () => menu.NextScreen(selection.gameObject));
        var mute = Button("Mute", mainMenu).gameObject;
        mute.AddComponent<Image>();
        var muteButton = mute.AddComponent<MuteButton>();
        muteButton.Muted = new Sprite { name = "Muted" };
        muteButton.NotMuted = new Sprite { name = "NotMuted" };
        // Added after Button's own click-sound listener, so the sound plays before the sprite
        // toggles.
        mute.GetComponent<Button>().onClick.AddListener(muteButton.ToggleMute);

        var dailyReward = daily.GetComponent<DailyReward>();
        Label("Title", daily, "Daily reward");
        // Day1 to Day5 go into dayImages in order, so day d sits at index d - 1.
        for (int day = 1; day <= 5; day++)
        {
            dailyReward.dayImages.Add(Make("Day" + day, daily, typeof(RectTransform), typeof(Image)).GetComponent<Image>());
        }
        // ClaimHints runs before the switch back to the main menu.
        Button("Claim", daily, dailyReward.ClaimHints, () => menu.NextScreen(mainMenu));

        // page * 3 < 6 holds for pages 0 and 1. The inner loop covers levels page * 3 up to min(6,
        // page * 3 + 3) - 1. Only Page1 starts active.
        for (int page = 0; page * ButtonsPerPage < LevelSizes.Length; page++)
        {
            var panel = Make("Page" + (page + 1), selection.gameObject, typeof(RectTransform));
            Slide(panel, MovePanel.MoveFrom.RIGHT);
            panel.SetActive(page == 0);
            selection.LevelSelectionPanels.Add(panel);
            for (int level = page * ButtonsPerPage; level < Math.Min(LevelSizes.Length, (page + 1) * ButtonsPerPage); level++)
            {
                var levelButton = Button("Level" + (level + 1), panel);
                Label("Number", levelButton.gameObject, "");
                // LoadLevel runs before NextScreen, so the level is chosen before the InGame
                // screen comes in.
                levelButton.onClick.AddListener(levelButton.gameObject.AddComponent<LevelSelectionButton>().LoadLevel);
                levelButton.onClick.AddListener(() => menu.NextScreen(inGame));
            }
        }
        selection.levelText = Label("PageLabel", selection.gameObject, "");
        // NextPage is made before PreviousPage. Each foreach iteration has its own next, so each
        // lambda keeps its own true or false.
        foreach (var next in new[] { true, false })
        {
            var pageButton = Button(next ? "NextPage" : "PreviousPage", selection.gameObject).gameObject.AddComponent<LevelSelectionNextPrevButton>();
            pageButton.levelSelection = selection;
            pageButton.GetComponent<Button>().onClick.AddListener(() => pageButton.NextLevelPanelScreen(next));
            // On a tap, the button's own NextLevelPanelScreen runs before the selection's
            // NextPanel or PreviousPanel.
            pageButton.GetComponent<Button>().onClick.AddListener(next ? selection.NextPanel : selection.PreviousPanel);
        }
        Button("Back", selection.gameObject, () => menu.NextScreen(mainMenu));

        controller.CurrentLevelText = Label("LevelNumber", inGame, "");
        var hint = Button("Hint", inGame, controller.Hint);
        hint.gameObject.AddComponent<UpdateHintButton>();
        // The hint count is a text child of the Hint button, given to the controller as
        // HintButton.
        controller.HintButton = Make("HintCount", hint.gameObject, typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        var restart = Button("Restart", inGame, controller.ResetLevel);
        // GoHomeFromInGame runs before the switch to level selection.
        var home = Button("Home", inGame, controller.GoHomeFromInGame, () => menu.NextScreen(selection.gameObject));

        Make("CompletedText", completed, typeof(RectTransform), typeof(TextMeshProUGUI), typeof(LevelCompletedText));
        Label("Line", completed, "").gameObject.AddComponent<RandomText>().RandomTexts.AddRange(new[] { "Well done!", "Perfect fit!", "Great job!" });
        Button("NextLevel", completed, controller.LoadNextLevel, () => menu.NextScreen(inGame));
        Button("Replay", completed, controller.ReplayCompletedLevel, () => menu.NextScreen(inGame));
        Button("Home", completed, () => menu.NextScreen(mainMenu));

        // These are the InGame screen's Hint, Restart and Home buttons made above.
        videoOffer.GetComponent<DisableTopPanel>().buttonsToDisable.AddRange(new[] { hint, restart, home });
        Label("Title", videoOffer, "Out of hints. Watch a video for one?");
        // The ad runs first, then CancelVideoView. With this order, the ad's result comes before
        // the offer is closed.
        Button("Watch", videoOffer, () => ads.ShowAd(""), menu.CancelVideoView);
        Button("No", videoOffer, menu.CancelVideoView);
        Label("Title", hintReceived, "Hint received!");

        // This parent is inactive, so the templates under it get no messages and are skipped by
        // FindObjectsOfType(false). A template object is itself active, so a copy placed under an
        // active parent is live.
        var prefabs = Make("Prefabs", null);
        prefabs.SetActive(false);
        Generator = Make("LevelGenerator", null, typeof(LevelGenerator)).GetComponent<LevelGenerator>();
        Generator.prefabTile = Make("Slot", prefabs, typeof(Tile), typeof(SpriteRenderer));
        Generator.dragTile = Make("PieceTile", prefabs, typeof(DragTile), typeof(SpriteRenderer), typeof(BoxCollider2D));
        Generator.dragTile.GetComponent<BoxCollider2D>().size = new Vector2(.5f, .5f);
        Generator.DragPanelPrefab = Make("Piece", prefabs, typeof(DragPanel));
        Generator.MinTile = 2;
        Generator.MaxTile = 4;
        Generator.colors.AddRange(new[] { new Color(1, 0, 0), new Color(0, 0, 1), new Color(1, 1, 0) });
        // Seeds before any level is built, so the same seed gives the same boards on every launch
        // as long as the draws happen in the same order.
        Random.InitState(2024);
        // ToArray forces all six BuildLevel calls to run here, in index order, right after the
        // seed.
        controller.levels = LevelSizes.Select((size, index) => BuildLevel(index, size.width, size.height, size.hidden)).ToArray();

        var spawner = Make("CloudSpawner", null, typeof(CloudSpawner)).GetComponent<CloudSpawner>();
        spawner.transform.position = new Vector3(-10, 2, 0);
        spawner.MinTimer = 8;
        spawner.MaxTimer = 15;
        spawner.MaxHeight = 3;
        spawner.CloudPrefabs.Add(Make("Cloud", prefabs, typeof(CloudMover), typeof(SpriteRenderer)));
    }

    /// <summary>
    /// As the designer does: Generate, hide some slots, BuildBlocks, and start over until every
    /// visible slot has exactly one piece tile and no hidden slot has one. Then the pieces move to a
    /// tray below the board. Returns the Level object, under a parent that is off until it is loaded.
    /// </summary>
    GameObject BuildLevel(int index, int width, int height, int[] hidden)
    {
        // Board root, with Level and Pieces as siblings under it. Both children are made before
        // the root is moved, so they keep local position zero and move with it.
        var root = Make("Board" + (index + 1), null);
        var board = Make("Level", root, typeof(Level));
        board.tag = "LevelTiles";
        var pieces = Make("Pieces", root);
        // Centres the board on x = 0. Width 3 gives -0.55.
        root.transform.position = new Vector3(-(width - 1) * Spacing / 2, .5f, 0);
        // The root stays off, so the board and its pieces get no messages until something turns it
        // on. Show checks this same flag.
        root.SetActive(false);
        var level = board.GetComponent<Level>();
        // The field names are used as spelled. They are reassigned for each level before
        // generating.
        Generator.xLenght = width;
        Generator.yLenght = height;
        Generator.level = board;
        Generator.panels = pieces;
        do
        {
            // Each attempt starts from cleared values. The loop repeats until every visible slot
            // is the CorrectTile of exactly one piece tile and every hidden slot of none. For
            // example, level 3 needs no piece tile targeting slot 0.
            Generator.ClearAllValues();
            Generator.Generate();
            foreach (int slot in hidden)
            {
                // Hiding happens after Generate creates the slots and before UpdateTiles and
                // BuildBlocks. Slot 24 of the 5 by 5 level is x = 4, y = 4.
                level.tiles[slot].Visible = false;
            }
            Generator.UpdateTiles();
            Generator.BuildBlocks();
        }
        while (level.tiles.Any(slot => level.dragPanels.SelectMany(p => p.tiles).Count(t => t.GetComponent<DragTile>().CorrectTile == slot) != (slot.Visible ? 1 : 0)));
        // Only the Pieces parent moves. Piece children keep their local offsets, so the whole tray
        // drops by height * Spacing + .75.
        pieces.transform.position = pieces.transform.position - new Vector3(0, height * Spacing + .75f, 0);
        // Returns the Level object, not the root. Show reaches the root through
        // level.transform.parent.
        return board;
    }

    static GameObject Make(string name, GameObject parent, params Type[] types)
    {
        var go = new GameObject(name, types);
        // Setting parent keeps the world position, and a new object sits at the origin. A child
        // made under a parent that has already moved therefore gets a local position that cancels
        // the parent's.
        go.transform.parent = parent?.transform;
        return go;
    }

    GameObject AddScreen(string name, GameObject parent, params Type[] types)
    {
        // Putting RectTransform among the types makes the screen a UI object.
        var screen = Make(name, parent, types.Prepend(typeof(RectTransform)).ToArray());
        // Screens start off. The same applies to their children while their parent is inactive.
        screen.SetActive(false);
        screens.Add(screen);
        return screen;
    }

    static MovePanel Slide(GameObject panel, MovePanel.MoveFrom from)
    {
        var move = panel.AddComponent<MovePanel>();
        move.WhereToMoveFrom = from;
        move.MovementSpeed = 6;
        return move;
    }

    static Text Label(string name, GameObject parent, string text)
    {
        var label = Make(name, parent, typeof(RectTransform), typeof(Text)).GetComponent<Text>();
        label.text = text;
        return label;
    }

    /// <summary>
    /// Every button's click plays the click sound first.
    /// </summary>
    Button Button(string name, GameObject parent, params UnityAction[] actions)
    {
        // The click sound is always the first listener, ahead of the given actions.
        var button = Make(name, parent, typeof(RectTransform), typeof(Button)).GetComponent<Button>();
        button.onClick.AddListener(sound.PlayButtonClick);
        foreach (var action in actions)
        {
            button.onClick.AddListener(action);
        }
        return button;
    }

    /// <summary>
    /// An object of the scene by name, the one that shows where several share it.
    /// </summary>
    public GameObject Find(string name)
    {
        // Inactive objects are included. OrderBy puts active ones first (false sorts before true)
        // and keeps creation order among equals. Of the two Home buttons, the one on the screen
        // that is showing wins.
        return Object.FindObjectsOfType<Transform>(true).Select(t => t.gameObject).Where(o => o.name == name)
            .OrderBy(o => !o.activeInHierarchy).FirstOrDefault();
    }

    /// <summary>
    /// Runs one command and then, unless settle is false, the frames that what it started needs.
    /// Returns false on quit.
    /// </summary>
    public bool Run(string line, bool settle = true)
    {
        // Repeated spaces are dropped, so "tap   Play" works.
        var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // A word that is not a number becomes NaN. This makes "drag 1 x 2 3" fail the drag guard
        // and fall to default.
        var numbers = words.Skip(1).Select(w => float.TryParse(w, NumberStyles.Float, CultureInfo.InvariantCulture, out float f) ? f : float.NaN).ToArray();
        if (words.Length > 0)
        {
            Console.WriteLine("> " + line.Trim());
        }
        // A blank line has no first word. It is ignored and reading goes on.
        switch (words.FirstOrDefault())
        {
            case null:
                return true;
            case "quit":
                return false;
            case "tap" when words.Length == 2:
                var button = Find(words[1])?.GetComponent<Button>();
                // Find prefers an active match. A name that exists only on hidden objects reports
                // "can't be tapped now" rather than "no button".
                if (button == null || !button.gameObject.activeInHierarchy || !button.interactable)
                {
                    Console.WriteLine(button == null ? "no button " + words[1] : words[1] + " can't be tapped now");
                    return true;
                }
                // Runs every listener, the click sound included.
                button.onClick.Invoke();
                break;
            case "drag" when numbers.Length == 4 && !numbers.Any(float.IsNaN):
                // Drag ends are given in world units and turned into screen points for the touch.
                var from = Camera.main.WorldToScreenPoint(new Vector3(numbers[0], numbers[1], 0));
                var to = Camera.main.WorldToScreenPoint(new Vector3(numbers[2], numbers[3], 0));
                // One touch takes six frames: Began at the start, four Moved steps at 25, 50, 75
                // and 100 percent of the way, then Ended.
                Input.SetTouch(TouchPhase.Began, from);
                World.Frame();
                for (int step = 1; step <= 4; step++)
                {
                    Input.SetTouch(TouchPhase.Moved, Vector2.Lerp(from, to, step / 4f));
                    World.Frame();
                }
                Input.SetTouch(TouchPhase.Ended, to);
                World.Frame();
                break;
            case "key" when words.Length == 2 && words[1] == "space":
                Input.PressKey(KeyCode.Space);
                World.Frame();
                break;
            // Seconds become rounded frames: 2.5 gives 150 and 0.01 gives 1. It returns without
            // Settle, so motion is left mid-way.
            case "wait" when numbers.Length == 1 && numbers[0] >= 0:
                for (int frame = 0; frame < Math.Round(numbers[0] * 60); frame++)
                {
                    World.Frame();
                }
                return true;
            // Also catches known verbs with wrong arguments, such as "tap" alone or "key enter".
            default:
                Console.WriteLine("unknown command: " + line.Trim());
                return true;
        }
        if (settle)
        {
            Settle();
        }
        return true;
    }

    /// <summary>
    /// Runs frames in steps of 1.5 s, enough for a panel to slide in, until no coroutine or tween
    /// is left, for a minute at most.
    /// </summary>
    public void Settle()
    {
        // At least one round of 90 frames runs. More rounds follow while World.Busy, up to 40
        // rounds, which is 3600 frames or 60 s of game time.
        for (int round = 0; round == 0 || World.Busy && round < 40; round++)
        {
            for (int frame = 0; frame < 90; frame++)
            {
                World.Frame();
            }
        }
    }

    /// <summary>
    /// The screens and overlays that are on with their texts, the buttons that can be tapped, the
    /// level's board and pieces while one shows, and the clouds.
    /// </summary>
    public string Show()
    {
        var shown = new StringBuilder();
        foreach (var screen in screens.Where(s => s.activeInHierarchy))
        {
            shown.AppendLine("[" + screen.name + "]" + string.Concat(Texts(screen.transform)));
        }
        // Only active, interactable buttons are listed. Names can repeat.
        shown.AppendLine("buttons: " + string.Join(" ", Object.FindObjectsOfType<Button>(false).Where(b => b.interactable).Select(b => b.gameObject.name)));
        var level = LevelController.instance.currentLevel;
        // The board shows only while its Board root is switched on.
        if (level != null && level.transform.parent.gameObject.activeSelf)
        {
            Board(shown, level);
        }
        shown.AppendLine("clouds:" + string.Concat(Object.FindObjectsOfType<CloudMover>(false).Select(c => " " + (Vector2)c.transform.position)));
        return shown.ToString();
    }

    /// <summary>
    /// Walks the tree depth first, yielding each child before its own children. Children whose own
    /// flag is off are skipped along with their subtree.
    /// </summary>
    static IEnumerable<string> Texts(Transform parent)
    {
        foreach (Transform child in parent)
        {
            var go = child.gameObject;
            if (!go.activeSelf)
            {
                continue;
            }
            var image = go.GetComponent<Image>();
            // Takes the first that applies: a Text's text, a TextMeshProUGUI's text, the Image
            // sprite's name, or "green" for a plain green Image.
            var text = go.GetComponent<Text>()?.text ?? go.GetComponent<TextMeshProUGUI>()?.text
                ?? image?.sprite?.name ?? (image != null && image.color.Equals(Color.green) ? "green" : null);
            if (text != null)
            {
                yield return " " + go.name + "=\"" + text + "\"";
            }
            foreach (var inner in Texts(child))
            {
                yield return inner;
            }
        }
    }

    /// <summary>
    /// '.' a free slot, the piece's letter where a piece covers it, blank where a slot is hidden;
    /// world x of each column above, world y of each row before it.
    /// </summary>
    static void Board(StringBuilder shown, Level level)
    {
        // Rows and columns are matched on these two-decimal strings, so positions that round alike
        // share a row or column.
        string Number(float f) => f.ToString("0.00", CultureInfo.InvariantCulture);
        // The first piece in dragPanels is A, the second B, and so on.
        string Letter(DragPanel piece) => ((char)('A' + level.dragPanels.IndexOf(piece))).ToString();
        // Columns appear in the order the tiles first show them.
        var columns = level.tiles.Select(t => Number(t.transform.position.x)).Distinct().ToList();
        shown.AppendLine("board:  " + string.Concat(columns.Select(x => x.PadLeft(6))));
        // Rows run from the highest y to the lowest. Within a row, slots stay in tiles order.
        foreach (var row in level.tiles.GroupBy(t => Number(t.transform.position.y)).OrderByDescending(r => float.Parse(r.Key, CultureInfo.InvariantCulture)))
        {
            shown.Append(row.Key.PadLeft(7) + " ");
            foreach (var slot in row)
            {
                // A slot shows a letter only while it is snapped to an object. The letter comes
                // from the DragPanel that is the parent of the snapped tile.
                string cell = !slot.Visible ? " " : slot.IsSnapped && slot.SnappedObject != null ? Letter(slot.SnappedObject.transform.parent.GetComponent<DragPanel>()) : ".";
                shown.Append(cell.PadLeft(6));
            }
            shown.AppendLine();
        }
        foreach (var piece in level.dragPanels)
        {
            // Each piece line also gives its tiles' world positions, useful for choosing drag
            // start points.
            shown.AppendLine("piece " + Letter(piece) + (piece.CheckIfPlacedInCorrectSpot() ? " placed:" : " not placed:")
                + string.Concat(piece.tiles.Select(t => " " + (Vector2)t.transform.position)));
        }
    }
}
