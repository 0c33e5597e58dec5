/*
 * Serializable record of one level's settings, filled from LevelManager's default table and saved
 * with BinaryFormatter to Levels.dat.
 */
using UnityEngine;
[System.Serializable]
public class Level
{
    public int Id;
    public int PenId;
    public float Mass;
    public float Speed; 
    public int WordCount;
    public float WinCoin;
    public float TweentySecBonus;
    public float FourtySecBonus;
    public float SixtySecBonus;
    public int Stars;
    public object Token;
    /// <summary>
    /// The four target arguments map in order to WinCoin and the twenty-, forty- and sixty-second
    /// bonuses; Stars and Token keep their defaults.
    /// </summary>
    public Level(int id, int penId,float mass,float speed,int wordCount,float firstTarget, float secondTarget, float thiredTarget, float forthTarget)
    {
        Id = id;
        Mass = mass;
        Speed = speed;
        WordCount = wordCount;
        WinCoin = firstTarget;
        TweentySecBonus = secondTarget;
        FourtySecBonus = thiredTarget;
        SixtySecBonus = forthTarget;
        PenId = penId;
    }
}
