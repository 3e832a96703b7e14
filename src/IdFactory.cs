/*
 * Hands out persistent, increasing integer ids kept in PlayerPrefs, and random eight-character
 * codes drawn from uppercase letters and digits.
 */
using UnityEngine;
using System.Linq;

public class IdFactory : MonoBehaviour
{
	static string _lastRandomString;
	static readonly System.Random _random = new System.Random();
	const string PP_ID_KEY = "Id_Key";
	/// <summary>
	/// The first read with no stored key returns 1. Each later read stores and returns the previous
	/// value plus one, so reads give 1, 2, 3 even across runs.
	/// </summary>
	public static int NextId
	{
		get
		{
			int  id = 1;
			if (PlayerPrefs.HasKey(PP_ID_KEY))
			{
				id = PlayerPrefs.GetInt(PP_ID_KEY);
				id++;
			}
			PlayerPrefs.SetInt(PP_ID_KEY, id);
			return id;
		}
	}
	
	public static string RandomString
	{
		get
		{
			string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789";
			var result = new string(Enumerable.Repeat(chars, 8).Select(s => s[_random.Next(s.Length)]).ToArray());
			// A code equal to the one just returned is discarded and generated again.
			if (_lastRandomString == result)
			{
				return RandomString;
			}
			_lastRandomString = result;
			return result;
		}
	}
}
