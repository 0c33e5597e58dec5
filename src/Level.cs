using UnityEngine;
[System.Serializable]
public class Level
{
    public int Id;
    public int PenId;
    public float Mass;
    public float Speed; 
    public int WordCount;
    public float FirstTarget;
    public float SecondTarget;
    public float ThiredTarget;
    public float ForthTarget;
    public int Stars;
    public Level(int id, int penId,float mass,float speed,int wordCount,float firstTarget, float secondTarget, float thiredTarget, float forthTarget)
    {
        Id = id;
        Mass = mass;
        Speed = speed;
        WordCount = wordCount;
        FirstTarget = firstTarget;
        SecondTarget = secondTarget;
        ThiredTarget = thiredTarget;
        ForthTarget = forthTarget;
        PenId = penId;
    }
}
