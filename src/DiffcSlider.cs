/*
 * Links a UI slider to five difficulty levels stored in "Diffc", 25 slider units per level, and
 * saves each level's maze row and column counts. On the first run it seeds level 1 and its maze
 * size.
 */
using UnityEngine;
using UnityEngine.UI;

public class DiffcSlider : MonoBehaviour
{
    Slider slider;
    public Text DiffTxt;
    int lvl;
    string[] Diff = { "Beginner", "Intermediate" , "Advance", "Master", "Expert" };
    void Start()
    {
        if (PlayerPrefs.GetInt("FRun") == 0)
        {
            PlayerPrefs.SetInt("Diffc", 1);
            PlayerPrefs.SetInt("FRun", 1);
            lvl = 1;
            SliderChange();
        }

        slider = GetComponent<Slider>();
        lvl = PlayerPrefs.GetInt("Diffc");
        slider.value = lvl * 25;
        DiffTxt.text = Diff[lvl];
    }

    public void CangeS()
    {
        float slVal = slider.value;
        
        // Snaps the value: 60 gives 60/20 = 3 and the slider moves to 75. Level 4 needs a value of
        // 80 or more, and anything from 100 up is clamped to 4 after the slider is set.
        lvl = (int)(slVal / 20);
        slider.value = lvl * 25;

        if(lvl>=Diff.Length)
        {
            lvl = Diff.Length - 1;
        }
        DiffTxt.text = Diff[lvl];
    }

    /// <summary>
    /// Saves the level and its maze size; any level above 3 uses 32 rows by 20 columns.
    /// </summary>
    public void SliderChange()
    {
        PlayerPrefs.SetInt("Diffc", lvl);
        int Rw = 0; int cl = 0;

        if(lvl == 0)
        {
            Rw = 13;
            cl = 8;
        } else if(lvl == 1)
        {
            Rw = 16;
            cl = 10;
        }
        else if (lvl == 2)
        {
            Rw = 22;
            cl = 14;
        }
        else if (lvl == 3)
        {
            Rw = 26;
            cl = 16;
        }
        else
        {
            Rw = 32;
            cl = 20;
        }

        PlayerPrefs.SetInt("Rw", Rw);
        PlayerPrefs.SetInt("Cl", cl);
        var strg = "lvl_" + PlayerPrefs.GetInt("Diffc");
        // Writes "lvl_N" back with its current value, so the key exists, holding 0 if it was never
        // set.
        PlayerPrefs.SetInt(strg, PlayerPrefs.GetInt(strg));
    }
}
