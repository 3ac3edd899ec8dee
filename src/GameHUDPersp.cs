/*
 * Keeps a singleton reference to the perspective HUD, with its ground HUD object and a directional
 * light. SetGroundHud replaces the ground HUD: the new one is placed under the old one's parent,
 * then the old object is destroyed and the reference updated.
 */
using UnityEngine;

public class GameHUDPersp : MonoBehaviour
{
	//----------------------------
	// Public Vars
	//----------------------------
	public GroundHud GroundHud;
    public Light DirectionLight;


	//----------------------------
	// Static Vars
	//----------------------------
	public static GameHUDPersp Instance;


	//----------------------------
	// Unity Methods
	//----------------------------
	private void Awake()
    {
        Instance = this;
    }

	
	//----------------------------
	// Public Methods
	//----------------------------
	public void SetGroundHud(GroundHud groundHud)
    {
        // Assigning transform.parent keeps the new object's world position; only its parent
        // changes.
        groundHud.gameObject.transform.parent = GroundHud.gameObject.transform.parent;
        Destroy(GroundHud.gameObject);
        GroundHud = groundHud;
    }
}
