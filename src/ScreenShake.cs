using UnityEngine;

/// <summary>
/// Shakes the main camera around its origin for a while; Refresh runs each LateUpdate and Stop puts
/// the camera back.
/// </summary>
public class ScreenShake
{
    private Vector3 cameraOrigin;
    private float intensity;
    private float endTime;

    public ScreenShake(Vector3 cameraOrigin)
    {
        this.cameraOrigin = cameraOrigin;
    }

    public void StartShake(float intensity, float duration)
    {
        this.intensity = Mathf.Max(this.intensity, intensity);
        endTime = Mathf.Max(endTime, Time.time + duration);
    }

    public void Refresh()
    {
        if (intensity <= 0)
        {
            return;
        }
        if (Time.time >= endTime)
        {
            Stop();
            return;
        }
        Vector2 offset = Random.insideUnitCircle * intensity;
        Camera.main.transform.position = cameraOrigin + new Vector3(offset.x, offset.y, 0);
    }

    public void Stop()
    {
        intensity = 0;
        endTime = 0;
        Camera.main.transform.position = cameraOrigin;
    }
}
