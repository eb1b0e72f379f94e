/*
 * Loads the scDino scene as soon as this component starts.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class StartLoading : MonoBehaviour
{
    private void Start()
    {
        SceneManager.LoadScene("scDino");
    }
}
