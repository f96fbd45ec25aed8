using UnityEngine;

/// <summary>
/// A helper ship at the hero's side, kept in HeroController.WingmanList.
/// </summary>
public class Wingman : MonoBehaviour {
}
