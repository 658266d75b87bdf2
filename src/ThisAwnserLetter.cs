using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One answer slot; a char of 0 marks it empty.
/// </summary>
public class ThisAwnserLetter : MonoBehaviour
{
    public int thisAwnserLetter;
    public char thisAwnserLetterChar;
    public bool hintLetter;

    private void Update()
    {
        // The text is redrawn each frame from the char, so a change made to the char shows only
        // after the next frame.
        transform.GetComponent<Text>().text = thisAwnserLetterChar == 0 ? string.Empty : thisAwnserLetterChar.ToString();
    }

    public void PressAwnserLetter() //Called by the slot's button, gives a placed letter back to a used tile of that letter
    {
        // Hint letters cannot be taken back. Only the first used tile carrying the same letter
        // returns, so duplicate letters return one per press.
        if (thisAwnserLetterChar != 0 && !hintLetter)
        {
            foreach (GameObject letter in FindObjectOfType<GameManager>().letterGameObjects)
            {
                ThisLetter thisLetter = letter.GetComponent<ThisLetter>();
                if (!thisLetter.canShowLetter && thisLetter.thisLetterChar == thisAwnserLetterChar)
                {
                    thisLetter.canShowLetter = true;
                    break;
                }
            }
            // The slot is emptied even when no used tile matched.
            thisAwnserLetterChar = (char)0;
        }
    }
}
