/*
 * Rebuilds a maze from a list of per-cell wall flags. It lays the cells on a grid, opens the exit
 * and start walls, and places the lock and the key. It then passes the cells to MazeGen, places
 * the players, sets the camera and starts the multiplayer game.
 */
using System.Collections.Generic;
using UnityEngine;

public class RecreateMaze : MonoBehaviour
{
  public bool Mz3D;
  public MazeGen mazegenSC;
  public bool MultiPlayer;

  /// <summary>
  /// One entry per cell in row-major order. x, y, z and w flag the up, down, right and left walls,
  /// and 0 removes that wall.
  /// </summary>
  public List<Vector4> MazeRecL = new List<Vector4>();

  public GameObject CellPref;

  public List<Transform> AllCells = new List<Transform>();

  public Transform MazePG;
  public Transform MazeP;
  public Transform KeyT;

  public Transform StartPos;

  public MultiPManager Multimanager;

  public managerSC manager;
  int Culmns;
  int ARows;

  public Transform Lock;

  int lDiffculy;

  public AutoMzManager MzlvlAutoManager;




  /// <summary>
  /// ExitInt, Ky and the start index Clmns / 2 index both MazeRecL and AllCells. Cells are appended
  /// to AllCells, so it must be empty before the call.
  /// </summary>
  public void MazeRec(int ExitInt, int Rows, int Clmns, int Ky, bool Kybl, int Diff, int Clr, int FM)
  {
    Multimanager.SecondPlFM = FM;
    Culmns = Clmns;
    ARows = Rows;
    lDiffculy = Diff;
    int Start = Clmns / 2;
    // Clearing the exit cell's up flag and the start cell's down flag opens the maze's way out and
    // way in. The start is the middle cell of the first row, for example index 2 when Clmns is 5.
    MazeRecL[ExitInt] = new Vector4(0, MazeRecL[ExitInt].y, MazeRecL[ExitInt].z, MazeRecL[ExitInt].w);
    MazeRecL[Start] = new Vector4(MazeRecL[Start].x, 0, MazeRecL[Start].z, MazeRecL[Start].w);

    if (MzlvlAutoManager)
    {
      MzlvlAutoManager.ChangeMazColor(Clr);
    }

    int CellCount = 0;
    float CellSize = 3.5f;
    // Centres the grid on x. With Clmns at 5, width is -(3.5 * 6 / 2) - 0.12 = -10.62, so the
    // columns sit at -10.62, -7.12 and so on up to 3.38. Row a goes to z = 3.5a.
    float width = (CellSize * (Clmns + 1) / 2) * -1 - 0.12f;
    float height = -9;

    for (int a = 0; a < Rows; a++)
    {
      for (int b = 0; b < Clmns; b++)
      {

        GameObject temp = Instantiate(CellPref, MazePG);

        AllCells.Add(temp.transform);

        temp.transform.localPosition = new Vector3((CellSize * b) + width, height, CellSize * a);

        for (int i = temp.transform.childCount, c = 0; c < i; c++)
        {
          OpenCell(CellCount, temp.transform.GetChild(c).gameObject);
        }
        CellCount++;
      }
    }

    CellSC LockC = AllCells[ExitInt].GetComponent<CellSC>();

    Vector3 LockP = LockC.Up.transform.position;

    // The lock goes at the exit's up wall even though that wall was just hidden, because its
    // transform still holds its position.
    Lock.position = new Vector3(LockP.x - 0.01f, LockP.y + 0.41f, LockP.z);

    LockC.Exit = true;

    if (Kybl)
    {
      CellSC KeyC = AllCells[Ky].GetComponent<CellSC>();
      KeyC.Key = true;

      KeyT.position = KeyC.CenterSP.transform.position;
    }

    Vector3 StartP = AllCells[Start].position;

    if (!Mz3D)
    {

      // The 2D start position uses the cell's z as its y, one unit below the cell.
      StartPos.position = new Vector3(StartP.x, StartP.z-1, StartP.z);

    }

    mazegenSC.Rebuilt(AllCells, Clmns);
    Multimanager.SetPlayerInitPos();

    SetupCam();

    //start game


    Multimanager.StartGame();

  }

  void SetupCam()
  {
    manager.SetupCam(Culmns);
    manager.AdjustCamPos(AllCells, ARows, Culmns, lDiffculy);
  }

  void OpenCell(int Crrntindx, GameObject side)
  {

    // The Cntr child is never hidden. Other children are matched by name to a wall flag.
    if (side.name != "Cntr")
    {

      if (side.name == "U")
      {
        if (MazeRecL[Crrntindx].x == 0)
        {
          side.SetActive(false);
        }
      }
      else if (side.name == "D")
      {
        if (MazeRecL[Crrntindx].y == 0)

        {
          side.SetActive(false);
        }
      }
      else if (side.name == "R")
      {
        if (MazeRecL[Crrntindx].z == 0)
        {
          side.SetActive(false);
        }
      }
      else if (side.name == "L")
      {
        if (MazeRecL[Crrntindx].w == 0)
        {
          side.SetActive(false);
        }
      }
    }

  }


}
