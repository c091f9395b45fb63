using UnityEngine;

/// <summary>
/// A level's environment: its scripts reach the level manager through it.
/// </summary>
public class LvlEnvSC : MonoBehaviour
{
    public Manager3D manager;
}
