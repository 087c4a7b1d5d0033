/*
 * Refreshes the hint count text from GameManager each time the button is turned on.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UpdateHintButton : MonoBehaviour
{
    void OnEnable()
    {
        // GetComponentInChildren also checks this object; if there is no text, nothing changes.
        if (transform.GetComponentInChildren<TextMeshProUGUI>() != null) {
            transform.GetComponentInChildren<TextMeshProUGUI>().text = GameManager.instance.PlayerHint.ToString();
        }

    }
}
