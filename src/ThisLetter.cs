using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One of the twelve letter tiles the player picks letters from.
/// </summary>
public class ThisLetter : MonoBehaviour
{
    public int thisLetter;
    public char thisLetterChar;
    public bool canShowLetter;

    private void Update() //shows the letter, or covers the tile once it has been used
    {
        // The "Disabled" child must exist, or Find gives null and this throws.
        transform.GetComponent<Text>().text = thisLetterChar.ToString();
        transform.Find("Disabled").gameObject.SetActive(!canShowLetter);
    }

    public void PressLetter() //Called by the tile's button, puts the letter in the first empty answer slot
    {
        // Slots are tried in list order, so the first empty slot takes the letter.
        foreach (GameObject letterAwnser in GameManager.letterAwnserGameObjects)
        {
            ThisAwnserLetter awnserLetter = letterAwnser.GetComponent<ThisAwnserLetter>();
            // A used tile does nothing. If no slot is empty, the tile stays usable.
            if (canShowLetter && awnserLetter.thisAwnserLetterChar == 0)
            {
                awnserLetter.thisAwnserLetterChar = thisLetterChar;
                canShowLetter = false;
                break;
            }
        }
    }
}
