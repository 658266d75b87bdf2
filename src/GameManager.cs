using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using UnityEngine.UI;

/// <summary>
/// Drives one play session: builds each question's answer slots and twelve letter tiles, polls the
/// answer every frame, pays gold, and saves progress after each right answer and at game over.
/// </summary>
public class GameManager: MonoBehaviour{
    
    [Header("Classes")]
    public CategoryManager categoryManager;
    public SaveLoadManager saveLoadManager;
    public UIManager uiManager;

    [Header("Game UI")]
    public Image categoryImage;
    public GameObject preventActionsUI;

    [Header("Letter UI")]
    public GameObject letterAwnserTemplate;
    /// <summary>
    /// Static so the answer slot scripts can reach it; it is cleared at the start of every
    /// question, so entries never outlive one question.
    /// </summary>
    public static List<GameObject> letterAwnserGameObjects = new List<GameObject>();
    public List<GameObject> letterGameObjects;
    
    [Header("Colors")]
    public Sprite defaultImage;
    public Sprite correctImage;
    public Sprite wrongimage;
    public Sprite hintImage;
    public Sprite disableImage;

    [Header("Format 1 UI")]
    public GameObject format1;
    public Image format1QuestionImage1;
    public Image nextUIImange;
    public Text nextUIQuestionWord;
    
    [Header("Format 2 UI")]
    public GameObject format2;
    public Image format2QuestionImage1;
    public Image format2QuestionImage2;

    [Header("Format 3 UI")]
    public GameObject format3;
    public Image format3QuestionImage1;
    public Image format3QuestionImage2;
    public Image format3QuestionImage3;

    [Header("Format 4 UI")]
    public GameObject format4;
    public Image format4QuestionImage1;
    public Image format4QuestionImage2;
    public Image format4QuestionImage3;
    public Image format4QuestionImage4;

    [Header("Grid UI")]
    public GameObject gridFormat1;
    public GameObject gridFormat2;
    public GameObject gridFormat1Grid1;
    public GameObject gridFormat2Grid1;
    public GameObject gridFormat2Grid2;

    [Header("Ending UI")]
    public Text questionsUnlockedText;
    [Header("Game Variables")]
    public int questionsToAsk;
    public int goldToAddOnQuestionRight;
    public int goldToRemoveOnHintUse;
    public static bool gameStarted;
    public static int currentCategory;
    /// <summary>
    /// True until a wrong full answer has been shown once, so the wrong sound and shake play once
    /// per wrong attempt rather than every frame.
    /// </summary>
    private bool check = true;
    /// <summary>
    /// Interstitial ads only show on NextQuestion calls that follow a right answer; StartGame
    /// clears this so the first question of a session shows none.
    /// </summary>
    private bool startGameCheck = true;
    private List<Question> questions;
    private int questionsAsked;
    private int currentQuestion;
    public static string correctAwnser;
    public static string currentInput;
    private float elaspedTime;

    private void Start()
    {
        for (int x = 0; x < categoryManager.defaultCategories.Count; x++)
        {
            if (!categoryManager.categoriesPlayMode[x].categoryCompleted)
            {
                // Uncompleted categories are put in alphabetical order by word so the saved
                // quesitonsCompleted count always points at the same next question across
                // sessions.
                categoryManager.defaultCategories[x].questions = categoryManager.defaultCategories[x].questions.OrderBy(g => g.questionWord).ToList();
            }
        }
    }
    private void Update()
    {
        if (gameStarted) //Checks if the game has started before allowing the game to check user input
        {
            CheckAwnser();
        }
    }
    public void StartGame() //Called by the start game button
    {
        startGameCheck = false;
        questionsAsked = 0;
        currentQuestion = 0;

        categoryImage.sprite = categoryManager.defaultCategories[currentCategory].category.categoryImage; //Gets the category image and updates it at the top of the screen
        questions = categoryManager.defaultCategories[currentCategory].questions;
        // A completed category is replayed in random order from the start; an uncompleted one
        // resumes at the saved count, which relies on the stable sort done in Start.
        if (categoryManager.categoriesPlayMode[currentCategory].categoryCompleted)
        {
            System.Random randomIntGenerator = new System.Random(); //Randomizes questions if user has completed the category 
            // Fisher-Yates shuffle done in place, so it reorders the category's shared list
            // itself, not a copy.
            for (int i = 1; i < questions.Count; i++)
            {
                int j = randomIntGenerator.Next(i + 1);
                Question temp = questions[i];
                questions[i] = questions[j];
                questions[j] = temp;
            }
        }
        else
        {
            currentQuestion = categoryManager.categoriesPlayMode[currentCategory].quesitonsCompleted; //Goes to the users next question they haven't completed
        }
        NextQuestion();
        gameStarted = true;
    }
    /// <summary>
    /// Either ends the session or rebuilds the whole board for the next question; runs at most
    /// questionsToAsk times per session.
    /// </summary>
    public void NextQuestion() //This is a quote on quote 'reset' function it handles resetting the objects and variables for the level
    {
        // Both limits end the session: questionsToAsk caps a run, and the category's end stops
        // resuming players past the last question.
        if (questionsAsked < questionsToAsk && currentQuestion < categoryManager.defaultCategories[currentCategory].questions.Count)
        {
            correctAwnser = questions[currentQuestion].questionWord.ToUpper(); //Gets and saves the answer for later check
            currentInput = String.Empty; //Clears out the previous input since this is a new question
            letterAwnserGameObjects.Clear(); //Cleans out the previous awnsers since theyre not needed anymore
            elaspedTime = 0f; //Resets the elasped time
            preventActionsUI.SetActive(false); //Enables UI so you can press buttons

            for (int x = 0; x < letterGameObjects.Count; x++) //Resets all the disable letter game objects 
            {
                letterGameObjects[x].transform.Find("Disabled").GetComponent<Image>().sprite = disableImage;
            }

            // Layout is picked by how many images are set, filled in order from 1; a question
            // whose images skip a slot matches no branch and keeps the previous layout.
            if (questions[currentQuestion].questionImage1 != null && questions[currentQuestion].questionImage2 == null && questions[currentQuestion].questionImage3 == null && questions[currentQuestion].questionImage4 == null) //Handles the switching of the formats depending on the question image setup
            {
                format1.SetActive(true);
                format2.SetActive(false);
                format3.SetActive(false);
                format4.SetActive(false);
                format1QuestionImage1.sprite = questions[currentQuestion].questionImage1;
            }
            else if(questions[currentQuestion].questionImage1 != null && questions[currentQuestion].questionImage2 != null && questions[currentQuestion].questionImage3 == null && questions[currentQuestion].questionImage4 == null)
            {
                format1.SetActive(false);
                format2.SetActive(true);
                format3.SetActive(false);
                format4.SetActive(false);
                format2QuestionImage1.sprite = questions[currentQuestion].questionImage1;
                format2QuestionImage2.sprite = questions[currentQuestion].questionImage2;
            }
            else if (questions[currentQuestion].questionImage1 != null && questions[currentQuestion].questionImage2 != null && questions[currentQuestion].questionImage3 != null && questions[currentQuestion].questionImage4 == null)
            {
                format1.SetActive(false);
                format2.SetActive(false);
                format3.SetActive(true);
                format4.SetActive(false);
                format3QuestionImage1.sprite = questions[currentQuestion].questionImage1;
                format3QuestionImage2.sprite = questions[currentQuestion].questionImage2;
                format3QuestionImage3.sprite = questions[currentQuestion].questionImage3;
            }
            else if (questions[currentQuestion].questionImage1 != null && questions[currentQuestion].questionImage2 != null && questions[currentQuestion].questionImage3 != null && questions[currentQuestion].questionImage4 != null)
            {
                format1.SetActive(false);
                format2.SetActive(false);
                format3.SetActive(false);
                format4.SetActive(true);
                format4QuestionImage1.sprite = questions[currentQuestion].questionImage1;
                format4QuestionImage2.sprite = questions[currentQuestion].questionImage2;
                format4QuestionImage3.sprite = questions[currentQuestion].questionImage3;
                format4QuestionImage4.sprite = questions[currentQuestion].questionImage4;
            }

            foreach (Transform child in gridFormat1Grid1.transform) //iterates all children transforms in the awnser grid and removes them
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in gridFormat2Grid1.transform) //iterates all children transforms in the awnser grid and removes them
            {
                Destroy(child.gameObject);
            }
            foreach (Transform child in gridFormat2Grid2.transform) //iterates all children transforms in the awnser grid and removes them
            {
                Destroy(child.gameObject);
            }
            // Words of up to 8 letters use one row; longer words split across two rows.
            if (questions[currentQuestion].questionWord.Length <= 8) //checks the words size to see which grid it should be in, either 2 grids or one grid
            {
                gridFormat1.SetActive(true);
                gridFormat2.SetActive(false);
                for (int i = 0; i < questions[currentQuestion].questionWord.Length; i++) //spawns in the word user's will press (changes depending on the word length) remember these are just the alphabet pieces
                {
                    GameObject spawnLetterAwnserTemplate = Instantiate(letterAwnserTemplate);
                    spawnLetterAwnserTemplate.transform.SetParent(gridFormat1Grid1.transform, false);
                    spawnLetterAwnserTemplate.transform.GetComponent<ThisAwnserLetter>().thisAwnserLetter = i; //sets the integer for the script
                    letterAwnserGameObjects.Add(spawnLetterAwnserTemplate);
                }
            }
            else //spawns in the word in two parts for users to type
            {
                gridFormat1.SetActive(false);
                gridFormat2.SetActive(true);
                int gridSize = (int)Math.Ceiling((double)questions[currentQuestion].questionWord.Length / 2);
                for (int i = 0; i < gridSize; i++) 
                {
                    GameObject spawnLetterAwnserTemplate = Instantiate(letterAwnserTemplate);
                    spawnLetterAwnserTemplate.transform.SetParent(gridFormat2Grid1.transform,false);
                    spawnLetterAwnserTemplate.transform.GetComponent<ThisAwnserLetter>().thisAwnserLetter = i; //sets the integer for the script
                    letterAwnserGameObjects.Add(spawnLetterAwnserTemplate);
                }
                for(int i = 0; i < questions[currentQuestion].questionWord.Length - gridSize; i++)
                {
                    GameObject spawnLetterAwnserTemplate = Instantiate(letterAwnserTemplate);
                    spawnLetterAwnserTemplate.transform.SetParent(gridFormat2Grid2.transform,false);
                    spawnLetterAwnserTemplate.transform.GetComponent<ThisAwnserLetter>().thisAwnserLetter = i; //sets the integer for the script
                    letterAwnserGameObjects.Add(spawnLetterAwnserTemplate);
                }
            }

            // The pool is the answer's letters plus random A to Z fillers up to 12 tiles, so
            // letterGameObjects needs at least 12 entries and answers longer than 12 letters get
            // no fillers.
            List<char> scatterLetters = new List<char>(); //this is where users will pick letters from to comeplete the word
            char[] tempString = correctAwnser.ToCharArray();
            for (int x = 0; x < tempString.Length; x++)
            {
                tempString[x] = char.ToUpper(tempString[x]);
                scatterLetters.Add(tempString[x]);
            }
            for(int i = 0; i < 12 - questions[currentQuestion].questionWord.Length; i++)
            {
                int randomChar = UnityEngine.Random.Range(0, 26);
                // 65 is 'A' in ASCII, so fillers range over uppercase A to Z.
                char tempChar = (char)(randomChar + 65);
                scatterLetters.Add(tempChar);
            }

            System.Random randomIntGenerator = new System.Random();
            for (int j = 1; j < scatterLetters.Count; j++) //shuffles the letters we created so that the users couldnt memorize the location of letters. Fair game
            {
                int x = randomIntGenerator.Next(j + 1);
                char temp = scatterLetters[j];
                scatterLetters[j] = scatterLetters[x];
                scatterLetters[x] = temp;
            }

            for(int x = 0; x < scatterLetters.Count; x++)
            {
                letterGameObjects[x].transform.GetComponent<ThisLetter>().thisLetter = x;
                letterGameObjects[x].transform.GetComponent<ThisLetter>().thisLetterChar = scatterLetters[x];
                letterGameObjects[x].transform.GetComponent<ThisLetter>().canShowLetter = true; //sets all letters to show
            }
            // The "next" panel shows the question just answered, so nothing is set before the
            // first question of a run.
            if(currentQuestion != 0)
            {
                nextUIImange.sprite = questions[currentQuestion - 1].questionImage1;
                nextUIQuestionWord.text = questions[currentQuestion - 1].questionWord;
            }
            questionsAsked++;
            currentQuestion++;
            // Runs after currentQuestion++, so the ad shows once the new board is already built.
            if (startGameCheck)
            {
                FindObjectOfType<AdsManager>().ShowInterstitialAd();
            }
        }
        else
        {
            GameOver();
        }
    }
    /// <summary>
    /// Fills one random empty slot with its correct letter, taking a still-visible tile with that
    /// letter; gold is only charged when a matching tile is found.
    /// </summary>
    public void UseLetterHint()
    {
        // Hint is refused when it would take gold below zero; exactly reaching zero is allowed.
        if(StoreManager.gold - goldToRemoveOnHintUse >= 0) //if the user has the gold to where theyre points won't go negative then allow the hint
        {
            List<int> freeSpaces = new List<int>();
            for (int x = 0; x < letterAwnserGameObjects.Count; x++) //finds all the free spots where user's need hints
            {
                // A char of 0 marks an empty slot.
                if (letterAwnserGameObjects[x].GetComponent<ThisAwnserLetter>().thisAwnserLetterChar == 0)
                {
                    freeSpaces.Add(x);
                }
            }
            if (freeSpaces.Count == 0) //no empty spot left to fill
            {
                return;
            }
            int randomPick = freeSpaces[UnityEngine.Random.Range(0, freeSpaces.Count)];
            for (int x = 0; x < letterGameObjects.Count; x++) //locates the correct letter user should where it should be in the answer
            {
                if(letterGameObjects[x].GetComponent<ThisLetter>().canShowLetter && letterGameObjects[x].GetComponent<ThisLetter>().thisLetterChar == correctAwnser[randomPick])
                {
                    StoreManager.gold -= goldToRemoveOnHintUse; //remove users gold
                    letterGameObjects[x].GetComponent<ThisLetter>().canShowLetter = false; //so this letter cant be picked again in the future
                    letterAwnserGameObjects[randomPick].GetComponent<ThisAwnserLetter>().hintLetter = true; //so it gets the different colored sprite
                    letterAwnserGameObjects[randomPick].GetComponent<ThisAwnserLetter>().thisAwnserLetterChar = letterGameObjects[x].GetComponent<ThisLetter>().thisLetterChar;
                    letterAwnserGameObjects[randomPick].transform.Find("Letter_Background").GetComponent<Image>().sprite = hintImage;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Hides the first visible tile whose letter is not in the answer; if no such tile is left, no
    /// gold is taken.
    /// </summary>
    public void UseDeleteHint() //deletes a wrong letters
    {
        if (StoreManager.gold - goldToRemoveOnHintUse >= 0)
        {
            for (int x = 0; x < letterGameObjects.Count; x++)
            {
                if (!correctAwnser.Contains(letterGameObjects[x].GetComponent<ThisLetter>().thisLetterChar) && letterGameObjects[x].GetComponent<ThisLetter>().canShowLetter) //remove wrong buttons but not correct ones or somehtings already been removed
                {
                    StoreManager.gold -= goldToRemoveOnHintUse;
                    letterGameObjects[x].GetComponent<ThisLetter>().canShowLetter = false;
                    letterGameObjects[x].transform.Find("Disabled").GetComponent<Image>().sprite = disableImage;
                    break;
                }
            }
        }
    }
    /// <summary>
    /// Called every frame while gameStarted; rebuilds the input string from filled slots and colors
    /// them right, wrong or pending.
    /// </summary>
    private void CheckAwnser() //checks 
    {
        currentInput = String.Empty;
        for(int x = 0; x < letterAwnserGameObjects.Count; x++) //continues to update the awnser until 
        {
            // Empty slots are skipped, so the input length equals the number of filled slots,
            // which the length checks below rely on.
            if(letterAwnserGameObjects[x].GetComponent<ThisAwnserLetter>().thisAwnserLetterChar != 0)
            {
                currentInput += letterAwnserGameObjects[x].GetComponent<ThisAwnserLetter>().thisAwnserLetterChar;
            }
        }
        if(currentInput == correctAwnser) //if user selects the current awnser
        {
            preventActionsUI.SetActive(true); //makes the buttons undraggable/unclickable at top of the sceen
            for(int x = 0; x < letterAwnserGameObjects.Count; x++)
            {
                letterAwnserGameObjects[x].transform.Find("Letter_Background").GetComponent<Image>().sprite = correctImage;
            }
            if (elaspedTime == 0f) //plays the correct answer sound once, on the first frame the answer is right
            {
                FindObjectOfType<UIManager>().correctAnswerSound.Play();
            }
            elaspedTime += Time.deltaTime; //markes up elasped time
            // Time only builds up while the answer stays right; elaspedTime is reset in
            // NextQuestion, and the reward, progress count and save happen once when 0.65 seconds
            // is reached.
            if(elaspedTime >= 0.65) //waits until theres been some time for the correct answer sound to finish playing 
            {
                StoreManager.gold += goldToAddOnQuestionRight; //user gets rewarded their gold
                // Caps the count at the question total, so replaying a completed category never
                // pushes it past the end.
                if(categoryManager.categoriesPlayMode[currentCategory].quesitonsCompleted < categoryManager.defaultCategories[currentCategory].questions.Count) //ok to add one to users completed quesitons
                {
                    categoryManager.categoriesPlayMode[currentCategory].quesitonsCompleted++;
                }
                FindObjectOfType<UIManager>().Enable_UI(8); //enables the fun whirl animation
                // Set before NextQuestion so the question that follows a right answer may show an
                // interstitial.
                startGameCheck = true;
                NextQuestion(); //gets the next question
                saveLoadManager.Save(); //saves progress
            }
        }
        else if(currentInput.Length == correctAwnser.Length && currentInput != correctAwnser) //if they are done and inputted a wrong answer
        {
            for(int x = 0; x < letterAwnserGameObjects.Count; x++)
            {
                if (letterAwnserGameObjects[x].GetComponent<ThisAwnserLetter>().hintLetter) //if they used a hint dont turn it red
                {
                    letterAwnserGameObjects[x].transform.Find("Letter_Background").GetComponent<Image>().sprite = hintImage;
                    if (check) //so the animation 
                    {
                        letterAwnserGameObjects[x].transform.Find("Letter_Background").GetComponent<Animator>().SetTrigger("WrongAnswer");
                    }
                }
                else
                {
                    letterAwnserGameObjects[x].transform.Find("Letter_Background").GetComponent<Image>().sprite = wrongimage;
                    if (check)
                    {
                        letterAwnserGameObjects[x].transform.Find("Letter_Background").GetComponent<Animator>().SetTrigger("WrongAnswer");
                        FindObjectOfType<UIManager>().wrongAnswerSound.Play(); //play the wrong answer sound
                    }
                }
            }
            check = false; //so that the wrong answer sound only plays once while they are wrong
        }
        else if(currentInput.Length != correctAwnser.Length) //resets them back to trying and where not done
        {
            check = true;
            for (int x = 0; x < letterAwnserGameObjects.Count; x++)
            {
                if (letterAwnserGameObjects[x].GetComponent<ThisAwnserLetter>().hintLetter) //resets back to hint image if hint 
                {
                    letterAwnserGameObjects[x].transform.Find("Letter_Background").GetComponent<Image>().sprite = hintImage;
                }
                else
                {
                    letterAwnserGameObjects[x].transform.Find("Letter_Background").GetComponent<Image>().sprite = disableImage;
                }
            }
        }
    }
    public void Pause()
    {
        gameStarted = false;
        uiManager.ChangeUI(5);
    }
    public void UnPause()
    {
        gameStarted = true;
        uiManager.ChangeUI(4);
    }
    /// <summary>
    /// Success screen appears only on the run where the last question is answered; an unfinished or
    /// already completed category always goes to the other screen.
    /// </summary>
    public void GameOver() //end of a category
    {
        gameStarted = false;
        if(!categoryManager.categoriesPlayMode[currentCategory].categoryCompleted) //if the category is not completed
        {
            // The category counts as done only when every question was answered right, not when a
            // run simply ran out.
            if(categoryManager.categoriesPlayMode[currentCategory].quesitonsCompleted == categoryManager.defaultCategories[currentCategory].questions.Count) //if user has gotten through all the questions
            {
                categoryManager.categoriesPlayMode[currentCategory].categoryCompleted = true; //then they completed whatever is left in the category
                if(currentCategory + 1 < categoryManager.categoriesPlayMode.Count) //and if theres another category for them to unlock 
                {
                    questionsUnlockedText.text = "You have unlocked the next category."; //seas mesage
                    categoryManager.categoriesPlayMode[currentCategory + 1].categoryUnlocked = true; // unlocks the cateogry
                }
                else
                {
                    questionsUnlockedText.text = "You have completed the game."; //else it was the last category and the user is wrapping up
                }
                uiManager.ChangeUI(7); //go to the ending success UI
            }
            else
            {
                uiManager.ChangeUI(6); //go to failed UI 
            }
        }
        else //if category is completed 
        {
            uiManager.ChangeUI(6); //go to failed UI
        }
        saveLoadManager.Save();
    }
}
