using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Fields start at zero and false, which is the state of an unplayed hole.
/// </summary>
[System.Serializable]
public class HoleSaveData
{
    public int BestScore = 0;
    public bool SecretFound = false;
}

[System.Serializable]
public class CourseSaveData
{
    public HoleSaveData[] Holes;
    public int BestScore = 0;
    public int BestTime = 0;
}
