/*
 * Clicking this object's collider loads the scene after the active one in build order; on the last
 * scene nothing happens.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NextBtn3D : MonoBehaviour
{

    private void OnMouseDown()
    {
        int lvl = SceneManager.GetActiveScene().buildIndex+1;
        if (lvl < SceneManager.sceneCountInBuildSettings)
        {
            SceneManager.LoadScene(SceneManager.GetActiveScene().buildIndex + 1);
        }
    }

}
