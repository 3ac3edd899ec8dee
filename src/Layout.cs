/*
 * Layout is a LevelObject subclass that adds no members of its own.
 */
using UnityEngine;

public class Layout : LevelObject
{
}
