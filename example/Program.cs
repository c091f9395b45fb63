using System;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the 2D maze in a terminal: one swipe a line (u, d, l, r); after each the maze is printed with
/// the player (P), key (K), exit (E) and bot (B), and the message the manager shows.
/// Options: --seed N fixes the maze, --bot races the computer opponent, who goes on alone once the
/// input ends.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        int seed = Array.IndexOf(args, "--seed");
        if (seed >= 0)
        {
            UnityEngine.Random.InitState(int.Parse(args[seed + 1]));
        }
        var s = Scene2D.Load(args.Contains("--bot"));
        Console.WriteLine(Screen(s));
        string line;
        while (!Over(s) && (line = Console.ReadLine()) != null)
        {
            int dir = Array.IndexOf(new[] { "u", "d", "r", "l" }, line.Trim());
            if (dir < 0)
            {
                continue;
            }
            s.Player.MoveP(dir);
            Vector3 last;
            int still = 0;
            for (int i = 0; i < 1500 && still < 12; i++)
            {
                last = s.Player.transform.position;
                Engine.Frame();
                still = s.Player.transform.position == last ? still + 1 : 0;
            }
            Console.WriteLine(Screen(s));
        }
        // with no more swipes the race goes on until someone escapes
        string shown = null;
        for (int i = 0; s.Bot && !Over(s) && i < 30000; i++)
        {
            Engine.Frame();
            var message = s.Manager.MssgTxt;
            if (message.gameObject.activeSelf && message.text != shown)
            {
                Console.WriteLine("Message: " + (shown = message.text));
            }
        }
        if (s.Bot)
        {
            Console.WriteLine(Screen(s));
        }
        return 0;
    }

    static bool Over(Scene2D s)
    {
        return s.Manager.GameOverP.activeSelf || s.Multi && s.Multi.LostPanel.activeSelf;
    }

    /// <summary>The screen's stand-in: the maze from the top row down, then the entrance row.</summary>
    public static string Screen(Scene2D s)
    {
        var cells = s.Maze.AllCellsLi;
        int cols = s.Maze.Clmns, rows = cells.Count / cols;
        var text = new StringBuilder();
        for (int r = rows - 1; r >= -1; r--)
        {
            var top = new StringBuilder();
            var mid = new StringBuilder();
            for (int c = 0; c < cols; c++)
            {
                CellSC cell = r >= 0 ? cells[r * cols + c].GetComponent<CellSC>() : null;
                bool wall = r >= 0 ? cell.Up.activeSelf : cells[c].GetComponent<CellSC>().Dn.activeSelf;
                top.Append(wall ? "+---" : "+   ");
                mid.Append(cell == null ? " " : cell.Le.activeSelf ? "|" : " ");
                Vector3 at = cell != null ? cell.transform.position : s.Entrance.position + new Vector3(c - cols / 2, 0, 0);
                mid.Append(" " + Mark(s, cell, at) + " ");
            }
            text.AppendLine(top + "+");
            text.AppendLine(mid + (r >= 0 ? "|" : ""));
        }
        text.AppendLine(new string('-', cols * 4 + 1));
        if (s.Manager.MssgTxt.gameObject.activeSelf)
        {
            text.AppendLine("Message: " + s.Manager.MssgTxt.text);
        }
        if (s.Multi)
        {
            text.AppendLine("Opponent: to key " + (int)(s.Multi.KeyBar.value * 100) + "%, to exit " + (int)(s.Multi.ExitBar.value * 100) + "%");
        }
        if (s.Manager.GameOverP.activeSelf)
        {
            text.AppendLine("You escaped: game over.");
        }
        if (s.Multi && s.Multi.LostPanel.activeSelf)
        {
            text.AppendLine("The opponent escaped first: you lost.");
        }
        return text.ToString();
    }

    static char Mark(Scene2D s, CellSC cell, Vector3 at)
    {
        Func<Vector3, bool> here = p => Vector3.Distance(p, at) < 0.3f;
        if (here(s.Player.transform.position))
        {
            return 'P';
        }
        if (s.Bot && here(s.Bot.transform.position))
        {
            return 'B';
        }
        if (cell != null && cell.Key)
        {
            return 'K';
        }
        return cell != null && cell.Exit ? 'E' : ' ';
    }
}
