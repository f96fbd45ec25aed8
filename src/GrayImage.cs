using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A heart icon coloured for its filled part and grey for the rest; fill runs from 0 to 1.
/// </summary>
public class GrayImage : MonoBehaviour {
    public Image fillImage;

    private float fillAmount = 1;

    public float fill {
        get { return fillAmount; }
        set {
            fillAmount = Mathf.Clamp01(value);
            if (fillImage) {
                fillImage.fillAmount = fillAmount;
            }
        }
    }
}
