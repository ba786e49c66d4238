/*
 * When Clicked runs, a button passes its code string to the listeners of a string UnityEvent.
 */
using UnityEngine;
using UnityEngine.Events;

public class OnClick : UnityEvent<string>
{

}

public class CustomButton : MonoBehaviour {

	public string code;
	public OnClick onClick = new OnClick();

	public void Clicked()
	{
		onClick.Invoke(code);
	}
}
