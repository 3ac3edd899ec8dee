/*
 * Declares a popup view that adds nothing to the View base class.
 */
using UnityEngine;

public class NewWorldUnlockedPopup : View {}
