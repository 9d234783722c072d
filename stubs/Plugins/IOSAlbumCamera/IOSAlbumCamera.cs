// A small replacement of the IOSAlbumCamera plug-in, not its code. The program only declares a field of
// this type (SDKManager) and calls nothing on it, so it is an empty component.
using UnityEngine;

public class IOSAlbumCamera : MonoBehaviour { }
