using UnityEngine;

public class HeroActiveItem : MonoBehaviour {
    private float lastTapEndTime;

    private void Update() {
        HandleDoubleTap();
    }

    private void HandleDoubleTap() {
        var doubleTap = false;
        if (Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Ended) {
            // Two touch ends within 0.3 s count as a double tap. The time is stored on every end,
            // so a third quick tap also counts.
            if (Time.time < lastTapEndTime + 0.3f) {
                doubleTap = true;
            }
            lastTapEndTime = Time.time;
        }

        // The item fires only in the Playing phase; taps in other phases still update the timer.
        if (doubleTap && GameController.Instance.CurrentGamePhase == GamePhase.Playing) {
            HeroController.Instance.TriggerActiveItem();
        }
    }
}
