/*
 * Makes a UI Text pulse by stepping its material's alpha down and then back up on each physics
 * step, and restores full opacity when the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;

public class Blink : MonoBehaviour
{
    /// <summary>
    /// True while fading out; it flips once alpha leaves the 0 to 1 range.
    /// </summary>
    private bool isDisappear = true;

    private void FixedUpdate()
    {
        if (isDisappear == true)
        {
            Color color = transform.gameObject.GetComponent<Text>().material.color;
            // At 0.015 per step, a full fade from 1 to below 0 takes about 67 fixed steps.
            color.a -= 0.015f;
            transform.gameObject.GetComponent<Text>().material.color = color;

            if (color.a < 0f)
            {
                isDisappear = false;
            }
        }
        else
        {
            Color color = transform.gameObject.GetComponent<Text>().material.color;
            color.a += 0.015f;
            transform.gameObject.GetComponent<Text>().material.color = color;

            if (color.a > 1f)
            {
                isDisappear = true;
            }
        }
    }

    private void OnDestroy()
    {
        Color color = transform.gameObject.GetComponent<Text>().material.color;
        // Reset to opaque so the material is not left at whatever alpha the cycle reached.
        color.a = 1f;
        transform.gameObject.GetComponent<Text>().material.color = color;
    }
}
