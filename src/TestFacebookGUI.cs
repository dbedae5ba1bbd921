/*
 * Draws a debug button panel in two columns with Unity's immediate-mode GUI. OnGUI lays out the
 * left column itself. It then hands the right column to one of two helper methods, chosen by
 * showAlternateButtons, which the final button flips. The shared yPos field carries the vertical
 * position from the helpers back to OnGUI. Nothing is drawn while disable is set; it is true by
 * default and serialized for the inspector.
 */
using System.Collections.Generic;
using UnityEngine;
using Prime31;


public class TestFacebookGUI : MonoBehaviour
{
	/// <summary>
	/// Picks which helper draws the right column; the last button in OnGUI flips it.
	/// </summary>
	bool showAlternateButtons = false;
	protected string userId;	// used for score posting example
	protected string FB_APP_ID = "YOUR_FACEBOOK_APP_ID"; //网站测试服
	

	[SerializeField]
	bool disable = true;
	

	public void Start()
	{
	}
	
	
	#region unregulated methods
	/// <summary>
	/// Logs the error and stops when one is given; otherwise passes the result to
	/// ResultLogger.logObject.
	/// </summary>
	void completionHandler( string error, object result )
	{
		if( error != null )
		{
			Debug.LogError( error );
			return;
		}

		ResultLogger.logObject( result );
	}


	#endregion


	#region Standard Profile Binding

	/// <summary>
	/// Shared by OnGUI and both helpers: each button after the first adds heightPlus, so when a
	/// helper returns it holds the y of that helper's last button.
	/// </summary>
	float yPos = 5f;
	public void OnGUI()
	{
		if(disable)
			return;
		yPos = 5f;
		var xPos = 5f;
		// Either screen side at 960 or more gives larger buttons: on 1024x768 this is 320x70 with
		// heightPlus 80, and the right column starts at x = 1024 - 320 - 5 = 699.
		var width = ( Screen.width >= 960 || Screen.height >= 960 ) ? 320 : 160;
		var height = ( Screen.width >= 960 || Screen.height >= 960 ) ? 70 : 30;
		var heightPlus = height + 10;
		
		if( GUI.Button( new Rect( xPos, yPos, width, height ), "Initialize Facebook" ) )
		{

		}

		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Is Session Valid?" ) )
		{

		}


		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Get Access Token" ) )
		{

		}


		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Login" ) )
		{

		}


		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Logout" ) )
		{

		}


		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Post Image" ) )
		{
			// Copies the whole screen into an RGB24 texture without mipmaps, then destroys that
			// texture.
			var tex = new Texture2D( Screen.width, Screen.height, TextureFormat.RGB24, false );
			tex.ReadPixels( new Rect( 0, 0, Screen.width, Screen.height ), 0, 0, false );
			Destroy( tex );
		


		}


		
		//second column
		xPos = Screen.width - width - 5;
		yPos = 5f;

		if( showAlternateButtons )
			secondColumnAdditionalButtonsGUI( xPos, width, height, heightPlus );
		else
			secondColumnButtonsGUI( xPos, width, height, heightPlus );

		// Placed two steps below the last right-column button, so one empty slot separates it from
		// them.
		if( GUI.Button( new Rect( xPos, yPos += heightPlus * 2, width, height ), "Toggle Alternate Buttons" ) )
			showAlternateButtons = !showAlternateButtons;
	}


	void secondColumnButtonsGUI( float xPos, float width, float height, float heightPlus )
	{
		if( GUI.Button( new Rect( xPos, yPos, width, height ), "Graph Request (me)" ) )
		{
			
		}


		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Post Message" ) )
		{
		}


		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Post Message & More" ) )
		{
		}

		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Show Post Message Dialog" ) )
		{
		}
			
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Get Friends" ) )
		{
		}
	}

	void secondColumnAdditionalButtonsGUI( float xPos, float width, float height, float heightPlus )
	{
		if( GUI.Button( new Rect( xPos, yPos, width, height ), "Custom Graph Request" ) )
		{
			
		}
		
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Custom REST Request" ) )
		{
			var queryParams = new Dictionary<string,string>();
			queryParams.Add( "query", "SELECT uid,name FROM user WHERE uid=4" );
		}


		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Get App Access Token" ) )
		{
			
		}
		
		
		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Post Score" ) )
		{
			// Returning leaves this helper, so the buttons below it are not drawn for that frame;
			// OnGUI still draws the toggle button afterwards.
			if( userId == null )
			{
				Debug.Log( "First call the 'me' graph request to gather the user's userId" );
				return;
			}
		}

		if( GUI.Button( new Rect( xPos, yPos += heightPlus, width, height ), "Get Scores" ) )
		{
			if( userId == null )
			{
				Debug.Log( "First call the 'me' graph request to gather the user's userId" );
				return;
			}
		}
	}
		
		
	#endregion
	
}
