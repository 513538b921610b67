// Stand-in of the Google VR SDK's GvrEditorEmulator (editor-only head movement): plain component, the SDK isn't available here and the game only holds a field of it.
using UnityEngine;

public class GvrEditorEmulator : MonoBehaviour { }
