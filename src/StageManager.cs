/*
 * Keeps only the MainManager reference that Init gives it.
 */
using UnityEngine;

public class StageManager : MonoBehaviour
{
    private MainManager main_manager;

    public void Init(MainManager main_manager)
    {
        this.main_manager = main_manager;
    }
}
