/*
 * Mouse wheel input steps the global time scale by 0.1 between about 0.1 and 1, keeps the physics
 * step in proportion, and shows the value on this object's text. Quitting restores both to normal
 * speed.
 */
using UnityEngine;
using TMPro;

public class AdjustTimeScale : MonoBehaviour
{
    private TextMeshProUGUI textMesh;
    void Start()
    {
        textMesh = GetComponent<TextMeshProUGUI>();
    }
    void Update()
    {
        if (Input.GetAxis("Mouse ScrollWheel") > 0f) // forward
        {
            if (Time.timeScale < 1)
            {
                Time.timeScale += 0.1f;
            }

            // The physics step follows the scale, so simulation per game-second is unchanged; at a
            // scale of 0.5 this gives 0.01.
            Time.fixedDeltaTime = 0.02F * Time.timeScale;

            if (textMesh != null)
                textMesh.text = "Time Scale : " + System.Math.Round(Time.timeScale, 2);
        }
        
        else if (Input.GetAxis("Mouse ScrollWheel") < 0f) // backwards
        {
            // Lowering stops once below 0.2, which leaves about 0.1 as the floor.
            if (Time.timeScale >= 0.2f)
            {
                Time.timeScale -= 0.1f;
            }

            Time.fixedDeltaTime = 0.02F * Time.timeScale;

            if (textMesh != null)
                textMesh.text = "Time Scale : " + System.Math.Round(Time.timeScale, 2);
        }
    }

    private void OnApplicationQuit()
    {
        Time.timeScale = 1f;
        Time.fixedDeltaTime = 0.02f;
    }
}
