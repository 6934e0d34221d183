/*
 * MonoBehaviour whose static SetupEditorHelper does nothing when called.
 */
using UnityEngine;

public class VfsManagerEditorHelper : MonoBehaviour 
{
	public static void SetupEditorHelper()
	{
	}
}
