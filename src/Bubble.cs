/*
 * Grows a bubble by 1% on each physics step and stops the game through the shared Manager once its
 * x scale reaches 1.
 */
using UnityEngine;

public class Bubble : MonoBehaviour
{
    private Manager manager;

    private void Start()
    {
        manager = Camera.main.GetComponent<Manager>();
    }

    private void FixedUpdate()
    {
        transform.localScale *= 1.01f;
        if (transform.localScale.x >= 1f)
        {
            manager.IsRunning = false;
        }
    }
}
