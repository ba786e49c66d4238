/*
 * Shows the object on GO and hides it Timer seconds later.
 */
using UnityEngine;

public class FailedText : MonoBehaviour
{
    public float Timer = 5;

    private float _Time;
    
    public void GO()
    {
        gameObject.SetActive(true);
        _Time = Time.time;
    }

    private void OnDisable()
    {
        gameObject.SetActive(false);
    }

    void Update()
    {
        // Example: GO at 10s with Timer 5 hides it after 15s.
        if(_Time + Timer < Time.time)
        {
            gameObject.SetActive(false);
        }   
    }
}
