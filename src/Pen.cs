/*
 * Serializable pen with price, lock state, mass and speed; LevelManager saves lists of them and
 * builds per-level copies tagged with LevelId.
 */
using UnityEngine;

[System.Serializable]
public class Pen
{
    public int Id;
    public string Name;
    public float Price;
    public float Mass;
    public float Speed;
    public bool IsLocked = true;
    public object Token;
    public int LevelId;
    //Pen with locking state
    public Pen(int id, string name, float price, bool isLocked, float mass, float speed)
    {
        Id = id;
        Name = name;
        Price = price;
        IsLocked = isLocked;
        Mass = mass;
        Speed = speed;
    } 
}
