/*
 * Holds one maze cell's references and flags: the bot reads CenterSP for positions and checks Exit
 * and Key when it arrives.
 */
using UnityEngine;

public class CellSC : MonoBehaviour
{
    public MazeGen mazeGenSC;
    public SpriteRenderer CenterSP;
    public Transform CenterTr;
    public bool Entrance, Exit, Key;
    public TextMesh number;

    public GameObject Up, Ri, Le, Dn;
    void Start()
    {
       
    }

    
    private void OnMouseDown()
    {
        
    }
}
