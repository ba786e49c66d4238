using UnityEngine;

public class LoadingView : View
{
    /// <summary>
    /// Shows the loading screen. A time above 0 hides it again after that many seconds; -1 and 0
    /// keep it up until MenuController.StopLoading.
    /// </summary>
    public void Begin(float time)
    {
        Show();
        if (time > 0)
        {
            Invoke("Hide", time);
        }
    }
}
