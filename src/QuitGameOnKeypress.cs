using UnityEngine;

/// <summary>
/// Quits the application when the configured key is pressed; the key can be changed in the
/// Inspector.
/// </summary>
public class QuitGameOnKeypress : MonoBehaviour {
  public KeyCode key = KeyCode.Escape;
  
  // Update is called once per frame
  void Update() {
    // GetKeyDown is true only on the frame the key goes down, so holding the key calls Quit once.
    if (Input.GetKeyDown(key)) {
      Application.Quit();
    }     
  }
}
