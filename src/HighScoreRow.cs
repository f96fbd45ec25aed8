/*
 * References for one high-score row: rank, alias and points labels plus a highlight object.
 */
using UnityEngine;
using UnityEngine.UI;

public class HighScoreRow : MonoBehaviour
{
	public Text rankTxt;
	public Text aliasTxt;
	public Text pointsTxt;
	public GameObject highlight;
}
