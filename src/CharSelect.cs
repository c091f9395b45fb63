/*
 * Character-choice tile. On start it collects the Images of all its siblings, and the tile at the
 * saved "CharCindex" selects itself again. Selecting dims every tile to alpha 0.5, raises this one
 * to 0.8, and saves the character number and tile index to PlayerPrefs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CHarSelect : MonoBehaviour
{
    Color InitBGcolor;
    List<Image> CharsPLi = new List<Image>();
    void Awake()
    {
        
    }

    void Start()
    {
        for (int i = 0; i < transform.parent.childCount; i++)
        {
            CharsPLi.Add(transform.parent.GetChild(i).GetComponent<Image>());
        }
        InitBGcolor = new Color(1f, 1f, 1f, 0.5f);

        ChangeChar();
    }

    void ChangeChar()
    {
        // Tile 0 never reselects itself here; it only resets "Char" to 0 when it is the saved
        // tile.
        if (transform.GetSiblingIndex() != 0)
        {
            if (transform.GetSiblingIndex() == PlayerPrefs.GetInt("CharCindex"))
            {
                OnMouseDown();
            }
        }
        else if (PlayerPrefs.GetInt("CharCindex") == 0)
        {
            PlayerPrefs.SetInt("Char", 0);
        }
    }

    private void OnMouseDown()
    {
        for (int i = 0; i < CharsPLi.Count; i++)
        {
            CharsPLi[i].color= InitBGcolor; 
        }
        GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.8f);
        int selctChar = 0;
        if (transform.GetSiblingIndex() != 0)
        {
            // The character number is the text after the first underscore in the child's sprite
            // name, e.g. "hero_7" gives 7; tile 0 always means 0.
            selctChar = int.Parse(transform.GetChild(0).GetComponent<Image>().sprite.name.Split('_')[1]);
        }

        PlayerPrefs.SetInt("Char", selctChar);
        PlayerPrefs.SetInt("CharCindex", transform.GetSiblingIndex());
    }
}
