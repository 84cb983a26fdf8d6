/*
 * Holds the game's shared state in two layers. Static fields keep the mode and car-change state
 * for the running session only. PlayerPrefs keys keep what lasts across launches: completed level
 * count, selected level and vehicle, per-vehicle unlock flags and the coin balance. Every member
 * is static, so callers use the class directly. Coin changes go through SavePoints, which writes
 * the new balance and then raises OnCoinChange.
 */
using UnityEngine;
using System;

public class SaveController : MonoBehaviour
{
    public const int FREE_MODE = 1;
    public const int LEVEL_MODE = 2;

    public static int game_type = 0;

    /// <summary>
    /// Starts at 0, equal to NORMAL_STATE, which is never assigned, so the normal state is the
    /// default.
    /// </summary>
    public static int change_car_state;
    //car state
    public static int NORMAL_STATE;

    public static int CHANGE_CAR =1;

    public static int CarHp = 100;
    public static int car_hp = 0;

    /// <summary>
    /// May be null when nothing listens; SavePoints checks for that before invoking.
    /// </summary>
    public static Action OnCoinChange;

    public static void SetChangeCarState()
    {
        change_car_state = CHANGE_CAR;
    }

    public static void SetChangeCarNormalState()
    {
        change_car_state = NORMAL_STATE;
    }

    public static bool IsChangeCarNormalState()
    {
        return change_car_state ==  NORMAL_STATE;
    }

    public static bool IsChangeCarState()
    {
        return change_car_state == CHANGE_CAR;
    }

    public static void SetFreeMode()
    {
        game_type = FREE_MODE;
        car_hp = 100;
       
    }

    public static void SetLevelMode()
    {
        game_type = LEVEL_MODE;
       
    }

    public static bool IsFreeMode()
    {
        return game_type == FREE_MODE;
    }

    public static bool IsLevelMode()
    {
        return game_type == LEVEL_MODE;
    }

	public static void SaveLevel()
	{
		// Increments the stored count, so with nothing saved it goes from 0 to 1.
		int i_levelNum = GetLevels ();
		i_levelNum ++;

		PlayerPrefs.SetInt ("levels", i_levelNum);
	}

    public static void SaveLevel(int i)
    {
        PlayerPrefs.SetInt("levels", i);
    }

	public static int GetLevels()
	{
		return PlayerPrefs.GetInt ("levels", 0);
	}

	public static void SaveSelectedLevel(int i)
	{
		PlayerPrefs.SetInt ("selected_level", i);
	}

	public static int GetSelectedLevel()
	{
		return PlayerPrefs.GetInt ("selected_level", 0);
	}

	public static void LockVehicle(int i)
	{
		PlayerPrefs.SetInt ("vehicle_" + i, 0);
	}

	public static void UnlockVehicle(int i)
	{
		PlayerPrefs.SetInt ("vehicle_" + i, 1);
	}

	/// <summary>
	/// Returns 1 when unlocked and 0 when locked or never saved.
	/// </summary>
	public static int IsVehicleUnlocked(int i)
	{
		return PlayerPrefs.GetInt ("vehicle_" + i, 0);
	}

	/// <summary>
	/// Adds the argument to the stored balance, so a negative value lowers it. The event fires
	/// after the write, so listeners read the new total.
	/// </summary>
	public static void SavePoints(int points)
	{
		PlayerPrefs.SetInt ("points", GetPoints () + points);

        if(OnCoinChange != null)
        {
            OnCoinChange();
        }
    }

	public static int GetPoints()
	{
		return PlayerPrefs.GetInt ("points", 0);
	}

	public static void SetSelectedVehicle(int i)
	{
		PlayerPrefs.SetInt ("selected_vehicle", i);
	}

	public static int GetSelectedVehicle()
	{
		return PlayerPrefs.GetInt ("selected_vehicle", 0);
	}
}
