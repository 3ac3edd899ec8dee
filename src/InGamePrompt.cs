/*
 * Data holder for a prompt message and its display time, with two one-way flags. Hide marks the
 * prompt as needing to be hidden, and SetHidden records that it has been hidden. Neither flag is
 * ever cleared here, so once set a prompt stays in that state.
 */
using UnityEngine;

public class InGamePrompt
{
	//----------------------------
	// Private Vars
	//----------------------------
	private string _message;
	private float _showTime;
	private bool _shouldBeHidden;
	private bool _hidden;


    public InGamePrompt(string message, float showTime)
    {
		_message = message;
		_showTime = showTime;
    }
	
	
	//----------------------------
	// Public Properties
	//----------------------------
	public string Message
	{
		get { return _message; }
	}
	
	public float ShowTime
	{
		get { return _showTime; }
	}
	
	public bool ShouldBeHidden
	{
		get { return _shouldBeHidden; }
	}
	
	public bool Hidden
	{
		get { return _hidden; }
	}

	
	//----------------------------
	// Public Methods
	//----------------------------
	public void Hide()
	{
		// Only requests hiding; Hidden stays false until SetHidden is called.
		_shouldBeHidden = true;
	}

    public void SetHidden()
    {
        _hidden = true;
    }
}
