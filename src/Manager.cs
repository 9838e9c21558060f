/*
 * Holds shared game state (scores and the running flag) and switches views with a fade through a
 * curtain renderer. ChangeView stores the next view and enters Disappear. Each physics step then
 * raises the curtain's alpha until it is opaque, swaps in a fresh instance of the next view, and
 * lowers the alpha in Appear until the state returns to None. The best score is kept as one line
 * in record.dat.
 */
using System;
using System.IO;
using UnityEngine;

public class Manager : MonoBehaviour
{
    public GameObject curtain;
    public GameObject logoView, mainView, gameView;
    public AudioSource audioSource;
    public AudioClip pop;

    /// <summary>
    /// The view instance currently in the scene; it is destroyed once the curtain is fully opaque.
    /// </summary>
    private GameObject curObject;
    private GameObject nextObj;

    public int CurScore { get; set; }
    public int BestScore { get; set; }
    public bool IsRunning { get; set; }
    
    public enum State { Disappear, Appear, None }
    public State CurState { get; private set; }


    private void Start()
    {
        LoadFile();

        CurState = State.None;

        // An existing object tagged View is reused; if there is none, the logo view is created and
        // faded in.
        curObject = GameObject.FindGameObjectWithTag("View");
        if (curObject == null)
        {
            curObject = Instantiate(logoView);
            CurState = State.Appear;
        }
    }

    private void FixedUpdate()
    {
        StateChecker();
    }

    private void StateChecker()
    {
        if(CurState == State.Disappear)
        {
            Renderer renderer = curtain.GetComponent<Renderer>();
            Color color = renderer.material.color;
            // At 0.05 per step, the curtain goes from clear to opaque in about 20 fixed steps.
            color.a += 0.05f;
            renderer.material.color = color;

            if (color.a >= 1f)
            {
                Destroy(curObject);
                curObject = Instantiate(nextObj);
                CurState = State.Appear;
            }
        }
        else if (CurState == State.Appear)
        {
            Renderer renderer = curtain.GetComponent<Renderer>();
            Color color = renderer.material.color;
            color.a -= 0.05f;
            renderer.material.color = color;

            if (color.a <= 0f)
            {
                CurState = State.None;
            }
        }
    }

    // Layout change control
    public void ChangeView(GameObject obj)
    {
        // Requests made during a fade, or with an object not tagged View, are ignored.
        if (obj != null && CurState == State.None && obj.tag == "View")
        {
            nextObj = obj;
            CurState = State.Disappear;
        }
    }

    // For best score
    public void SaveFile()
    {
        try
        {
            string path = Application.persistentDataPath + "/record.dat";
            using (var sw = new StreamWriter(File.OpenWrite(path)))
            {
                sw.WriteLine(BestScore);
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }

    // Find save file and load
    public void LoadFile()
    {
        try
        {
            string path = Application.persistentDataPath + "/record.dat";
            if (File.Exists(path) == false)
            {
                // A missing file is created and then written with the current BestScore.
                File.Create(path).Dispose();
                SaveFile();
            }
            else
            {
                using (var sr = new StreamReader(File.OpenRead(path)))
                {
                    // If parsing fails, control goes to the catch below and BestScore keeps its
                    // value.
                    BestScore = int.Parse(sr.ReadLine());
                }
            }
        }
        catch (Exception)
        {
            // ignored
        }
    }
}
