using System;
using System.Collections.Generic;
using UnityEngine;

//State and rules of the match: whose turn it is, who has failed, the shots and the round's end
public class GameModel : MonoBehaviour
{
	private static GameModel uniqueInstance;
	// Strength of the computer's shot for each point of its pen's Speed.
	public const float AIForcePerSpeed = 18f;

	public List<Player> Players = new List<Player>();
	public List<Player> FailedPlayers = new List<Player>();
	public int CurrentPlayerNumber;
	public bool UserCanGiveForce;
	public int CurrentlyHighlightedPen = -1;
	// Three rounds of a level: 1 won, 0 lost, -1 not played yet.
	public int[] InningsSequence = new int[] { -1, -1, -1 };
	private GameObject m_CurrentPlayerPen;
	private bool roundOver;

	public static GameModel getInstance()
	{
		if (!uniqueInstance)
		{
			uniqueInstance = (GameModel)FindObjectOfType(typeof(GameModel));
			if (!uniqueInstance)
			{
				var container = new GameObject();
				container.name = "GameModelContainer";
				uniqueInstance = container.AddComponent(typeof(GameModel)) as GameModel;
			}
		}
		return uniqueInstance;
	}

	//New lists, so that a list handed to InitGame again is kept; InningsSequence stays
	public static void flashGameModelInstance()
	{
		getInstance().Players = new List<Player>();
		getInstance().FailedPlayers = new List<Player>();
		getInstance().CurrentPlayerNumber = 0;
		getInstance().CurrentPlayerPen = null;
		getInstance().UserCanGiveForce = false;
		getInstance().roundOver = false;
	}

	public Player CurrentPlayer
	{
		get
		{
			return Players[CurrentPlayerNumber];
		}
	}

	//The pen object is named after its player's Id; it is looked up again whenever it was cleared
	public GameObject CurrentPlayerPen
	{
		get
		{
			if (!m_CurrentPlayerPen)
			{
				m_CurrentPlayerPen = GetPen(CurrentPlayer);
			}
			return m_CurrentPlayerPen;
		}
		set
		{
			m_CurrentPlayerPen = value;
		}
	}

	private GameObject GetPen(Player player)
	{
		return GameObject.Find(player.Id.ToString());
	}

	private bool HasFailed(Player player)
	{
		return FailedPlayers.FindIndex(s => s.Id == player.Id) > -1;
	}

	public void ChangePenKineticProperty(bool isKinematic)
	{
		foreach (Player p in Players)
		{
			GetPen(p).rigidbody.isKinematic = isKinematic;
		}
	}

	public void ShowCircularMark()
	{
		GameObject.Find("CircularMark").transform.position = CurrentPlayerPen.transform.position;
		CurrentlyHighlightedPen = CurrentPlayer.Id;
	}

	private bool PensInPlayAtRest()
	{
		return Players.TrueForAll(p => HasFailed(p) || GetPen(p).rigidbody.velocity.magnitude == 0);
	}

	//Pens are kinematic between shots, so once they rest they are made kinematic again
	public bool HasEveryPenStoppedMoving()
	{
		if (!PensInPlayAtRest())
		{
			return false;
		}
		ChangePenKineticProperty(true);
		return true;
	}

	//Shared by the computer's shot and the player's swipe
	public void ShootCurrentPen(Vector3 force)
	{
		ChangePenKineticProperty(false);
		CurrentPlayerPen.rigidbody.AddForce(force, ForceMode.Impulse);
		SoundEffect sound = (SoundEffect)FindObjectOfType(typeof(SoundEffect));
		sound.ForceAudio.audio.Play();
		UserCanGiveForce = false;
		UpdateFrame.MonitorPenMovement = true;
	}

	//The computer aims at the nearest pen still in play
	public void ApplyForceByAI()
	{
		// The shot is called a second after the turn began; by then the match may be gone.
		if (Players.Count == 0 || CurrentPlayer.PlayerType != PlayerTypes.CPU)
		{
			return;
		}
		Vector3 from = CurrentPlayerPen.transform.position;
		GameObject target = null;
		float nearest = float.MaxValue;
		foreach (Player p in Players)
		{
			if (p.Id == CurrentPlayer.Id || HasFailed(p))
			{
				continue;
			}
			GameObject pen = GetPen(p);
			float distance = GameMath.GetDistance(from.x, from.y, pen.transform.position.x, pen.transform.position.y);
			if (distance < nearest)
			{
				nearest = distance;
				target = pen;
			}
		}
		if (target == null)
		{
			return;
		}
		Vector3 to = target.transform.position;
		// The angle only tells how steep the line is; the direction helpers give the signs.
		float angle = GameMath.GetAngleOfLine(from.x, from.y, to.x, to.y) * Mathf.Deg2Rad;
		Vector3 direction = new Vector3(
			Mathf.Abs(Mathf.Cos(angle)) * GameMath.GetXDirectionalForceType(from.x, from.y, to.x, to.y),
			Mathf.Abs(Mathf.Sin(angle)) * GameMath.GetYDirectionalForceType(from.x, from.y, to.x, to.y), 0);
		ShootCurrentPen(direction * (CurrentPlayer.PlayerPen.Speed * AIForcePerSpeed));
	}

	void FixedUpdate()
	{
		if (Players.Count == 0 || roundOver)
		{
			return;
		}
		Bounds table = GameObject.Find("Table").collider.bounds;
		foreach (Player p in Players)
		{
			Vector3 position = GetPen(p).transform.position;
			bool offTable = position.x < table.min.x || position.x > table.max.x || position.y < table.min.y || position.y > table.max.y;
			if (offTable && !HasFailed(p))
			{
				FailedPlayers.Add(p);
				// InitGame stored the start time here; it becomes the seconds the pen stayed in.
				p.PlayerLongibility = Time.time - p.PlayerLongibility;
			}
		}
		if (Players.Count - FailedPlayers.Count <= 1 && PensInPlayAtRest())
		{
			EndRound();
		}
	}

	private void EndRound()
	{
		roundOver = true;
		foreach (Player p in Players)
		{
			if (!HasFailed(p))
			{
				p.PlayerLongibility = Time.time - p.PlayerLongibility;
			}
		}
		Player cpu = Players.Find(p => p.PlayerType == PlayerTypes.CPU);
		int innings = Array.IndexOf(InningsSequence, -1);
		if (cpu != null && innings > -1)
		{
			InningsSequence[innings] = FailedPlayers[0].Id == cpu.Id ? 1 : 0;
			int nextLevel = cpu.PlayerPen.LevelId + 1;
			if (Array.TrueForAll(InningsSequence, s => s == 1) && nextLevel > LevelManager.getInstance().HighestLevel)
			{
				LevelManager.getInstance().HighestLevel = nextLevel;
			}
		}
		((GUIScript)FindObjectOfType(typeof(GUIScript))).CurrentScreen = ScreenList.MESSAGE_BOARD;
	}
}
