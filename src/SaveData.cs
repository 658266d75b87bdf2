/*
 * Serializable container for saved categories and their count, gold, and sound and music settings.
 */
using System.Collections.Generic;

using UnityEngine;

[System.Serializable]
class SaveData
{
    public int savedCategoryCount;

    public List<CategoryPlayMode> savedCateogories;

    public int savedGold;

    public bool savedSoundOn;

    public bool savedMusicOn;
}
