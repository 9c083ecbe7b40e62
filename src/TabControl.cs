/*
 * Shows one screen at a time: Start hides every screen but the first, and TabSelect hides the
 * screens, activates the chosen one and plays a tab sound.
 */
using UnityEngine;

public class TabControl : MonoBehaviour
{
    public GameObject[] Screens;

    void Start()
    {
        ClearScreens(0);
    }

    void ClearScreens(int screenToShow)
    {
        for (int i = 0; i < Screens.Length; i++)
        {
            if (i != screenToShow)
            {
                Screens[i].SetActive(false);
            }
        }
    }

    public void TabSelect(GameObject screen)
    {
        // No index matches 20 while there are 20 or fewer screens, so every screen is hidden
        // before the chosen one is shown.
        ClearScreens(20);
        screen.SetActive(true);
        AudioController.Play("tab");
    }
}
