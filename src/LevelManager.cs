/*
 * Keeps level and pen data and player progress in one persistent component. A lazily created
 * singleton serves lists that load on first access from binary files in persistentDataPath, or
 * from built-in default tables when no file exists, and SaveLevels and SavePens write those files
 * back. Lookups search the singleton's lists by Id, and GetCustomizedPenByLevel combines a level
 * with its pen. Highest level and purchased pens are cached after the first PlayerPrefs read,
 * while the coin balance is read from PlayerPrefs on every access.
 */
using System.Collections.Generic;
using System.IO;
using System;
using System.Runtime.Serialization.Formatters.Binary;
using Object = UnityEngine.Object;
using UnityEngine;

public class LevelManager : MonoBehaviour
{
	/// <summary>
	/// Unity's overloaded bool test treats a destroyed component as missing, so getInstance finds
	/// or builds a new one.
	/// </summary>
	private static LevelManager uniqueInstance;
	/// <summary>
	/// Zero means not yet read from PlayerPrefs.
	/// </summary>
	private int m_UserLevel;
	public List<Pen> m_PenList = new List<Pen>();
	public List<Level> m_LevelList = new List<Level>();

	/// <summary>
	/// Prefers a LevelManager already in the scene, otherwise hosts a new one on a fresh
	/// GameObject; either way it survives scene loads.
	/// </summary>
	public static LevelManager getInstance()
	{
		if (!uniqueInstance)
		{
			uniqueInstance = (LevelManager)FindObjectOfType(typeof(LevelManager));
			if (!uniqueInstance)
			{
				var container = new GameObject();
				container.name = "MyClassContainer";
				uniqueInstance = container.AddComponent(typeof(LevelManager)) as LevelManager;
			}
			DontDestroyOnLoad(uniqueInstance);
		}
		return uniqueInstance;
	}

	/// <summary>
	/// Clears the cached lists and level so the next access reloads them from disk or defaults;
	/// saved files and PlayerPrefs are left as they are.
	/// </summary>
	public static void flashLevelManager()
	{
		getInstance().PenList = new List<Pen>();
		getInstance().m_LevelList = new List<Level>();
		getInstance().m_UserLevel = 0;
	}

	public List<Pen> PenList
	{
		get
		{
			// An empty list counts as not loaded, so the file or the defaults are read again.
			if (m_PenList.Count == 0)
			{
				if (File.Exists(Application.persistentDataPath + "/Pens.dat"))
				{
					BinaryFormatter bf = new BinaryFormatter();
					using (FileStream file = File.Open(Application.persistentDataPath + "/Pens.dat", FileMode.Open))
					{
						m_PenList = (List<Pen>)bf.Deserialize(file);
					}
				}
				else
				{
					m_PenList = GetDefaultPenList();
				}
			}
			return m_PenList;
		}
		set
		{
			m_PenList = value;
		}
	}
	public List<Level> LevelList
	{
		get
		{
			if (m_LevelList.Count == 0)
			{
				if (File.Exists(Application.persistentDataPath + "/Levels.dat"))
				{
					BinaryFormatter bf = new BinaryFormatter();
					using (FileStream file = File.Open(Application.persistentDataPath + "/Levels.dat", FileMode.Open))
					{
						m_LevelList = (List<Level>)bf.Deserialize(file);
					}
				}
				else
				{
					m_LevelList = GetDefaultLevelList();
				}
			}
			return m_LevelList;
		}
		set
		{
			m_LevelList = value;
		}
	}

	/// <summary>
	/// Pens 1 and 2 are free and unlocked; pens 3 to 10 are locked, with prices rising from 5000 to
	/// 50000 and mass never falling.
	/// </summary>
	public List<Pen> GetDefaultPenList()
	{
		List<Pen> penList = new List<Pen>();
		penList.Add(new Pen(1, "Pen_1", 0, false, 1.5F, 1F)); 
		penList.Add(new Pen(2, "Pen_2", 0, false, 1.5F, 1F));
		penList.Add(new Pen(3, "Pen_3", 5000, true, 2.1F, 1.9F));
		penList.Add(new Pen(4, "Pen_4", 7000, true, 2.85F, 2.4F));
		penList.Add(new Pen(5, "Pen_5", 10000, true, 3.5F, 2.7F));
		penList.Add(new Pen(6, "Pen_6", 12000, true, 3.9F, 2.95F));
		penList.Add(new Pen(7, "Pen_7", 15000, true, 4F, 2.9F));
		penList.Add(new Pen(8, "Pen_8", 20000, true, 4.3F, 3.2F));
		penList.Add(new Pen(9, "Pen_9", 30000, true, 4.4F, 3.2F));
		penList.Add(new Pen(10, "Pen_10", 50000, true, 6.5F, 5F));
		return penList;
	}
	/// <summary>
	/// Levels 1 to 10 use pens 1 to 10; from level 11 the pen ids cycle through 6 to 10 in blocks
	/// of five, reusing the coin targets of levels 6 to 10 while mass and speed never fall. Level
	/// 11, for example, pairs pen 6 with mass 3, speed 2.5 and targets 2000, 500, 200, 100.
	/// WordCount rises by 2 from 10 to 18 at level 5, then stays there.
	/// </summary>
	public List<Level> GetDefaultLevelList()
	{
		List<Level> levelList = new List<Level>();
		levelList.Add(new Level(1, 1, 1.5F, 1.2F, 10, 500, 300, 200, 100));
		levelList.Add(new Level(2, 2, 1.65F, 1.3F, 12, 700, 300, 200, 100));
		levelList.Add(new Level(3, 3, 1.8F, 1.7F, 14, 1000, 300, 200, 100));
		levelList.Add(new Level(4, 4, 1.95F, 1.8F, 16, 1200, 300, 200, 100));
		levelList.Add(new Level(5, 5, 2.1F, 1.9F, 18, 1500, 500, 200, 100));
		levelList.Add(new Level(6, 6, 2.25F, 2F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(7, 7, 2.4F, 2.1F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(8, 8, 2.55F, 2.2F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(9, 9, 2.7F, 2.3F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(10, 10, 2.85F, 2.4F, 18, 5000, 2000, 1000, 500));
		levelList.Add(new Level(11, 6, 3F, 2.5F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(12, 7, 3.1F, 2.55F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(13, 8, 3.2F, 2.6F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(14, 9, 3.4F, 2.65F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(15, 10, 3.5F, 2.7F, 18, 5000, 2000, 1000, 500));
		levelList.Add(new Level(16, 6, 3.5F, 2.75F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(17, 7, 3.6F, 2.8F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(18, 8, 3.7F, 2.85F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(19, 9, 3.8F, 2.9F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(20, 10, 3.9F, 2.95F, 18, 5000, 2000, 1000, 500));
		levelList.Add(new Level(21, 6, 4F, 3F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(22, 7, 4.1F, 3.05F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(23, 8, 4.2F, 3.1F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(24, 9, 4.3F, 3.15F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(25, 10, 4.4F, 3.2F, 18, 5000, 2000, 1000, 500));
		levelList.Add(new Level(26, 6, 4.5F, 3.25F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(27, 7, 4.6F, 3.3F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(28, 8, 4.7F, 3.35F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(29, 9, 4.8F, 3.4F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(30, 10, 4.9F, 3.45F, 18, 5000, 2000, 1000, 500));
		levelList.Add(new Level(31, 6, 5F, 3.5F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(32, 7, 5.1F, 3.6F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(33, 8, 5.2F, 3.7F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(34, 9, 5.3F, 3.8F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(35, 10, 5.4F, 3.9F, 18, 5000, 2000, 1000, 500));
		levelList.Add(new Level(36, 6, 5.5F, 4F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(37, 7, 5.6F, 4.1F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(38, 8, 5.7F, 4.2F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(39, 9, 5.8F, 4.3F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(40, 10, 5.9F, 4.4F, 18, 5000, 2000, 1000, 500));
		levelList.Add(new Level(41, 6, 6F, 4.5F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(42, 7, 6.1F, 4.6F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(43, 8, 6.2F, 4.7F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(44, 9, 6.3F, 4.8F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(45, 10, 6.4F, 4.9F, 18, 5000, 2000, 1000, 500));
		levelList.Add(new Level(46, 6, 6.5F, 5F, 18, 2000, 500, 200, 100));
		levelList.Add(new Level(47, 7, 6.6F, 5.1F, 18, 2500, 500, 200, 100));
		levelList.Add(new Level(48, 8, 6.7F, 5.2F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(49, 9, 6.8F, 5.3F, 18, 3000, 1000, 500, 300));
		levelList.Add(new Level(50, 10, 6.9F, 5.4F, 18, 5000, 2000, 1000, 500));
		return levelList;
	}

	/// <summary>
	/// Searches the singleton's list, not this instance's, and returns null when no pen has that
	/// Id.
	/// </summary>
	public Pen GetPenById(int Id)
	{
		return getInstance().PenList.Find(
			delegate(Pen s) { return s.Id == Id; }
		);
	}
	public Level GetLevelById(int Id)
	{
		return getInstance().LevelList.Find(
			delegate(Level s) { return s.Id == Id; }
		);
	}
	/// <summary>
	/// Returns a new unlocked, zero-price pen named after the level's pen but carrying the level's
	/// mass and speed and its LevelId, so the stored pen is untouched; level 11 gives pen 6's name
	/// with mass 3 and speed 2.5. The level and its pen must both exist, or a null result is
	/// dereferenced and throws.
	/// </summary>
	public Pen GetCustomizedPenByLevel(int LevelId)
	{
		Level level = GetLevelById(LevelId);
		Pen pen = getInstance().PenList.Find(
			delegate(Pen s) { return s.Id == level.PenId; }
		);		
		Pen customizedPen = new Pen(level.PenId, pen.Name, 0, false, level.Mass, level.Speed) { Speed = level.Speed, Mass=level.Mass, LevelId = LevelId };
		return customizedPen;
	}

	/// <summary>
	/// Writes the backing field as it stands in memory, replacing any earlier Levels.dat; any
	/// exception becomes a false result.
	/// </summary>
	public bool SaveLevels()
	{
		try
		{
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Create(Application.persistentDataPath + "/Levels.dat");
			bf.Serialize(file, m_LevelList);
			file.Close();
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
	public bool SavePens()
	{
		try
		{
			BinaryFormatter bf = new BinaryFormatter();
			FileStream file = File.Create(Application.persistentDataPath + "/Pens.dat");
			bf.Serialize(file, m_PenList);
			file.Close();
			return true;
		}
		catch (Exception)
		{
			return false;

		}
	}

	/// <summary>
	/// PlayerPrefs.GetInt returns 0 for a missing key, so a first run stores and returns 1; later
	/// reads use the cached field, and the setter updates both.
	/// </summary>
	public int HighestLevel
	{
		get
		{
			if (m_UserLevel == 0)
			{
				if (PlayerPrefs.GetInt("HighestLevel") == 0)
				{
					PlayerPrefs.SetInt("HighestLevel", 1);
					m_UserLevel = 1;
					return m_UserLevel;
				}
				else
				{
					m_UserLevel = PlayerPrefs.GetInt("HighestLevel");
					return m_UserLevel;
				}
			}
			else
			{

				return m_UserLevel;
			}
		}
		set
		{
			m_UserLevel = value;
			PlayerPrefs.SetInt("HighestLevel", value);
		}
	}
	/// <summary>
	/// Empty means not yet read from PlayerPrefs; the first read of a missing key seeds it with
	/// "0".
	/// </summary>
	private string purchasedPens = string.Empty;
	public string PurchagedPens
	{
		get
		{
			if (purchasedPens == string.Empty)
			{
				if (PlayerPrefs.GetString("Purchased_Pen") == string.Empty)
				{
					PlayerPrefs.SetString("Purchased_Pen", "0");
					purchasedPens = "0";
					return purchasedPens;
				}
				else
				{
					purchasedPens = PlayerPrefs.GetString("Purchased_Pen");
					return purchasedPens;
				}
			}
			else
			{
				return purchasedPens;
			}

		}
		set
		{
			// Appends rather than replaces, building on PlayerPrefs instead of the cache: with "0"
			// stored, assigning "3" stores and caches "0,3".
			purchasedPens = PlayerPrefs.GetString("Purchased_Pen") + "," + value;
			PlayerPrefs.SetString("Purchased_Pen", purchasedPens);
		}
	}
	/// <summary>
	/// Uncached, so every get and set goes to PlayerPrefs; a missing key reads as 0.
	/// </summary>
	public float CurrentCoin
	{
		get
		{
			return PlayerPrefs.GetFloat("Current_coin");

		}
		set
		{
			PlayerPrefs.SetFloat("Current_coin", value);

		}
	}
}
