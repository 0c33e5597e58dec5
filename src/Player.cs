/*
 * Serializable player record holding id, name, type and pen id; the constructor stamps
 * PlayerLongibility with Time.time at creation.
 */
using UnityEngine;

[System.Serializable]
public class Player 
{
    public int Id;
    public string Name;
    public int PenId;
    public PlayerTypes PlayerType;
    public Pen PlayerPen;
    public float PlayerLongibility;
    public Player(int id, string name, PlayerTypes Type,int PenId)
    {
        Id = id;
        Name = name;
        PlayerType = Type;
        this.PenId = PenId;
        PlayerLongibility = Time.time;
    }
}
