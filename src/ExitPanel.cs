/*
 * Switches between a restart prompt and an exit prompt and moves controller focus to the open
 * prompt's stay button, or back to continue. Once localization has initialized, it loads the
 * strings keyed exit1 to exitN, where N is the table's entry count. Each exit prompt shows one of
 * them at random and tries up to ten times to avoid repeating the last index.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.Localization.Settings;
using UnityEngine.Localization.Tables;
using System.Collections;

public class ExitPanel : MonoBehaviour
{
    [SerializeField]
    protected GameObject restartPanel;

    [SerializeField]
    protected GameObject exitPanel;

    [SerializeField]
    protected GameObject restartStayButton;

    [SerializeField]
    protected GameObject exitStayButton;

    [SerializeField]
    protected GameObject continueButton;

    [SerializeField]
    protected TableReference tableReference;
    protected List<string> translatedKeys = new List<string>();
    /// <summary>
    /// Starting at 1 makes the first pick avoid index 1 unless all ten rerolls land on it.
    /// </summary>
    private int currentTextIndex = 1;

    int amount;
    [SerializeField]
    TextMeshProUGUI exitText;


    IEnumerator Start()
    {
        yield return LocalizationSettings.InitializationOperation;

        GetKeysTranslated();
    }

    protected void GetKeysTranslated()
    {
        translatedKeys = new List<string>();
        amount = LocalizationSettings.StringDatabase.GetTable(tableReference).Values.Count;
        // Keys are one-based, so a table with 3 entries yields exit1, exit2 and exit3 at list
        // indexes 0 to 2.
        for (int i = 1; i < amount + 1; i++)
        {
            var translatedText = LocalizationSettings.StringDatabase.GetLocalizedString(tableReference, "exit" + i.ToString());
            translatedKeys.Add(translatedText);
        }

    }

    private  void GetEntry()
    {
        // Integer Random.Range excludes its upper bound, giving 0 to amount-1.
        int entry = UnityEngine.Random.Range(0, amount);

        // The loop stops after ten rerolls, so a one-entry table repeats index 0 without looping
        // forever.
        for (int i = 0; (entry == currentTextIndex) && i < 10; i++)
        {
            entry = UnityEngine.Random.Range(0, amount);
        }
        currentTextIndex = entry;
        exitText.text = translatedKeys[entry];

    }

    public void ShowExitPanel()
    {
        // Hiding both panels first leaves only the exit prompt open.
        HideAll();
        GetEntry();
        EventSystem.current.SetSelectedGameObject(exitStayButton);
        exitPanel.SetActive(true);
    }
    public void ShowRestartPanel()
    {
        HideAll();
        EventSystem.current.SetSelectedGameObject(restartStayButton);
        restartPanel.SetActive(true);
    }

    public void BackFromStayLeaveMenus()
    {
        HideAll();
        EventSystem.current.SetSelectedGameObject(continueButton);
    }

    public void HideRestartPanel ()
    {
        restartPanel.SetActive(false);
    }

    public void HideAll ()
    {
        restartPanel.SetActive(false);
        exitPanel.SetActive(false);
    }
}
