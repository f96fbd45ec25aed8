/*
 * Holds one death-screen caption and sprite; the Text setter turns each literal backslash-n pair
 * into a real line break.
 */
using UnityEngine;

public class DeathSceneDetails
{
	string _text;


	public DeathSceneDetails ()
	{
	}

	public string Text {
		get {
			return _text;
		}
		set {
			this._text = value.Replace("\\n", System.Environment.NewLine);
		}
	}

	public Sprite Image {
		get;
		set ;
	}

	public override string ToString ()
	{
		return string.Format ("[DeathSceneDetails: Text={0}, Image={1}]", Text, Image);
	}

}
