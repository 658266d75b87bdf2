using UnityEngine;

/// <summary>
/// One word and its one to four pictures, filled in order from the first.
/// </summary>
[System.Serializable]
public class Question
{
    public string questionWord;

    public Sprite questionImage1;

    public Sprite questionImage2;

    public Sprite questionImage3;

    public Sprite questionImage4;
}
