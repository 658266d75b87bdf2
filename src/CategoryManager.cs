using System.Collections.Generic;

using UnityEngine;

public class CategoryManager : MonoBehaviour
{
    [Header("Categories")]
    public List<DefaultCategory> defaultCategories;
    /// <summary>
    /// The player's progress, one entry a category; empty until the save is loaded.
    /// </summary>
    public List<CategoryPlayMode> categoriesPlayMode = new List<CategoryPlayMode>();

    public void ChooseCategory(int category) //Called by a category button, only an unlocked category can be played
    {
        if (categoriesPlayMode[category].categoryUnlocked)
        {
            GameManager.currentCategory = category;
        }
    }
}
