/*
 * Animation-event helpers that freeze or resume game time and show or hide this object's parent
 * menu.
 */
using UnityEngine;

public class InGameMenuAnimationHelper : MonoBehaviour
{
    public void PauseTime()
    {
        Time.timeScale = 0f;
    }

    public void ResumeTime()
    {
        Time.timeScale = 1f;
    }

    public void CloseMenu()
    {
        gameObject.transform.parent.gameObject.SetActive(false);
    }

    public void OpenMenu()
    {
        gameObject.transform.parent.gameObject.SetActive(true);
    }
}
