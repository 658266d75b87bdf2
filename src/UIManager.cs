using UnityEngine;

public class UIManager : MonoBehaviour
{
    public static bool soundOn;
    public static bool musicOn;

    [Header("Sounds")]
    public AudioSource correctAnswerSound;
    public AudioSource wrongAnswerSound;

    [Header("Panels")]
    public GameObject[] panels;

    public void ChangeUI(int panel) //Shows this panel and hides all the others
    {
        // An index outside the array hides every panel.
        for (int x = 0; x < panels.Length; x++)
        {
            panels[x].SetActive(x == panel);
        }
    }

    public void Enable_UI(int panel) //Shows this panel over the ones already up
    {
        // The other panels stay up; after a right answer, for example, "Game" and "Whirl" both
        // show.
        panels[panel].SetActive(true);
    }
}
