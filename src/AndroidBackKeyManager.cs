using UnityEngine;

/// <summary>
/// Made on first use and kept across scene loads; Init points it at the current MainManager.
/// </summary>
public class AndroidBackKeyManager : MonoBehaviour
{
    private static AndroidBackKeyManager instance;

    private MainManager main_manager;

    public static AndroidBackKeyManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameObject("AndroidBackKeyManager").AddComponent<AndroidBackKeyManager>();
                DontDestroyOnLoad(instance.gameObject);
            }
            return instance;
        }
    }

    public void Init(MainManager main_manager)
    {
        this.main_manager = main_manager;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // In play the back key pauses, on the title it quits.
            if (main_manager.state == CurrentState.PLAY || main_manager.state == CurrentState.FAILED)
            {
                main_manager.pause_manager.OnShow();
            }
            else if (main_manager.state == CurrentState.TITLE)
            {
                Application.Quit();
            }
        }
    }
}
