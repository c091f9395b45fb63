using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a perfect maze of PlayerPrefs "Rw" rows by "Cl" columns, laid out as RecreateMaze lays a
/// rebuilt one: index = row * Clmns + column, the start is cell Clmns / 2 of row 0 with its down wall
/// open, the exit is in the top row with its up wall open, and the key lies at the end of a dead end.
/// Directions are 0 up, 1 down, 2 right, 3 left, so Dir ^ 1 is the opposite one.
/// </summary>
public class MazeGen : MonoBehaviour
{
    public GameObject CellPref;
    public Transform MazePG;
    public Transform KeyT;
    public Transform Lock;
    // the entrance below the start, where the player waits
    public Transform StartPos;

    public bool Thriller;
    public bool KeyB;

    public int Clmns;
    int Rows;

    public List<Transform> AllCellsLi = new List<Transform>();
    public List<int> SolutionIndx = new List<int>();
    // the paths from the start to every dead end; AllPaths[KeypathIdx] ends at the key
    public List<List<int>> AllPaths = new List<List<int>>();
    public int KeypathIdx;

    public PlayerSC Player;
    public GameObject Bot;
    public managerSC manager;
    public MultiPManager Multimanager;
    public List<GameObject> Fires = new List<GameObject>();

    void Start()
    {
        Rows = PlayerPrefs.GetInt("Rw");
        Clmns = PlayerPrefs.GetInt("Cl");
        int Strt = Clmns / 2;

        float CellSize = 3.5f;
        float width = (CellSize * (Clmns + 1) / 2) * -1 - 0.12f;
        for (int a = 0; a < Rows; a++)
        {
            for (int b = 0; b < Clmns; b++)
            {
                Transform temp = Instantiate(CellPref, MazePG).transform;
                temp.localPosition = new Vector3((CellSize * b) + width, -9, CellSize * a);
                temp.GetComponent<CellSC>().mazeGenSC = this;
                AllCellsLi.Add(temp);
            }
        }

        // depth-first carving from the start: every cell is reached by exactly one way
        List<int> Stack = new List<int> { Strt };
        bool[] Seen = new bool[Rows * Clmns];
        Seen[Strt] = true;
        while (Stack.Count > 0)
        {
            int Crrnt = Stack[Stack.Count - 1];
            List<int> Ways = new List<int>();
            for (int Dir = 0; Dir < 4; Dir++)
            {
                int Nb = Neighbour(Crrnt, Dir);
                if (Nb >= 0 && !Seen[Nb])
                {
                    Ways.Add(Dir);
                }
            }
            if (Ways.Count == 0)
            {
                Stack.RemoveAt(Stack.Count - 1);
                continue;
            }
            int Way = Ways[Random.Range(0, Ways.Count)];
            int Next = Neighbour(Crrnt, Way);
            Wall(Crrnt, Way).SetActive(false);
            Wall(Next, Way ^ 1).SetActive(false);
            Seen[Next] = true;
            Stack.Add(Next);
        }

        Wall(Strt, 1).SetActive(false);
        int[] From = Paths();
        for (int i = 0; i < AllCellsLi.Count; i++)
        {
            int Open = 0;
            for (int Dir = 0; Dir < 4; Dir++)
            {
                Open += Neighbour(i, Dir) >= 0 && !Wall(i, Dir).activeSelf ? 1 : 0;
            }
            if (Open == 1 && i != Strt)
            {
                AllPaths.Add(PathTo(From, i));
            }
        }

        // the key lies at a dead end off the way to the exit; where none lies off it, the exit moves
        // along the top row until one does
        int Drawn = Random.Range(0, Clmns);
        int ExitInt = 0;
        List<int> KeyPaths = new List<int>();
        for (int Moved = 0; KeyPaths.Count == 0; Moved++)
        {
            ExitInt = (Rows - 1) * Clmns + (Drawn + Moved) % Clmns;
            for (int i = 0; i < AllPaths.Count; i++)
            {
                if (!AllPaths[i].Contains(ExitInt))
                {
                    KeyPaths.Add(i);
                }
            }
        }
        Wall(ExitInt, 0).SetActive(false);
        CellSC ExitC = AllCellsLi[ExitInt].GetComponent<CellSC>();
        ExitC.Exit = true;
        Vector3 LockP = ExitC.Up.transform.position;
        Lock.position = new Vector3(LockP.x - 0.01f, LockP.y + 0.41f, LockP.z);
        SolutionIndx = PathTo(From, ExitInt);
        KeypathIdx = KeyPaths[Random.Range(0, KeyPaths.Count)];
        List<int> KeyPath = AllPaths[KeypathIdx];
        CellSC KeyC = AllCellsLi[KeyPath[KeyPath.Count - 1]].GetComponent<CellSC>();
        KeyC.Key = true;
        KeyT.position = KeyC.CenterSP.transform.position;
        KeyB = true;

        if (Player)
        {
            Player.AfterMazeGen(StartPos.position);
        }
        if (Bot)
        {
            Bot.SendMessage("AfterMazeGen", StartPos.position);
        }
        manager.SetupCam(Clmns);
        manager.AdjustCamPos(AllCellsLi, Rows, Clmns, PlayerPrefs.GetInt("Diffc"));
        foreach (GameObject Fire in Fires)
        {
            Fire.SetActive(true);
        }
        if (Multimanager)
        {
            Multimanager.StartGame();
        }
    }

    /// <summary>
    /// Takes over a maze that RecreateMaze rebuilt: its cells, exit and key give the solution and the
    /// key path.
    /// </summary>
    public void Rebuilt(List<Transform> Cells, int Clms)
    {
        AllCellsLi = Cells;
        Clmns = Clms;
        Rows = Cells.Count / Clms;
        int[] From = Paths();
        int KeyInt = -1;
        for (int i = 0; i < Cells.Count; i++)
        {
            CellSC Cell = Cells[i].GetComponent<CellSC>();
            if (Cell.Exit)
            {
                SolutionIndx = PathTo(From, i);
            }
            if (Cell.Key)
            {
                KeyInt = i;
            }
        }
        KeyB = KeyInt >= 0;
        AllPaths.Add(KeyB ? PathTo(From, KeyInt) : SolutionIndx);
        KeypathIdx = 0;
    }

    /// <summary>
    /// Walks the open ways from the start; each cell keeps the cell it was reached from.
    /// </summary>
    int[] Paths()
    {
        int[] From = new int[AllCellsLi.Count];
        for (int i = 0; i < From.Length; i++)
        {
            From[i] = -1;
        }
        int Strt = Clmns / 2;
        From[Strt] = Strt;
        Queue<int> Open = new Queue<int>();
        Open.Enqueue(Strt);
        while (Open.Count > 0)
        {
            int Crrnt = Open.Dequeue();
            for (int Dir = 0; Dir < 4; Dir++)
            {
                int Nb = Neighbour(Crrnt, Dir);
                if (Nb >= 0 && From[Nb] < 0 && !Wall(Crrnt, Dir).activeSelf)
                {
                    From[Nb] = Crrnt;
                    Open.Enqueue(Nb);
                }
            }
        }
        return From;
    }

    List<int> PathTo(int[] From, int Cell)
    {
        List<int> Path = new List<int> { Cell };
        while (From[Cell] != Cell)
        {
            Cell = From[Cell];
            Path.Add(Cell);
        }
        Path.Reverse();
        return Path;
    }

    int Neighbour(int Cell, int Dir)
    {
        int Row = Cell / Clmns, Col = Cell % Clmns;
        if (Dir == 0) { return Row + 1 < Rows ? Cell + Clmns : -1; }
        if (Dir == 1) { return Row > 0 ? Cell - Clmns : -1; }
        if (Dir == 2) { return Col + 1 < Clmns ? Cell + 1 : -1; }
        return Col > 0 ? Cell - 1 : -1;
    }

    GameObject Wall(int Cell, int Dir)
    {
        CellSC C = AllCellsLi[Cell].GetComponent<CellSC>();
        return Dir == 0 ? C.Up : Dir == 1 ? C.Dn : Dir == 2 ? C.Ri : C.Le;
    }
}
