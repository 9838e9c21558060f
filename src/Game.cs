/*
 * Runs a play session. Start resets the score and sets the running flag on the Manager found on
 * the main camera. Update pops bubbles under taps or clicks and counts them. FixedUpdate spawns
 * bubbles at an interval that shrinks as the score grows. After a bubble clears the running flag,
 * each physics step records a new best score and asks the Manager for the main view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Game : MonoBehaviour
{
    public GameObject bubble, curText;

    private Manager manager;
    /// <summary>
    /// Physics steps since the last spawn; reset to 0 on each spawn.
    /// </summary>
    private int count;
    private System.Random rand = new System.Random();

    private void Start()
    {
        manager = Camera.main.GetComponent<Manager>();

        manager.CurScore = 0;
        manager.IsRunning = true;
        curText.GetComponent<Text>().text = manager.CurScore.ToString();
    }

    private void Update()
    {
        if (manager.IsRunning)
        {
            // Touch devices pop every touch that begins on a bubble in a frame; otherwise only a
            // mouse press pops one.
            if (Input.touchSupported)
            {
                foreach (var touch in Input.touches)
                {
                    Vector3 touchPos = Camera.main.ScreenToWorldPoint(touch.position);
                    // A ray with zero direction reports only the collider containing the point, so
                    // it acts as a point hit test.
                    var hit = Physics2D.Raycast(touchPos, Vector2.zero);
                    if (touch.phase == TouchPhase.Began && hit.collider != null && hit.transform.tag == "Bubble")
                    {
                        Destroy(hit.transform.gameObject);
                        // Destroy takes effect later, so the collider is disabled now to keep
                        // another touch in the same frame from hitting and scoring this bubble
                        // again.
                        hit.collider.enabled = false;
                        manager.audioSource.PlayOneShot(manager.pop);
                        manager.CurScore += 1;
                    }
                }
            }
            else
            {
                if (Input.GetKeyDown(KeyCode.Mouse0))
                {
                    Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                    var hit = Physics2D.Raycast(mousePos, Vector2.zero);
                    if (hit.collider != null && hit.transform.tag == "Bubble")
                    {
                        Destroy(hit.transform.gameObject);
                        manager.audioSource.PlayOneShot(manager.pop);
                        manager.CurScore += 1;
                    }
                }
            }
        }

        curText.GetComponent<Text>().text = manager.CurScore.ToString();

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            manager.audioSource.PlayOneShot(manager.pop);
            BackToMenu();
        }
    }

    private void FixedUpdate()
    {
        if (manager.IsRunning)
        {
            // At score 0 a bubble spawns every 30 steps, and at score 100 every 20. Because of
            // integer division, a score of 290 or more brings the threshold to 1 or below, so a
            // bubble spawns every step.
            if (++count >= 30 - manager.CurScore / 10)
            {
                count = 0;
                CreateBubble();
            }
        }
        else
        {
            // None means no fade is running, so the device vibrates only on the first stopped
            // step. Later calls to BackToMenu are ignored by ChangeView while the fade runs.
            if (manager.CurState == Manager.State.None)
            {
                Handheld.Vibrate();
            }
            BackToMenu();
        }
    }

    private void BackToMenu()
    {
        if (manager.CurScore > manager.BestScore)
        {
            manager.BestScore = manager.CurScore;
        }

        manager.ChangeView(manager.mainView);
    }

    private void CreateBubble()
    {
        // The spawn area leaves out 10% of the width on each side, 10% at the bottom and 20% at
        // the top, in screen pixels.
        int x = rand.Next((int)(Screen.width * 0.1f), Screen.width - (int)(Screen.width * 0.1f));
        int y = rand.Next((int)(Screen.height * 0.1f), Screen.height - (int)(Screen.height * 0.2f));

        Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(x, y));
        // ScreenToWorldPoint returns the camera's depth, so z is flattened onto the 2D plane.
        pos.z = 0;
        GameObject bub = Instantiate(bubble, pos, Quaternion.identity);

        bub.transform.parent = transform;
    }
}
