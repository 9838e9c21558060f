/*
 * Handles input on the logo view: releasing the mouse button asks for the main view, and Escape
 * plays the pop sound, saves the best score and quits.
 */
using UnityEngine;

public class Logo : MonoBehaviour
{
    private Manager manager;

    private void Start()
    {
        manager = Camera.main.GetComponent<Manager>();
    }

    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Mouse0))
        {
            manager.ChangeView(manager.mainView);
        }

        if (Input.GetKeyUp(KeyCode.Escape))
        {
            manager.audioSource.PlayOneShot(manager.pop);
            manager.SaveFile();
            Application.Quit();
        }
    }
}
