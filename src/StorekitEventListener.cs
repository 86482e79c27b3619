/*
 * Declares an empty singleton behaviour with no members or event handling.
 */
using Game.Manager;
using Game.Model;
using UnityEngine;

public class StorekitEventListener : Engine.Platform.Unity.SingletonBehaviour<StorekitEventListener>
{
}
