/*
 * Awake starts an asynchronous load of the "Navigation" scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InitNavigation : MonoBehaviour {

    void Awake () {
        SceneManager.LoadSceneAsync ("Navigation");
	}
}
