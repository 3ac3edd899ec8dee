/*
 * Empty common base for the fanfare step components; it adds no members.
 */
using UnityEngine;

public abstract class VictoryFanfareBase : MonoBehaviour
{

}
