/*
 * Static helpers for progression numbers and random picks. They give the experience needed for
 * each level and a music reward for each level. Four typed copies of one routine draw up to num
 * distinct entries from a list without changing that list. GameUITopTab divides the current Exp by
 * EXPToLevelUp to size its experience bar.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GMath
{
	/// <summary>
	/// Grows as (level × 16)^1.75, truncated: level 1 needs 16^1.75 = 128, and level 2 needs
	/// 32^1.75 ≈ 430.
	/// </summary>
	public static int EXPToLevelUp(int curLevel)
	{
		return (int)Mathf.Pow((curLevel * 16f), 1.75f);
	}

	/// <summary>
	/// Computes 32 × 1.06^nextLevel, truncated and capped at 2000: level 0 gives 32, level 10 gives
	/// 57, and the cap is reached near level 71.
	/// </summary>
	public static int MusicByLevelUp(int nextLevel)
	{
		return Mathf.Min(2000, (int)(32 * Mathf.Pow(1.06f, nextLevel)));
	}

	public static List<object> RandomSelectedFromList(List<object> oriList, int num)
	{
		List<object> result = new List<object>();
		if(oriList == null || oriList.Count == 0 || num <= 0)
		{
			return result;
		}

		// Asking for as many items as the list holds, or more, returns the whole list in its
		// original order rather than a shuffled pick.
		if(oriList.Count <= num)
		{
			result.AddRange(oriList);
			return result;
		}

		// Picks come from a copy, so the caller's list is untouched. Each removal shrinks the
		// range, so no entry is drawn twice. Random.Range with int bounds excludes the upper
		// bound.
		List<object> tempList = new List<object>(oriList);
		
		for(int i = 0; i < num; i ++)
		{
			object obj = tempList[UnityEngine.Random.Range(0, tempList.Count)];
			tempList.Remove(obj);
			result.Add(obj);
		}

		return result;
	}

	public static List<int> RandomSelectedIntFromList(List<int> oriList, int num)
	{
		List<int> result = new List<int>();
		if(oriList == null || oriList.Count == 0 || num <= 0)
		{
			return result;
		}
		
		if(oriList.Count <= num)
		{
			result.AddRange(oriList);
			return result;
		}
		
		List<int> tempList = new List<int>(oriList);
		
		for(int i = 0; i < num; i ++)
		{
			int obj = tempList[UnityEngine.Random.Range(0, tempList.Count)];
			// Remove deletes the first equal value rather than the drawn index; with duplicate
			// ints this leaves the same set of remaining values.
			tempList.Remove(obj);
			result.Add(obj);
		}
		
		return result;
	}

	public static List<FBUser> RandomSelectedFBUserFromList(List<FBUser> oriList, int num)
	{
		List<FBUser> result = new List<FBUser>();
		if(oriList == null || oriList.Count == 0 || num <= 0)
		{
			return result;
		}
		
		if(oriList.Count <= num)
		{
			result.AddRange(oriList);
			return result;
		}
		
		List<FBUser> tempList = new List<FBUser>(oriList);
		
		for(int i = 0; i < num; i ++)
		{
			FBUser obj = tempList[UnityEngine.Random.Range(0, tempList.Count)];
			tempList.Remove(obj);
			result.Add(obj);
		}
		
		return result;
	}

	public static List<OLUser> RandomSelectedOLUserFromList(List<OLUser> oriList, int num)
	{
		List<OLUser> result = new List<OLUser>();
		if(oriList == null || oriList.Count == 0 || num <= 0)
		{
			return result;
		}
		
		if(oriList.Count <= num)
		{
			result.AddRange(oriList);
			return result;
		}
		
		List<OLUser> tempList = new List<OLUser>(oriList);
		
		for(int i = 0; i < num; i ++)
		{
			OLUser obj = tempList[UnityEngine.Random.Range(0, tempList.Count)];
			tempList.Remove(obj);
			result.Add(obj);
		}
		
		return result;
	}

	/// <summary>
	/// Always reports a touch platform, unlike the platform checks in the camera scripts.
	/// </summary>
	public static bool IsTouchPlatform()
	{
		return true;
	}
}
