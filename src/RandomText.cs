/*
 * Shows one line picked at random from RandomTexts each time the text is turned on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RandomText : MonoBehaviour
{
    public List<string> RandomTexts;
    private void OnEnable()
    {
        // Range excludes Count, so every entry can appear; an empty list throws.
        int randomNumber = Random.Range(0, RandomTexts.Count);
        GetComponent<Text>().text = RandomTexts[randomNumber];         
    }


}
