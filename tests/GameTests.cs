#pragma warning disable SYSLIB0011
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The scene and the game's state are static, as in the engine, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets a fresh folder.
    /// </summary>
    private readonly string folder = Directory.CreateTempSubdirectory().FullName;
    private readonly StringWriter output = new StringWriter();

    public GameTests()
    {
        // The stub's getter creates this folder when it is read.
        Application.persistentDataPath = folder;
        // Captured so the stub AdsManager's console line can be asserted.
        Console.SetOut(output);
    }

    public void Dispose()
    {
        Directory.Delete(folder, true);
    }

    // One start of the game on this test's save folder, as the example does it.
    private GameScene Start(Action<GameScene> beforeFirstFrame = null)
    {
        // Clearing the object list keeps the previous test's scene from being updated or found by
        // FindObjectOfType.
        Engine.objects.Clear();
        Engine.log.Clear();
        GameManager.gameStarted = false;
        GameManager.currentCategory = 0;
        GameScene scene = new GameScene();
        // Runs before Awake and Start; the save-rebuild test uses it to add a third category.
        beforeFirstFrame?.Invoke(scene);
        scene.RunFrames(1);
        return scene;
    }

    /// <summary>
    /// The progress is set after the first frame, once the play-mode list has been filled from the
    /// save. The extra frame lets the new board's Update run.
    /// </summary>
    private GameScene Play(int category = 0, int saved = 0)
    {
        GameScene scene = Start();
        scene.categoryManager.categoriesPlayMode[category].categoryUnlocked = true;
        scene.categoryManager.categoriesPlayMode[category].quesitonsCompleted = saved;
        scene.Press("category " + category);
        scene.Press("start");
        scene.RunFrames(1);
        return scene;
    }

    private static void Spell(GameScene scene, string word)
    {
        foreach (char letter in word)
        {
            // Takes the first tile still showing the letter. If none shows it, FindIndex gives -1
            // and Press throws on the list index, unless the cover is up.
            scene.Press("tile " + scene.gameManager.letterGameObjects.FindIndex(t => t.GetComponent<ThisLetter>().canShowLetter && t.GetComponent<ThisLetter>().thisLetterChar == letter));
        }
    }

    private static ThisAwnserLetter Slot(int slot)
    {
        return GameManager.letterAwnserGameObjects[slot].GetComponent<ThisAwnserLetter>();
    }

    private static string Background(int slot)
    {
        // One of "default", "correct", "wrong", "hint" or "disable".
        return Slot(slot).transform.Find("Letter_Background").GetComponent<Image>().sprite.name;
    }

    private static string[] Panels(GameScene scene)
    {
        return scene.uiManager.panels.Where(p => p.activeSelf).Select(p => p.name).ToArray();
    }

    // The files in the save folder that this process holds open (Linux lists them in /proc).
    private string[] OpenFiles()
    {
        // Each entry under /proc/self/fd is a link to a file this process holds open; only targets
        // inside the save folder are kept.
        return Directory.GetFileSystemEntries("/proc/self/fd").Select(fd => new FileInfo(fd).LinkTarget).Where(t => t != null && t.StartsWith(folder)).ToArray();
    }

    [Fact]
    public void FirstStartWritesTheDefaultSaveAndALaterStartLoadsIt()
    {
        GameScene first = Start();
        // With no save yet, the first start writes one with 700 gold, sound and music on, and only
        // category 0 unlocked.
        Assert.True(File.Exists(Path.Combine(folder, "save.dat")));
        Assert.Equal(700, StoreManager.gold);
        Assert.True(UIManager.soundOn && UIManager.musicOn);
        Assert.Equal(new[] { true, false }, first.categoryManager.categoriesPlayMode.Select(c => c.categoryUnlocked));
        first.categoryManager.categoriesPlayMode[0].quesitonsCompleted = 2;
        StoreManager.gold = 40;
        first.gameManager.saveLoadManager.Save();
        // Gold is zeroed in memory, so the 40 read by the next Start can only come from the file.
        StoreManager.gold = 0;

        GameScene later = Start();
        Assert.Equal(40, StoreManager.gold);
        Assert.Equal(2, later.categoryManager.categoriesPlayMode[0].quesitonsCompleted);
    }

    [Fact]
    public void OnlyAnUnlockedCategoryCanBeChosen()
    {
        GameScene scene = Start();
        // Category 1 is still locked, so the choice is ignored.
        scene.Press("category 1");
        Assert.Equal(0, GameManager.currentCategory);
        scene.categoryManager.categoriesPlayMode[1].categoryUnlocked = true;
        scene.Press("category 1");
        Assert.Equal(1, GameManager.currentCategory);
    }

    [Fact]
    public void StartBuildsTheBoardAndTilesAndSlotsTradeLetters()
    {
        GameScene scene = Play();
        // Animals with nothing saved asks "cat" first; the answer is upper case and fills a single
        // row of three slots.
        Assert.Equal("CAT", GameManager.correctAwnser);
        Assert.Equal("Animals", scene.gameManager.categoryImage.sprite.name);
        Assert.Equal("cat 1", scene.gameManager.format1QuestionImage1.sprite.name);
        Assert.Equal(3, scene.gameManager.gridFormat1Grid1.transform.Cast<Transform>().Count());
        int tile = scene.gameManager.letterGameObjects.FindIndex(t => t.GetComponent<ThisLetter>().thisLetterChar == 'T');

        scene.Press("tile " + tile);
        // The slot's Text is copied from its char in Update, so a frame must pass before it can be
        // read.
        scene.RunFrames(1);
        Assert.Equal("T", Slot(0).GetComponent<Text>().text);
        Assert.True(scene.gameManager.letterGameObjects[tile].transform.Find("Disabled").gameObject.activeSelf);

        // Pressing the slot empties it at once and re-enables the used tile with the same letter,
        // without a frame.
        scene.Press("slot 0");
        Assert.Equal(0, Slot(0).thisAwnserLetterChar);
        Assert.True(scene.gameManager.letterGameObjects[tile].GetComponent<ThisLetter>().canShowLetter);
    }

    /// <summary>
    /// The saved count picks the question. The format equals its picture count, and nine letters
    /// split into rows of 5 and 4.
    /// </summary>
    [Theory]
    [InlineData(1, 1, 5, 4)] // crocodile: one picture, nine letters
    [InlineData(2, 2, 3, 0)] // dog
    [InlineData(3, 4, 8, 0)] // elephant: eight letters still take one row
    [InlineData(4, 3, 4, 0)] // fish
    public void EachQuestionGetsItsFormatRowsAndTwelveTiles(int saved, int format, int firstRow, int secondRow)
    {
        GameScene scene = Play(0, saved);
        GameObject[] formats = { scene.gameManager.format1, scene.gameManager.format2, scene.gameManager.format3, scene.gameManager.format4 };
        Assert.Equal(new[] { format }, Enumerable.Range(1, 4).Where(n => formats[n - 1].activeSelf));
        GameObject[] rows = secondRow == 0 ? new[] { scene.gameManager.gridFormat1Grid1 } : new[] { scene.gameManager.gridFormat2Grid1, scene.gameManager.gridFormat2Grid2 };
        Assert.Equal(new[] { firstRow, secondRow }.Where(n => n > 0), rows.Select(r => r.transform.Cast<Transform>().Count()));
        string tiles = string.Concat(scene.gameManager.letterGameObjects.Select(t => t.GetComponent<ThisLetter>().thisLetterChar));
        Assert.Equal(12, tiles.Length);
        // Every letter of the answer is present as often as it is needed, e.g. ELEPHANT needs two
        // E tiles among the twelve.
        Assert.All(GameManager.correctAwnser.GroupBy(c => c), letter => Assert.True(tiles.Count(c => c == letter.Key) >= letter.Count()));
    }

    [Fact]
    public void RightAnswerPaysAdvancesShowsTheNextQuestionAndSaves()
    {
        GameScene scene = Play();
        Spell(scene, "CAT");
        // After six frames the answer is marked correct, its sound has played and slot presses are
        // ignored, but no gold has been paid yet.
        scene.RunFrames(6);
        scene.Press("slot 0");
        Assert.Equal('C', Slot(0).thisAwnserLetterChar);
        Assert.Equal("correct", Background(2));
        Assert.Contains("Correct Answer Sound", Engine.log);
        Assert.Equal(700, StoreManager.gold);

        scene.RunFrames(1);
        Assert.Equal(725, StoreManager.gold);
        // The sound was logged only once across those seven frames.
        Assert.Equal(1, Engine.log.Count(e => e == "Correct Answer Sound"));
        Assert.Equal(1, scene.categoryManager.categoriesPlayMode[0].quesitonsCompleted);
        // Whirl is shown over Game with the solved word, while the next answer is already set.
        Assert.Equal(new[] { "Game", "Whirl" }, Panels(scene));
        Assert.Equal("cat", scene.gameManager.nextUIQuestionWord.text);
        Assert.Equal("CROCODILE", GameManager.correctAwnser);
        Assert.Contains("interstitial", output.ToString());

        StoreManager.gold = 0;
        // A fresh start reads back both the progress and the 725 gold from the save.
        Assert.Equal(1, Start().categoryManager.categoriesPlayMode[0].quesitonsCompleted);
        Assert.Equal(725, StoreManager.gold);
    }

    [Fact]
    public void WrongAnswerShowsOncePerAttemptAndHintSlotsKeepTheirSprite()
    {
        GameScene scene = Play();
        scene.Press("hint");
        // The letters of the slots the hint left empty, reversed, e.g. "CT" becomes "TC", so both
        // slots receive a wrong letter.
        string rest = string.Concat(Enumerable.Range(0, 3).Where(s => Slot(s).thisAwnserLetterChar == 0).Select(s => "CAT"[s]).Reverse());
        Spell(scene, rest);
        scene.RunFrames(3);
        Assert.Equal(new[] { "hint", "wrong", "wrong" }, Enumerable.Range(0, 3).Select(Background).OrderBy(s => s));
        Assert.Equal(1, Engine.log.Count(e => e == "Wrong Answer Sound"));
        // One wrong sound, but the WrongAnswer trigger fires on each of the three slots, hint slot
        // included.
        Assert.Equal(3, Engine.log.Count(e => e == "WrongAnswer"));

        int placed = Enumerable.Range(0, 3).First(s => !Slot(s).hintLetter);
        char letter = Slot(placed).thisAwnserLetterChar;
        scene.Press("slot " + placed);
        scene.RunFrames(1);
        // Emptying a slot turns the other non-hint slot to "disable"; the hint slot keeps "hint".
        Assert.Equal(new[] { "disable", "disable", "hint" }, Enumerable.Range(0, 3).Select(Background).OrderBy(s => s));

        Spell(scene, letter.ToString());
        scene.RunFrames(1);
        // Refilling the slot makes a new attempt, and the wrong sound plays again.
        Assert.Equal(2, Engine.log.Count(e => e == "Wrong Answer Sound"));
    }

    [Fact]
    public void LetterHintFillsAnEmptySlotWithItsRightLetter()
    {
        GameScene scene = Play();
        scene.Press("hint");
        int slot = Enumerable.Range(0, 3).Single(s => Slot(s).thisAwnserLetterChar != 0);
        Assert.Equal("CAT"[slot], Slot(slot).thisAwnserLetterChar);
        Assert.True(Slot(slot).hintLetter);
        Assert.Equal("hint", Background(slot));
        // A letter hint costs 250 (700 to 450) and uses up one tile.
        Assert.Equal(450, StoreManager.gold);
        Assert.Equal(1, scene.gameManager.letterGameObjects.Count(t => !t.GetComponent<ThisLetter>().canShowLetter));
    }

    [Fact]
    public void DeleteHintHidesTheFirstWrongTile()
    {
        GameScene scene = Play();
        // The first tile whose letter is not in CAT; the delete hint must hide exactly that one.
        int wrong = scene.gameManager.letterGameObjects.FindIndex(t => !"CAT".Contains(t.GetComponent<ThisLetter>().thisLetterChar));
        scene.Press("delete");
        Assert.Equal(450, StoreManager.gold);
        Assert.Equal(new[] { wrong }, Enumerable.Range(0, 12).Where(x => !scene.gameManager.letterGameObjects[x].GetComponent<ThisLetter>().canShowLetter));
    }

    [Fact]
    public void HintsAreRefusedBelowZeroGoldAndAllowedAtZero()
    {
        GameScene scene = Play();
        // At 249 gold both hints are refused; at exactly 250 each is allowed and leaves 0.
        StoreManager.gold = 249;
        scene.Press("hint");
        scene.Press("delete");
        Assert.Equal(249, StoreManager.gold);
        Assert.All(Enumerable.Range(0, 3), s => Assert.Equal(0, Slot(s).thisAwnserLetterChar));
        StoreManager.gold = 250;
        scene.Press("hint");
        Assert.Equal(0, StoreManager.gold);
        StoreManager.gold = 250;
        scene.Press("delete");
        Assert.Equal(0, StoreManager.gold);
    }

    [Fact]
    public void HintsThatFindNothingTakeNoGold()
    {
        GameScene scene = Play();
        // Twelve deletes with 3000 gold: only deletes that find a wrong tile are charged. E.g.
        // with nine wrong tiles, 750 is left.
        StoreManager.gold = 250 * 12;
        for (int x = 0; x < 12; x++)
        {
            scene.Press("delete");
        }
        int wrongTiles = scene.gameManager.letterGameObjects.Count(t => !"CAT".Contains(t.GetComponent<ThisLetter>().thisLetterChar));
        Assert.Equal(250 * (12 - wrongTiles), StoreManager.gold);

        // With every tile used, the letter hint finds nothing and charges nothing.
        scene.gameManager.letterGameObjects.ForEach(t => t.GetComponent<ThisLetter>().canShowLetter = false);
        scene.Press("hint");
        Assert.Equal(250 * (12 - wrongTiles), StoreManager.gold);
    }

    [Fact]
    public void PauseStopsCheckingUntilUnpaused()
    {
        GameScene scene = Play();
        Spell(scene, "CAT");
        scene.Press("pause");
        // Ten paused frames pay nothing; the ten after unpausing pay the 25.
        scene.RunFrames(10);
        Assert.Equal(new[] { "Pause" }, Panels(scene));
        Assert.Equal(700, StoreManager.gold);
        scene.Press("unpause");
        Assert.Equal(new[] { "Game" }, Panels(scene));
        scene.RunFrames(10);
        Assert.Equal(725, StoreManager.gold);
    }

    /// <summary>
    /// Animals from 0 stops after questionsToAsk answers without finishing, so no ending text.
    /// Animals from 3 of 5 completes it and unlocks the last category. Food from 1 of 2 completes
    /// the game.
    /// </summary>
    [Theory]
    [InlineData(0, 0, false, "Failed", null)]
    [InlineData(0, 3, true, "Success", "You have unlocked the next category.")]
    [InlineData(1, 1, true, "Success", "You have completed the game.")]
    public void ARunEndsAfterItsQuestionsOrTheCategorysEnd(int category, int saved, bool completed, string panel, string ending)
    {
        GameScene scene = Play(category, saved);
        // Answers each question correctly and waits ten frames, until the run ends.
        while (GameManager.gameStarted)
        {
            Spell(scene, GameManager.correctAwnser);
            scene.RunFrames(10);
        }
        Assert.Equal(new[] { panel }, Panels(scene));
        Assert.Equal(ending, scene.gameManager.questionsUnlockedText.text);
        GameScene later = Start();
        Assert.Equal(completed, later.categoryManager.categoriesPlayMode[category].categoryCompleted);
        // The last category is unlocked exactly when the run completed a category.
        Assert.Equal(completed, later.categoryManager.categoriesPlayMode.Last().categoryUnlocked);
    }

    [Fact]
    public void UncompletedCategoryResumesInOrderAndACompletedOneReplaysFromTheStart()
    {
        GameScene scene = Play(1, 1);
        Assert.Equal("PEAR", GameManager.correctAwnser);

        scene.categoryManager.categoriesPlayMode[0].categoryCompleted = true;
        // A completed category replays from its start: three right answers pay 3×25, and its count
        // stays at 5.
        scene.categoryManager.categoriesPlayMode[0].quesitonsCompleted = 5;
        scene.Press("category 0");
        scene.Press("start");
        while (GameManager.gameStarted)
        {
            Spell(scene, GameManager.correctAwnser);
            scene.RunFrames(10);
        }
        Assert.Equal(5, scene.categoryManager.categoriesPlayMode[0].quesitonsCompleted);
        Assert.Equal(700 + 3 * 25, StoreManager.gold);
        Assert.Equal(new[] { "Failed" }, Panels(scene));
    }

    [Fact]
    public void AddGoldAddsSavesAndShowsOnEveryGoldText()
    {
        GameScene scene = Start();
        scene.storeManager.AddGold(50);
        scene.RunFrames(1);
        // AddGold shows on both gold texts after one frame and is saved, as the next Start shows.
        Assert.All(scene.storeManager.goldTexts, t => Assert.Equal("750", t.text));
        StoreManager.gold = 0;
        Start();
        Assert.Equal(750, StoreManager.gold);
    }

    [Fact]
    public void ASaveWithAnotherCategoryCountIsRebuilt()
    {
        // The first start saves three categories and 750 gold. With two defaults again, the save
        // is rebuilt to 700 and two entries, and the other file in the folder survives.
        Start(scene => scene.categoryManager.defaultCategories.Add(scene.categoryManager.defaultCategories[1])).storeManager.AddGold(50);
        File.WriteAllText(Path.Combine(folder, "other.txt"), "");
        GameScene later = Start();
        Assert.Equal(700, StoreManager.gold);
        Assert.Equal(2, later.categoryManager.categoriesPlayMode.Count);
        Assert.True(File.Exists(Path.Combine(folder, "other.txt")));
    }

    [Fact]
    public void ASaveThatCannotBeReadJustNowIsKeptForTheNextStart()
    {
        Start().storeManager.AddGold(50);
        using (File.Open(Path.Combine(folder, "save.dat"), FileMode.Open, FileAccess.Read, FileShare.None))
        {
            // Engine.Call runs Start through reflection, so the load's IOException arrives wrapped
            // as the InnerException.
            Assert.IsAssignableFrom<IOException>(Assert.ThrowsAny<Exception>(() => Start()).InnerException);
        }
        // Once the lock is gone the save still holds 750, so the failed read did not wipe it.
        Start();
        Assert.Equal(750, StoreManager.gold);
    }

    [Serializable]
    public class Intruder : IDeserializationCallback
    {
        /// <summary>
        /// Set if the Intruder is ever rebuilt by deserialization.
        /// </summary>
        public static bool deserialized;

        public void OnDeserialization(object sender)
        {
            deserialized = true;
        }
    }

    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void ADamagedSaveOrOneWithAForeignTypeIsWipedAndRebuilt(bool foreign)
    {
        Start().storeManager.AddGold(50);
        File.WriteAllText(Path.Combine(folder, "other.txt"), "");
        using (FileStream file = File.Create(Path.Combine(folder, "save.dat")))
        {
            if (foreign)
            {
                // One case writes a serialized Intruder in place of the save, the other writes
                // these fixed bytes.
                new BinaryFormatter().Serialize(file, new Intruder());
            }
            else
            {
                file.Write(new byte[] { 0, 1, 0, 0, 0, 255, 255 });
            }
        }
        Start();
        Assert.Equal(700, StoreManager.gold);
        Assert.True(File.Exists(Path.Combine(folder, "other.txt")));
        // The rebuilt save is back at 700, and the other file survives. No handle into the folder
        // stays open, and the Intruder was never deserialized.
        Assert.Empty(OpenFiles());
        Assert.False(Intruder.deserialized);
    }
}
