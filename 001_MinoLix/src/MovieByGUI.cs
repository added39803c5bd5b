/*
 * On start, requests quit when fewer than two command-line arguments exist, and starts a coroutine
 * that waits one second and then loads EmptyScene asynchronously.
 */
using System.Collections;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class MovieByGUI : MonoBehaviour {
    void Start() { 
        var args = System.Environment.GetCommandLineArgs();


        if (args == null || args.Length < 2)
        {
            Application.Quit();
        }

        StartCoroutine(LoadEmptyScene());

    }

    IEnumerator LoadEmptyScene()
    {
        yield return new WaitForSeconds(1);

        yield return SceneManager.LoadSceneAsync("EmptyScene");

    }


}
