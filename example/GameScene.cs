/*
 * Builds a headless copy of the game's scene and lets a caller drive it as a player would. The
 * constructor puts every manager on one "Managers" object and wires their references. It then
 * hangs the panels, tiles, picture formats, answer grids and the hidden answer-slot template under
 * the panels, and gives each sprite a named blank. No script has run when the constructor returns:
 * the first RunFrames gives every behaviour its Awake and Start through Engine.Step. After that,
 * Press turns a typed command into the call its button would make, and Screen reads the resulting
 * state back as lines of text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The scene as the editor would hold it, with every Inspector field wired, its buttons, and its
/// screen as text. The example and the tests both build it here.
/// </summary>
public class GameScene
{
    public GameManager gameManager;
    public CategoryManager categoryManager;
    public UIManager uiManager;
    public StoreManager storeManager;

    public GameScene()
    {
        // All six managers share this one root object, which is active, so a
        // FindObjectOfType<GameManager> call, such as the one in ThisAwnserLetter, finds the
        // manager here.
        GameObject managers = new GameObject("Managers");
        gameManager = managers.AddComponent<GameManager>();
        categoryManager = managers.AddComponent<CategoryManager>();
        uiManager = managers.AddComponent<UIManager>();
        storeManager = managers.AddComponent<StoreManager>();
        // No field keeps SaveLoadManager; the tests reach it through gameManager.saveLoadManager.
        SaveLoadManager saveLoadManager = managers.AddComponent<SaveLoadManager>();
        managers.AddComponent<AdsManager>();
        // These assignments do the work of dragging references in the Inspector; any manager
        // reference not set here stays null.
        saveLoadManager.categoryManager = categoryManager;
        storeManager.saveLoadManager = saveLoadManager;
        gameManager.categoryManager = categoryManager;
        gameManager.saveLoadManager = saveLoadManager;
        gameManager.uiManager = uiManager;

        // Panels 0 to 8 as UIManager counts them; the game opens on the categories.
        uiManager.panels = new[] { "Main Menu", "Categories", "Store", "Settings", "Game", "Pause", "Failed", "Success", "Whirl" }.Select(n => new GameObject(n)).ToArray();
        // Only panel 1 stays active, so everything under Game (panel 4) is inactive in the
        // hierarchy and gets no Update until "start" calls ChangeUI(4).
        uiManager.ChangeUI(1);
        // The stub AudioSource logs its object's name when played, so these names are what Screen
        // prints and the tests count.
        uiManager.correctAnswerSound = new GameObject("Correct Answer Sound").AddComponent<AudioSource>();
        uiManager.wrongAnswerSound = new GameObject("Wrong Answer Sound").AddComponent<AudioSource>();
        Transform game = uiManager.panels[4].transform;
        // Gold shows on both the Game and the Store panels; Screen reads only the first.
        storeManager.goldTexts = new[] { Add("Gold", game).AddComponent<Text>(), Add("Gold", uiManager.panels[2].transform).AddComponent<Text>() };
        gameManager.categoryImage = Add("Category Image", game).AddComponent<Image>();
        // The cover starts hidden; Press reads its activeSelf to ignore tile and slot presses
        // while it is up.
        gameManager.preventActionsUI = Add("Prevent Actions", game);
        gameManager.preventActionsUI.SetActive(false);
        // Both of these sit under the Whirl panel (8) and are only seen while it is enabled.
        gameManager.nextUIImange = Add("Next Image", uiManager.panels[8].transform).AddComponent<Image>();
        gameManager.nextUIQuestionWord = Add("Next Word", uiManager.panels[8].transform).AddComponent<Text>();
        gameManager.questionsUnlockedText = Add("Unlocked Text", uiManager.panels[7].transform).AddComponent<Text>();

        // Screen and the tests identify states by these sprite names, e.g. a slot whose background
        // is "correct".
        gameManager.defaultImage = Blank("default");
        gameManager.correctImage = Blank("correct");
        gameManager.wrongimage = Blank("wrong");
        gameManager.hintImage = Blank("hint");
        gameManager.disableImage = Blank("disable");

        // The answer slot is a prefab: it lies under an inactive holder, and its copies go into the grids.
        GameObject prefabs = new GameObject("Prefabs");
        // With the holder inactive, the template never gets Update and is never found by
        // FindObjectOfType. Instantiate copies the template's own activeSelf, which is true, so a
        // copy placed in a grid is live.
        prefabs.SetActive(false);
        // A copy is named "Letter_Awnser(Clone)", but its child keeps the name
        // "Letter_Background", which Screen and the tests Find.
        gameManager.letterAwnserTemplate = Add("Letter_Awnser", prefabs.transform);
        gameManager.letterAwnserTemplate.AddComponent<ThisAwnserLetter>();
        gameManager.letterAwnserTemplate.AddComponent<Text>();
        GameObject background = Add("Letter_Background", gameManager.letterAwnserTemplate.transform);
        background.AddComponent<Image>().sprite = gameManager.defaultImage;
        // The stub Animator adds each SetTrigger name to Engine.log, so triggers show up in
        // Screen's last line.
        background.AddComponent<Animator>();
        // A tile's position in this list is the N of "tile N".
        gameManager.letterGameObjects = new List<GameObject>();
        for (int x = 0; x < 12; x++)
        {
            GameObject letter = Add("Letter " + x, game);
            letter.AddComponent<ThisLetter>();
            letter.AddComponent<Text>();
            // ThisLetter.Update shows this child when the tile has been used; Screen then prints
            // "-" for that tile.
            Add("Disabled", letter.transform).AddComponent<Image>();
            gameManager.letterGameObjects.Add(letter);
        }

        // Five entries so that index n is format n; index 0 is left null.
        GameObject[] formats = new GameObject[5];
        Image[][] images = new Image[5][];
        for (int n = 1; n <= 4; n++)
        {
            formats[n] = Add("Format " + n, game);
            formats[n].SetActive(false);
            // Format n gets n images, named "Image 1" to "Image n"; e.g. format 3 has three.
            images[n] = Enumerable.Range(1, n).Select(i => Add("Image " + i, formats[n].transform).AddComponent<Image>()).ToArray();
        }
        gameManager.format1 = formats[1];
        gameManager.format1QuestionImage1 = images[1][0];
        gameManager.format2 = formats[2];
        gameManager.format2QuestionImage1 = images[2][0];
        gameManager.format2QuestionImage2 = images[2][1];
        gameManager.format3 = formats[3];
        gameManager.format3QuestionImage1 = images[3][0];
        gameManager.format3QuestionImage2 = images[3][1];
        gameManager.format3QuestionImage3 = images[3][2];
        gameManager.format4 = formats[4];
        gameManager.format4QuestionImage1 = images[4][0];
        gameManager.format4QuestionImage2 = images[4][1];
        gameManager.format4QuestionImage3 = images[4][2];
        gameManager.format4QuestionImage4 = images[4][3];
        // Grid format 1 holds one row of slots and format 2 holds two rows.
        gameManager.gridFormat1 = Add("Grid Format 1", game);
        gameManager.gridFormat2 = Add("Grid Format 2", game);
        gameManager.gridFormat1Grid1 = Add("Grid 1", gameManager.gridFormat1.transform);
        gameManager.gridFormat2Grid1 = Add("Grid 1", gameManager.gridFormat2.transform);
        gameManager.gridFormat2Grid2 = Add("Grid 2", gameManager.gridFormat2.transform);

        // The tests rely on these values: a right answer takes 700 gold to 725, and a hint takes
        // 700 to 450.
        gameManager.questionsToAsk = 3;
        gameManager.goldToAddOnQuestionRight = 25;
        gameManager.goldToRemoveOnHintUse = 250;
        // Indexes in this list are the category numbers used by "category N" and by the play-mode
        // list.
        categoryManager.defaultCategories = new List<DefaultCategory>
        {
            Category("Animals", Question("elephant", 4), Question("cat", 1), Question("fish", 3), Question("dog", 2), Question("crocodile", 1)),
            Category("Food", Question("pear", 1), Question("apple", 2)),
        };
    }

    private static GameObject Add(string name, Transform parent)
    {
        GameObject child = new GameObject(name);
        // The stub keeps only the parent link; the object itself was already registered with
        // Engine by its constructor.
        child.transform.SetParent(parent, false);
        return child;
    }

    // Art is not shipped: each sprite is a blank placeholder with a name.
    private static Sprite Blank(string name)
    {
        return new Sprite { name = name };
    }

    private static DefaultCategory Category(string name, params Question[] questions)
    {
        // The category image is named after the category, so Screen prints e.g. "category image:
        // Animals".
        return new DefaultCategory { category = new Category { categoryImage = Blank(name) }, questions = questions.ToList() };
    }

    private static Question Question(string word, int images)
    {
        // Names run "word 1" to "word n", and ElementAtOrDefault leaves the unused picture fields
        // null. E.g. fish with 3 fills three images and leaves questionImage4 null. images must be
        // at least 1, because sprites[0] is read unconditionally.
        Sprite[] sprites = Enumerable.Range(1, images).Select(n => Blank(word + " " + n)).ToArray();
        return new Question { questionWord = word, questionImage1 = sprites[0], questionImage2 = sprites.ElementAtOrDefault(1), questionImage3 = sprites.ElementAtOrDefault(2), questionImage4 = sprites.ElementAtOrDefault(3) };
    }

    public void RunFrames(int count)
    {
        // Each frame advances 0.1 seconds, so Program's RunFrames(10) is one second.
        for (int x = 0; x < count; x++)
        {
            Engine.Step(0.1f);
        }
    }

    /// <summary>
    /// Does what the button named by the command does; tiles and slots are behind the
    /// prevent-actions cover while it is up.
    /// </summary>
    public void Press(string command)
    {
        // "tile 3" gives number 3, and a bare word gives -1. A non-numeric second word throws
        // FormatException; an index outside a List, such as -1 for a tile, throws
        // ArgumentOutOfRangeException. Program catches both exceptions.
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        int number = words.Length > 1 ? int.Parse(words[1]) : -1;
        // The cover is read once, before the button acts.
        bool covered = gameManager.preventActionsUI.activeSelf;
        // Empty input leaves words empty, so FirstOrDefault gives null and falls to the help text.
        switch (words.FirstOrDefault())
        {
            case "category": categoryManager.ChooseCategory(number); break;
            // The Game panel is switched on before StartGame runs.
            case "start": uiManager.ChangeUI(4); gameManager.StartGame(); break;
            case "tile": if (!covered) gameManager.letterGameObjects[number].GetComponent<ThisLetter>().PressLetter(); break;
            case "slot": if (!covered) GameManager.letterAwnserGameObjects[number].GetComponent<ThisAwnserLetter>().PressAwnserLetter(); break;
            case "hint": gameManager.UseLetterHint(); break;
            case "delete": gameManager.UseDeleteHint(); break;
            case "pause": gameManager.Pause(); break;
            case "unpause": gameManager.UnPause(); break;
            // "quit" also lands here, because Program handles it before Press is reached.
            default: Console.WriteLine("Commands: category N, start, tile N, slot N, hint, delete, pause, unpause, quit"); break;
        }
    }

    public string Screen()
    {
        List<string> lines = new List<string>
        {
            "gold: " + storeManager.goldTexts[0].text,
            "panels: " + string.Join(", ", uiManager.panels.Where(p => p.activeSelf).Select(p => p.name)),
            "categories: " + string.Join(", ", categoryManager.categoriesPlayMode.Select((c, x) => x + (x == GameManager.currentCategory ? " chosen" : "") + (c.categoryUnlocked ? "" : " locked") + (c.categoryCompleted ? " completed " : " ") + c.quesitonsCompleted + "/" + categoryManager.defaultCategories[x].questions.Count)),
            "category image: " + gameManager.categoryImage.sprite?.name,
            "images: " + string.Join(", ", new[] { gameManager.format1, gameManager.format2, gameManager.format3, gameManager.format4 }.Where(f => f.activeInHierarchy).SelectMany(f => f.transform.Cast<Transform>()).Select(i => i.GetComponent<Image>().sprite?.name)),
        };
        foreach (GameObject grid in new[] { gameManager.gridFormat1Grid1, gameManager.gridFormat2Grid1, gameManager.gridFormat2Grid2 }.Where(g => g.activeInHierarchy))
        {
            // Each slot shows its letter or "_", then its background name, e.g. "C(correct)
            // _(default)". The pattern treats both a null and an empty text as empty.
            lines.Add("answer: " + string.Join(" ", grid.transform.Cast<Transform>().Select(s => (s.GetComponent<Text>().text is { Length: > 0 } letter ? letter : "_") + "(" + s.Find("Letter_Background").GetComponent<Image>().sprite.name + ")")));
        }
        lines.Add("tiles: " + string.Join(" ", gameManager.letterGameObjects.Select(t => t.transform.Find("Disabled").gameObject.activeSelf ? "-" : t.GetComponent<Text>().text)));
        lines.Add("next: " + gameManager.nextUIQuestionWord.text);
        lines.Add("ending: " + gameManager.questionsUnlockedText.text);
        // Repeated entries are counted in order of first appearance, e.g. "WrongAnswer x3".
        // Program clears the log before each command.
        lines.Add("heard and shown: " + string.Join(", ", Engine.log.GroupBy(e => e).Select(g => g.Key + " x" + g.Count())));
        return string.Join(Environment.NewLine, lines) + Environment.NewLine;
    }
}
