/*
 * Keeps one static gold total shared by all instances, writes it into every listed text on each
 * GUI pass, and saves after adding gold.
 */
using UnityEngine;

using UnityEngine.UI;

public class StoreManager : MonoBehaviour
{
    [Header("Classes")]
    public SaveLoadManager saveLoadManager;

    public static int gold;


    [Header("Store UI")]
    public Text[] goldTexts;


    private void OnGUI()
    {
        foreach (Text goldText in goldTexts)
        {
            goldText.text = gold.ToString();
        }
    }

    public void AddGold(int amount)
    {
        gold += amount;
        saveLoadManager.Save();
    }
}
