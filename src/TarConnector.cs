/*
 * Level object that uses only the behaviour inherited from LevelObject.
 */
using UnityEngine;

public class TarConnector : LevelObject { }
