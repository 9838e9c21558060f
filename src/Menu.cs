/*
 * Main menu that shows the best and current scores from the Manager. A press and release on the
 * object named Play switches to the game view, and Escape returns to the logo view.
 */
using UnityEngine;
using UnityEngine.UI;

public class Menu : MonoBehaviour
{
    public GameObject curText, bestText;

    private Manager manager;

    private void Start()
    {
        manager = Camera.main.GetComponent<Manager>();
        bestText.GetComponent<Text>().text = "BEST: " + manager.BestScore;
        curText.GetComponent<Text>().text = "CURRENT: " + manager.CurScore;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Mouse0))
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var hit = Physics2D.Raycast(mousePos, Vector2.zero);
            if (hit.collider != null && hit.collider.name == "Play" && manager.CurState == Manager.State.None)
            {
                // Press feedback shrinks Play to 90% while held. This happens only when no fade is
                // running.
                hit.transform.localScale = new Vector3(0.9f, 0.9f, 0.9f);
            }
        }

        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            var hit = Physics2D.Raycast(mousePos, Vector2.zero);
            if (hit.collider != null && hit.collider.name == "Play" && manager.CurState == Manager.State.None)
            {
                manager.audioSource.PlayOneShot(manager.pop);
                manager.ChangeView(manager.gameView);
                // Removing Play stops it from being pressed again while the fade to the game view
                // runs.
                Destroy(hit.transform.gameObject);
            }
            else if (GameObject.Find("Play") != null)
            {
                GameObject.Find("Play").transform.localScale = new Vector3(1, 1, 1);
            }
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            manager.audioSource.PlayOneShot(manager.pop);
            manager.ChangeView(manager.logoView);
        }
    }
}
