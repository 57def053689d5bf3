/*
 * Shows the frame rate on a text label while the time scale is close to 1, and "Pause" otherwise.
 */
using System.Collections;
using System.Globalization;
using TMPro;
using UnityEngine;

public class Fps : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI _fpsMeterText;
    private float _count;

    private IEnumerator Start()
    {
        GUI.depth = 2;
        while (true)
        {
            if (System.Math.Abs(Time.timeScale - 1) < 0.1f)
            {
                yield return new WaitForSeconds(0.1f);
                // Reads a single frame's delta time after a 0.1 second wait, not an average: a
                // 0.02 second frame shows 50.
                _count = (1 / Time.deltaTime);
                _fpsMeterText.text = Mathf.Round(_count).ToString(CultureInfo.InvariantCulture);
            }
            else
            {
                _fpsMeterText.text = "Pause";
            }

            yield return new WaitForSeconds(0.5f);
        }
    }

   
}
