using UnityEngine;
using System;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections.Generic;

/// <summary>
/// Keeps one binary save file in persistentDataPath holding category progress, gold and sound
/// settings.
/// </summary>
public class SaveLoadManager : MonoBehaviour
{

    [Header("Classes")]
    public CategoryManager categoryManager;
    private int categoryCount;
    private void Awake()
    {
        CreateSave();
    }
    public void CreateSave()
    {
        // A new file starts with default categories where only the first is unlocked, 700 gold,
        // and sound and music on; Load runs afterward either way.
        if(!File.Exists(Application.persistentDataPath + "/save.dat")) //Creates a save if there is none already
        {
            BinaryFormatter formatter = new BinaryFormatter();
            FileStream file = File.Open(Application.persistentDataPath + "/save.dat", FileMode.Create);
            
            SaveData saveData = new SaveData();
            // Adds to categoriesPlayMode without clearing it, so the list must be empty when a new
            // save is made.
            InitializeCategories();
            
            saveData.savedCategoryCount = categoryManager.defaultCategories.Count;
            saveData.savedCateogories = categoryManager.categoriesPlayMode;
            saveData.savedGold = 700;
            saveData.savedSoundOn = true;
            saveData.savedMusicOn = true;
            formatter.Serialize(file, saveData);
            file.Close();
        }
        Load();
    }

    public void Save() //Saves all data after game play iteration
    {
        if (File.Exists(Application.persistentDataPath + "/save.dat"))
        {
            BinaryFormatter formatter = new BinaryFormatter();
            // FileMode.Open writes over the old bytes without truncating; the new data is written
            // from the start of the file.
            FileStream file = File.Open(Application.persistentDataPath + "/save.dat", FileMode.Open);
            
            SaveData saveData = new SaveData();
            saveData.savedCategoryCount = categoryManager.defaultCategories.Count;
            saveData.savedCateogories = categoryManager.categoriesPlayMode;
            saveData.savedGold = StoreManager.gold;
            saveData.savedSoundOn = UIManager.soundOn;
            saveData.savedMusicOn = UIManager.musicOn;
            formatter.Serialize(file, saveData);
            file.Close();
        }
        else //the file is gone, so an empty one is made and the current data is saved into it
        {
            File.Create(Application.persistentDataPath + "/save.dat").Close();
            Save();
        }
    }
    public void Load() //Loads all the data and usually does if theres any extreme edge cases dont break the game lol
    {
        try
        {
            if (File.Exists(Application.persistentDataPath + "/save.dat"))
            {
                BinaryFormatter formatter = new BinaryFormatter();
                // Any other type throws during Deserialize, which the catch below handles by
                // wiping the save.
                formatter.Binder = new SaveDataBinder(); //only the save's own types may be read back
                using FileStream file = File.Open(Application.persistentDataPath + "/save.dat", FileMode.Open); //closed before the catch below runs
                
                SaveData saveData = (SaveData)formatter.Deserialize(file); //sets all variables
                StoreManager.gold = saveData.savedGold; 
                UIManager.soundOn = saveData.savedSoundOn;
                UIManager.musicOn = saveData.savedMusicOn;
                categoryCount = saveData.savedCategoryCount;

                // A save from a build with a different category count is thrown out and rebuilt,
                // since its progress list would not line up with the categories.
                if(categoryCount > categoryManager.defaultCategories.Count || categoryCount < categoryManager.defaultCategories.Count)
                {
                    categoryCount = categoryManager.defaultCategories.Count;
                    file.Close();
                    FileInfo info = new FileInfo(Application.persistentDataPath + "/save.dat"); //removes the save file
                    // Deletes only the save file, not the rest of persistentDataPath, then writes a
                    // fresh save.
                    info.Delete();
                    CreateSave();
                }
                else
                {
                    categoryManager.categoriesPlayMode = saveData.savedCateogories;
                }
                file.Close();
            }
            else //creates a new save
            {
                CreateSave();
            }
        }
        catch (Exception e) when (!(e is IOException)) //a damaged save is rebuilt; one that can't be read just now is kept
        {
            FileInfo info = new FileInfo(Application.persistentDataPath + "/save.dat"); //deletes the save file
            info.Delete();
            CreateSave();
        }
    }
    public void InitializeCategories() //sets save data for the default categories in the categorymanager class - this happens on a new installation
    {
        for(int x = 0; x < categoryManager.defaultCategories.Count; x++)
        {
            CategoryPlayMode tempCategory = new CategoryPlayMode();
            if(x == 0)
            {
                tempCategory.categoryUnlocked = true;
            }
            else
            {
                tempCategory.categoryUnlocked = false;
            }

            categoryManager.categoriesPlayMode.Add(tempCategory);
        }
    }

    /// <summary>
    /// Allows arrays, List&lt;T&gt;, primitives, strings, and types in this game's own assembly;
    /// everything else is refused.
    /// </summary>
    private class SaveDataBinder : SerializationBinder //restricts the save file to the game's own types, lists and primitives
    {
        public override Type BindToType(string assemblyName, string typeName)
        {
            Type type = Type.GetType(typeName + ", " + assemblyName);
            if (type != null && IsAllowed(type))
            {
                return type;
            }
            throw new SerializationException("Unexpected type in save file: " + typeName);
        }

        private static bool IsAllowed(Type type)
        {
            if (type.IsArray)
            {
                return IsAllowed(type.GetElementType());
            }
            if (type.IsGenericType)
            {
                // Only List<T> is allowed among generic types, and only when every type argument
                // is allowed too.
                return type.GetGenericTypeDefinition() == typeof(List<>) && type.GetGenericArguments().All(IsAllowed);
            }
            return type.IsPrimitive || type == typeof(string) || type.Assembly == typeof(SaveData).Assembly;
        }
    }
}
