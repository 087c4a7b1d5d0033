/*
 * Loads level indexNr - 2, so the button labelled 1 loads level 0.
 */
using UnityEngine;

public class LevelSelectionButton : MonoBehaviour
{
    public int indexNr { get; set; }
    public void LoadLevel()
    {
        LevelController.instance.LoadLevel(indexNr - 2);
    }
}
