using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// this class is for disabling the buttons i the top panel
/// </summary>
public class DisableTopPanel : MonoBehaviour
{
    public List<Button> buttonsToDisable;

    private void OnEnable()
    {
        foreach (Button button in buttonsToDisable)
        {
            button.interactable = false;
        }
    }

    private void OnDisable()
    {
        foreach (Button button in buttonsToDisable)
        {
            button.interactable = true;
        }
    }

}
