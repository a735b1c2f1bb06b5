/*
 * Holds the player's world and level progress and persists it under one fixed key through
 * UserPersistence. Game is a lazily created singleton whose constructor loads saved data and, when
 * none exists, builds a fresh profile with SetToDefault and reports an install to EN_Metrics.
 * SetToDefault and UnlockAll both build 7 worlds of 15 levels each, differ in which worlds and
 * levels start unlocked, and then save at once.
 */
using UnityEngine;
using System.Collections.Generic;
using GalriRo.Core;
/// <summary>
/// Enigmo save data
/// </summary>


[System.Serializable]
public class WorldObject
{
	public bool unlocked;
	public int totalStars;
	public int completedStars;
	public int id;
	public string levelName;
	public List<LevelObject> levels;
}

public class LevelObject
{	
	public bool unlocked;
	public int completedStars;
	public int id;
	public int world_id;
}


public class EnigmoSaveData : PersistentData
{
	private List<WorldObject> m_worlds;
	public List<WorldObject> Worlds
	{
		get { return m_worlds;}
		set {m_worlds = value;}
	}
	
	public EnigmoSaveData()
	{
		
	}

	public void Init()
	{
		
	}
}

public class Game
{
	static Game m_Instance;
	
	EnigmoSaveData m_SaveData;
	
	private Game()
	{
		// A null result means no save exists yet, which leads to the default profile below.
		m_SaveData = UserPersistence.Instance.LoadData<EnigmoSaveData>(Key);
		Debug.Log("Loading Save Data");
		EN_Metrics.Init();
		if(m_SaveData == null)
		{
			SetToDefault();
			// call Installed only when we create new profile
			EN_Metrics.Installed();
		}
	}

	public static Game Instance
	{
		get
		{
			// The first access runs the constructor, which loads or creates the save data.
			if( m_Instance == null)
			{
				m_Instance = new Game();
			}
			
			return m_Instance;
		}
	}
	
	
	public List<WorldObject> Worlds
	{
		get
		{
			return m_SaveData.Worlds;
		}
		set
		{
			m_SaveData.Worlds = value;
		}
	}
	
	public void SaveGame()
	{
		if(m_SaveData != null)
		{
			UserPersistence.Instance.SaveData(Key, m_SaveData);
		}
	}
	
	public void LoadGame()
	{
		// Reloads only when data is already present, and the result replaces the current data even
		// if it is null.
		if(m_SaveData != null)
		{
			m_SaveData = UserPersistence.Instance.LoadData<EnigmoSaveData>(Key);
		}
	}
	
	public void Init()
	{
		
	}
	
	private DataKey Key
	{
		// A new key is built on each access, and saving and loading both use the same values.
		get{ return new DataKey("Enigmo", "SaveData", false);}
	}
	
	public void SetToDefault()
	{
		Debug.Log("Creating Base");
		m_SaveData = new EnigmoSaveData();
		m_SaveData.Init();
		List<WorldObject> tempWorldList  = new List<WorldObject>();
		for(int i = 0; i < 7; i++)
		{
			WorldObject tmpWorld = new WorldObject();
			tmpWorld.id = i;
			List<LevelObject> tmpLevelList = new List<LevelObject>();
			for(int j = 0; j < 15; j++)
			{
				LevelObject level = new LevelObject();
				level.completedStars = 0;
				level.id = j;
				level.world_id = i;
				level.unlocked = false;
				tmpLevelList.Add(level);
			}
			tmpWorld.levels = tmpLevelList;
			// Each level is worth 3 stars, so 15 levels give 45 total stars per world.
			tmpWorld.totalStars = tmpWorld.levels.Count * 3;
			tempWorldList.Add(tmpWorld);
		}

		// Only the first world and its first level start unlocked.
		tempWorldList[0].unlocked = true;
		tempWorldList[0].levels[0].unlocked = true;

		this.Worlds = tempWorldList;
		// Saves right away, so the next constructor call finds this profile instead of null.
		SaveGame();
	}

	public void UnlockAll()
	{
		Debug.Log("Unlocking All");
		m_SaveData = new EnigmoSaveData();
		m_SaveData.Init();
		List<WorldObject> tempWorldList  = new List<WorldObject>();
		for(int i = 0; i < 7; i++)
		{
			WorldObject tmpWorld = new WorldObject();
			tmpWorld.id = i;
			tmpWorld.unlocked = true;
			List<LevelObject> tmpLevelList = new List<LevelObject>();
			for(int j = 0; j < 15; j++)
			{
				LevelObject level = new LevelObject();
				level.completedStars = 0;
				level.id = j;
				level.world_id = i;
				level.unlocked = true;
				tmpLevelList.Add(level);
			}
			tmpWorld.levels = tmpLevelList;
			tmpWorld.totalStars = tmpWorld.levels.Count * 3;
			tempWorldList.Add(tmpWorld);
		}

		for(int i = 0; i < tempWorldList.Count; i++)
		{
			foreach(LevelObject j in tempWorldList[i].levels)
			{
				j.unlocked = true;
			}
		}
	

		this.Worlds = tempWorldList;
		SaveGame();
	}


}
