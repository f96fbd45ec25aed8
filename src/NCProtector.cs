/*
 * On start, quits the application once the local clock is past the configured year, month and day.
 */
using System;
using UnityEngine;

public class NCProtector : MonoBehaviour
{
	public int year;
	public int month;
	public int day;

	void Start ()
	{
		DateTime timeNow = DateTime.Now;
		DateTime unlockTime = new DateTime(year, month, day);
		if(timeNow > unlockTime){
			Application.Quit();
		}
	}
	
}
