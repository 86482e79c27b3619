/*
 * Declares ErrorGUI as a SingletonBehaviour of itself, with no members of its own.
 */
using Engine.Platform.Unity;

public class ErrorGUI : SingletonBehaviour<ErrorGUI> {

}
