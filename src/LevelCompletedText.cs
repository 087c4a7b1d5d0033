/*
 * Shows the finished level as a one-based number, so index 0 reads "Level 1".
 */
using TMPro;
using UnityEngine;

public class LevelCompletedText : MonoBehaviour
{
    private void OnEnable()
    {
        GetComponent<TextMeshProUGUI>().text = "Level " + (LevelController.instance.currentLevelIndex +1).ToString() + " completed" ;
    }
}
