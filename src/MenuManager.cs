/*
 * Toggles a pause menu with Escape and swaps between its pause and controls screens; its public
 * methods let UI buttons quit or load a scene.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MenuManager : MonoBehaviour
{


    [SerializeField]
    GameObject PauseMenu;
    [SerializeField]
    bool IsInGame;
    [SerializeField]
    GameObject PauseScreen;
    [SerializeField]
    GameObject ControlsScreen;

    void Start()
    {
        // This overrides any Inspector value, so after Start only Escape toggles the menu.
        IsInGame = false;
    }

    // Update is called once per frame
    void Update()
    {
        //Verifica si la tecla escape fue presionada para abrir o cerrar el menu de pausa
        if (Input.GetKeyDown(KeyCode.Escape) || IsInGame)
        {
            if (PauseMenu != null)
            {
                ScreenPause(PauseMenu);
            }
            else
            {
                Debug.Log("Pause menu is null");
            }
        }
    }

    void ScreenPause(GameObject Pause)
    {
        if (!Pause.activeSelf)
        {
            Pause.SetActive(true);
        }
        else
        {
            Pause.SetActive(false);
        }
    }

    public void OnclickControlsScreenButton()
    {
        // Each click swaps which of the two screens is shown, controls in place of pause and back
        // again.
        if (!ControlsScreen.activeSelf)
        {
            PauseScreen.SetActive(false);
            ControlsScreen.SetActive(true);
        }
        else
        {
            PauseScreen.SetActive(true);
            ControlsScreen.SetActive(false);
        }
    }

    public void ExitGame()
    {
        // Application.Quit has no effect in the Editor, only in a built player.
        Application.Quit();
    }

    public void LoadLevel(string level)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(level);
    }
    /// <summary>
    /// This overload loads by build index instead of by scene name.
    /// </summary>
    public void LoadLevel(int index)
    {
        UnityEngine.SceneManagement.SceneManager.LoadScene(index);
    }



}
