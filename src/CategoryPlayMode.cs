/// <summary>
/// The player's progress in one category; kept in the save file.
/// </summary>
[System.Serializable]
public class CategoryPlayMode
{
    public bool categoryUnlocked;

    public bool categoryCompleted;

    public int quesitonsCompleted;
}
