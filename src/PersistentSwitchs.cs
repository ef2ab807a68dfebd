/*
 * Keeps two integer tables: switch values indexed by E_PSwitchs and achievement progress indexed
 * by Achievements. Switches round-trip through a comma-joined string kept in PlayerPrefs per save
 * slot, and achievements through an "x"-joined string. The comparison queries treat PS_NULL as
 * never met, and the guarded setters ignore it. SetAchievement consults AchievementEarned before
 * storing progress, then mirrors each stored value to Steam user stats when Steam is initialized.
 */
using System;
using UnityEngine;
using Steamworks;

[Serializable]
public class PersistentSwitchs
{
	/// <summary>
	/// Each slot is addressed by casting an E_PSwitchs value to int; values are counters, not just
	/// flags, since IsActive only asks for at least 1.
	/// </summary>
	protected int[] Switches = new int[468];
    protected int[] achievements = new int[26];
    /// <summary>
    /// Target value per achievement, read position by position alongside achievements in
    /// getPercentage.
    /// </summary>
    protected int[] achievementMaxValues = new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 128, 20, 1, 25, 1, 1, 8, 11, 1, 1, 1, 1, 1 };
    
    public PersistentSwitchs()
	{
        for (int i = 0; i < Switches.Length; i++)
            Switches[i] = 0;
    }

	/// <summary>
	/// Any operation outside the four handled cases falls through and reports true.
	/// </summary>
	public static bool MathOperation(float firstValue, SwitchValue operation, float secondValue)
	{
		switch(operation)
		{
			case SwitchValue.Equal:
				return firstValue == secondValue;
			case SwitchValue.GreaterOrEqual:
				return firstValue >= secondValue;
			case SwitchValue.LesserOrEqual:
				return firstValue <= secondValue;
			case SwitchValue.Different:
				return firstValue != secondValue;
		}
		return true;
	}

	/// <summary>
	/// Values are joined by commas, e.g. 1, 12, -1 gives "1,12,-1", so any value round-trips.
	/// </summary>
	public void StoreData(int numSlot)
	{
        // Slot 2 writes under the key "switchs2", replacing that slot's previous string.
        string data = GetSaveData();
        PlayerPrefs.SetString(string.Format("switchs{0}", numSlot), data);
	}

    /// <summary>
    /// The string StoreData writes, without writing PlayerPrefs.
    /// </summary>
    public string GetSaveData()
    {
        string retVal = string.Empty;
        for (int i = 0; i < Switches.Length; i++)
            retVal += (i == 0 ? string.Empty : ",") + Switches[i];
        return retVal;
    }

    /// <summary>
    /// Switches past the end of the string load as 0, so a shorter save leaves newer switches off.
    /// A save with no comma is read as the older form, one digit per switch.
    /// </summary>
    public void LoadData(string dataLoaded)
	{
        string data = dataLoaded;
        // A comma anywhere selects the comma format: "10,0,3" loads 10, 0, 3, while the comma-free
        // "103" loads 1, 0, 3; a non-numeric piece makes int.Parse throw.
        string[] values = data.Contains(",") ? data.Split(',') : null;
        for (int i = 0; i < Switches.Length; i++)
        {
            int value = 0;
            if (i < (values != null ? values.Length : data.Length))
            {
                string digit = values != null ? values[i] : data.Substring(i, 1);
                value = int.Parse(digit);
            }
            // Every slot is rewritten, so no value from an earlier load survives.
            Switches[i] = value;
        }
    }
	
	public void ResetAchievements()
	{
		for(int i = 0; i < achievements.Length; i++)
		{
			achievements[i] = 0;
		}
	}
	
	public bool IsActive(E_PSwitchs mySwitch)
	{
		// Active means a value of at least 1, so counters above 1 also count as active.
		return GreaterThan(mySwitch, 1);
	}
	
	public int Count(E_PSwitchs[] mySwitchs)
	{
		int retVal = 0;
		foreach(E_PSwitchs oneSwitch in mySwitchs) {
			if(IsActive(oneSwitch)) retVal++;
		}
		return retVal;
	}
	
	public bool GreaterThan(E_PSwitchs mySwitch, int valueNeeded) 
	{
		// An at-least test (value >= valueNeeded); PS_NULL reports false.
		return mySwitch == E_PSwitchs.PS_NULL ? false : Switches[(int)mySwitch] >= valueNeeded;
	}
	
	public bool EqualValue(E_PSwitchs mySwitch, int valueNeeded)
	{
		return mySwitch == E_PSwitchs.PS_NULL ? false : Switches[(int)mySwitch] == valueNeeded;
	}
	
	public bool LesserThan(E_PSwitchs mySwitch, int valueNeeded) 
	{
		// An at-most test (value <= valueNeeded); PS_NULL reports false.
		return mySwitch == E_PSwitchs.PS_NULL ? false : Switches[(int)mySwitch] <= valueNeeded;
	}
	
	public void Active(E_PSwitchs mySwitch) 
	{
		Active(mySwitch, true);
	}
	
	public void SetValue(E_PSwitchs mySwitch, int newValue) 
	{
		if(mySwitch != E_PSwitchs.PS_NULL)
			Switches[(int)mySwitch] = newValue;
	}
	
	public void IncreaseBy(E_PSwitchs mySwitch, int extraValue) 
	{
		Switches[(int)mySwitch] += extraValue;
	}
	
	public void IncreaseUpTo(E_PSwitchs mySwitch, int newValue) 
	{
		// Only raises: with 3 stored, IncreaseUpTo(s, 1) leaves 3 in place.
		if(mySwitch != E_PSwitchs.PS_NULL && newValue > Switches[(int)mySwitch])
    		SetValue(mySwitch, newValue);
	}
	
	public void DebugValue(E_PSwitchs mySwitch) 
	{
		Debug.Log(mySwitch + " = " + Switches[(int)mySwitch]);
	}
	
	public int GetValue(E_PSwitchs mySwitch) 
	{
		return Switches[(int)mySwitch];
	}
	
	public void DecreaseUpTo(E_PSwitchs mySwitch, int newValue) 
	{
		// Only lowers: with 0 stored, DecreaseUpTo(s, 2) leaves 0.
		if(mySwitch != E_PSwitchs.PS_NULL && newValue < Switches[(int)mySwitch])
    		SetValue(mySwitch, newValue);
	}
	
	/// <summary>
	/// Activating raises the value to 1 but keeps any higher count; deactivating drops it to 0.
	/// </summary>
	public void Active(E_PSwitchs mySwitch,bool active) 
	{
		if(active)
			IncreaseUpTo(mySwitch, 1);
		else
			DecreaseUpTo(mySwitch, 0);
	}
	
	public void SetAchievement(Achievements logro, SwitchTriggerType triggerType, int newValue, int maxValue) 
	{
		//to avoid problems with code changes
		if(!AchievementsHaveInt()) newValue = (newValue == maxValue) ? 1 : -1;
		
		TextManager.AchievementUnlockedDebug(logro, newValue, maxValue);
		
		if(logro != Achievements.NONE)
		{
			// Non-forced updates stop once AchievementEarned reports newValue reached, which with
			// Steam means the unlock flag is already set; ForceValue always enters.
			if (triggerType == SwitchTriggerType.ForceValue || !AchievementEarned(logro, SwitchValue.GreaterOrEqual, newValue, maxValue))
			{	
				// -1 marks no change, so a real value of -1 is never stored; IncreaseUpTo writes
				// only when the stored value is lower, DecreaseUpTo only when it is higher.
				int newSafeValue = -1; //Invalide value
				switch(triggerType)
				{
				    case SwitchTriggerType.IncreaseUpTo: if(achievements[(int)logro] < newValue) newSafeValue = newValue; break;
				    case SwitchTriggerType.ForceValue: newSafeValue = newValue; break;
				    case SwitchTriggerType.DecreaseUpTo: if(achievements[(int)logro] > newValue) newSafeValue = newValue; break;
				}
				
				if(newSafeValue != -1){
				    achievements[(int)logro] = newSafeValue;
				    // Steam receives newValue, the same value just stored locally.
				    SetSteamAchievement(logro, triggerType, newValue, maxValue);
				}
			}
		}
	}

	/// <summary>
	/// Multi-step achievements (maxValue above 1) also push a stat named after the achievement plus
	/// "STAT"; reaching exactly maxValue sets the unlock, e.g. 20 of 20. A failed StoreStats hands
	/// the save to PersistentData.StoreSteamStats.
	/// </summary>
	private void SetSteamAchievement(Achievements logro, SwitchTriggerType triggerType, int newValue, int maxValue)
	{
		PersistentData pData = PersistentData.FindPersistenData();
        if (pData.SteamInitialized())
        {
            if(maxValue>1)
            {
                SteamUserStats.SetStat(logro.ToString() + "STAT", newValue);
            }
            
            if (newValue == maxValue)
                SteamUserStats.SetAchievement(logro.ToString());
            
            if (!SteamUserStats.StoreStats()) pData.StoreSteamStats();
        }
	}
	
	private bool AchievementsHaveInt()
	{
		return true;
	}
		
	/// <summary>
	/// With Steam initialized, the GreaterOrEqual ("earned?") query returns only the unlock flag;
	/// every other query compares local progress.
	/// </summary>
	public bool AchievementEarned(Achievements logro, SwitchValue state, int valueNeeded, int maxValue)
    {
        if(PersistentData.FindPersistenData().SteamInitialized() && state == SwitchValue.GreaterOrEqual)
        {
			bool achEarned = false;
			SteamUserStats.GetAchievement(logro.ToString(),out achEarned);
			return achEarned;
		}
		
		//to avoid problems with code changes
		if(!AchievementsHaveInt()) valueNeeded = (valueNeeded == maxValue) ? 1 : 0;
		
		switch(state)
		{
			case SwitchValue.GreaterOrEqual:
				return achievements[(int)logro] >= valueNeeded;
			case SwitchValue.LesserOrEqual:
				return achievements[(int)logro] <= valueNeeded;
			case SwitchValue.Equal:
				return achievements[(int)logro] == valueNeeded;
			case SwitchValue.Different:
				return achievements[(int)logro] != valueNeeded;
		}
		return false;
	}
	
	public string AchievementsForSave()
	{
        string retVal = string.Empty;
        
		for(int i = 0; i < achievements.Length; i++)
		{
            // Progress 1, 0, 5 becomes "1x0x5".
            retVal = (i > 0 ? retVal + "x" : string.Empty) + achievements[i];
        }
        
        return retVal;
    }
    
	/// <summary>
	/// Null or empty input leaves the table untouched; tokens past the table's end are dropped, and
	/// a shorter string leaves later entries at their current values.
	/// </summary>
	public void SetAchievements(string achievementsSaved)
	{
		if(!string.IsNullOrEmpty(achievementsSaved))
		{
			String[] saved = achievementsSaved.Split('x');
			for(int i = 0; i < saved.Length; i++)
			{
				if(achievements.Length > i) achievements[i] = int.Parse(saved[i]);
			}
		}
	}
	
	public float getPercentage()
	{
		float retVal = 0;
		for(int i = 0; i < achievementMaxValues.Length; i++)
		{
			// Each entry is worth 100/25 = 4 points scaled by its fraction of the target, e.g. 10
			// of 20 adds 2; progress past the target is not clamped.
			retVal += ((float)achievements[i]/(float)achievementMaxValues[i]) * (100f/achievementMaxValues.Length);
		}
        // Totals of at most 1 report 0; others round to one decimal, e.g. 6.27 becomes 6.3.
        return (retVal <= 1) ? 0 : (float)Math.Round(retVal,1);
    }
}
