/*
 * A component that survives scene loads and, on Start, registers HandleException as Unity's log
 * callback; the flag keeps one instance from registering twice.
 */
using UnityEngine;
using System.Security;

public class ExceptionHandler : MonoBehaviour
{
	bool isExceptionHandlingSetup = false;
	// Use this for initialization
	void Start ()
	{
		
		DontDestroyOnLoad (transform.gameObject);
		SetupExceptionHandling ();
	}
	
	// Update is called once per frame
	void Update ()
	{

	}

	public void SetupExceptionHandling ()
	{
		if (!isExceptionHandlingSetup) {
			isExceptionHandlingSetup = true;
			Application.RegisterLogCallback (HandleException);
		}
	}

	private void HandleException (string condition, string stackTrace, LogType type)
	{

	}
}
