/*
 * Plain level object with no behaviour beyond the LevelObject base.
 */
using UnityEngine;

public class SimpleWall : LevelObject { }
