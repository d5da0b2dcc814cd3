/*
 * Declares an ObjectInputManager subclass with no members of its own.
 */
using UnityEngine;

public class UnlinkLoop : ObjectInputManager
{
}
