using UnityEngine;

/// <summary>
/// Colours the maze's cells from its palette; the cells made after take the colour of the prefab.
/// </summary>
public class AutoMzManager : MonoBehaviour
{
    public Color[] Palette;
    public GameObject CellPref;

    public void ChangeMazColor(int Clr)
    {
        foreach (SpriteRenderer Sp in CellPref.GetComponentsInChildren<SpriteRenderer>())
        {
            Sp.color = Palette[Clr];
        }
    }
}
